/*
 * Checks whether specific hotfix builds are present for a product by scanning product.Files for
 * expected file names together with exact description text and, in some checks, an exact version
 * string or a SHA256 value. Each check writes its result to product.Csars as a CsarInfo entry and
 * returns the same boolean. The only state shared between checks is that list, which every call
 * extends. Calling a check twice therefore adds a duplicate entry. Has933CSAR2527 can also call
 * Has934CSAR2574, which adds its own entry.
 */
using System;
using System.IO;
using System.Linq;
using SupportTool.Models;
using SupportToolLib.Models.v2;

namespace SupportTool.Framework
{
    internal static partial class CsarUtil
    {
        #region Product Check helper methods
        /// <summary>
        /// File names are compared case-insensitively: Path.GetFileName drops the directory and
        /// ToUpperInvariant folds case, so "C:\Bin\WorkSiteOffice2007Addins.dll" matches.
        /// FileDescription is compared with ==, so its text must match exactly, including case.
        /// </summary>
        internal static bool Has933CSAR2580(BaseProduct product)
        {
            // Both add-in files must be present. Each Any scans the whole list independently, so
            // two different entries satisfy the two conditions. A FileName of null makes
            // Path.GetFileName return null, and the ToUpperInvariant call on it then throws, so
            // every entry in Files needs a name.
            var has = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2007ADDINS.DLL" && o.FileDescription == "daldaTia Office 2007 Integration (CSAR-2580)") &&
                           product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2013ADDINS.DLL" && o.FileDescription == "daldaTia Office Integration (CSAR-2580)");

            // The entry is appended whether or not the files were found. IsInstalled carries the
            // result, so readers of Csars see both "installed" and "not installed" outcomes for
            // this check.
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2580",
                Link = "https://docs.example/csar/CSAR-2580",
                Summary = "CSAR-2580 for DeskSite and FileSite 9.3.3",
                Description = "Microsoft PowerPoint - daldaTia Local Save As command defaults the file type to PPT rather than PPTX. Saving a presentation in the wrong file format prohibits videos embedded in PowerPoint presentations from playing.",
                IsPublic = false,
                IsInstalled = has,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.UnexpectedBehavior
            });

            // Callers get the same value stored in IsInstalled, so they can branch without
            // searching Csars for the entry just added.
            return has;
        }

        internal static bool Has933CSAR2578(BaseProduct product)
        {
            // Only one file is required here, and there is no version check. Any build whose
            // executable carries this exact description counts as installed.
            var has = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IWLPROTOCOL.EXE" && o.FileDescription == "IwlProto Application (CSAR-2578)");

            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2578",
                Link = "https://docs.example/csar/CSAR-2578",
                Summary = "CSAR-2578 for DeskSite and FileSite 9.3.3",
                Description = "DeskSite and FileSite - With DeskSite and FileSite installed on the same machine, opening NRL links to folders always opens the link in DeskSite despite the Integration Application registry setting.",
                IsPublic = false,
                IsInstalled = has,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });

            return has;
        }

        internal static bool Has933CSAR2575(BaseProduct product)
        {
            // This is the only check in the file that can return without adding an entry to Csars.
            // When WorkSiteUtil.IsAcrobatInstalled is false, the list holds no record for this fix
            // at all, rather than a not-installed entry.
            if (!WorkSiteUtil.IsAcrobatInstalled())
            {
                return false;
            }

            // All three conditions must hold for the same file entry. The hash is compared as a
            // string with ==, so o.SHA256 must use the same uppercase hexadecimal form. A
            // lowercase rendering of an identical hash would not match.
            var has = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANACROBAT10.API" &&
                                             o.FileDescription == "iManAcrobat10.api" &&
                                             o.SHA256 == "494D3D161D327DB51591253540105DA11BF4548075A8FFEABF46DAA5DF283293");

            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2575",
                Link = "https://help.example/hc/en-us/articles/360001457274",
                Summary = "CSAR-2575 for DeskSite and FileSite 9.3.1-9.3.3",
                Description = "Adobe Acrobat DC - Adobe Acrobat DC crashes when saving a PDF to daldaTia Work.",
                IsPublic = true,
                IsInstalled = has,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Stability
            });

            return has;
        }

        internal static bool Has933CSAR2552(BaseProduct product)
        {
            // Only this check tolerates a null FileName. The ?. chain yields null, null == true is
            // false, and && stops before Path.GetFileName is reached. For
            // "D:\Apps\iOutlook\emm.dll" the uppercased path ends with "IOUTLOOK\EMM.DLL", so the
            // file must sit in a folder of that name.
            var has = product.Files.Any(o =>
						o.FileName?.ToUpperInvariant()?.EndsWith("IOUTLOOK\\EMM.DLL") == true &&
						Path.GetFileName(o.FileName).ToUpperInvariant() == "EMM.DLL" &&
                        o.FileDescription == "EMM for WorkSite (CSAR-2552)");

			// The entry is added whatever the search found, following the same pattern as the
			// other checks.
			product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2552",
				Link = "https://docs.example/csar/CSAR-2552",
                Summary = "CSAR-2552 for DeskSite and FileSite 9.3.3",
                Description = "Citrix - After a Citrix user files an email using Email Management (EM) in Microsoft Outlook, Outlook becomes unresponsive (hangs), and the Citrix session is locked.",
                IsPublic = false,
                IsInstalled = has,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Stability
            });

            return has;
        }

        internal static bool Has933CSAR2534(BaseProduct product)
        {
            // This check matches on name and description only. Any version of the file with this
            // description counts.
            var has = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXTMANAGEDUTIL.DLL" &&
                                             o.FileDescription == "iManExtManagedUtil (CSAR-2534)");

            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2534",
                Link = "https://docs.example/csar/CSAR-2534",
                Summary = "CSAR-2534 for OffSite 9.3.3",
                Description = "OffSite - OffSite status icon remains red in Microsoft Windows notification area (system tray) even though DeskSite and FileSite can connect.",
                IsPublic = false,
                IsInstalled = has,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.MissingFunctionality
            });

            return has;
        }

        internal static bool Has933CSAR2527(BaseProduct product)
        {
            // The daldaTia.dll condition is also met when Has934CSAR2574 returns true. That call
            // appends its own CSAR-2574 entry to product.Csars, so it adds two entries, CSAR-2574
            // and CSAR-2527. Because || short-circuits, Has934CSAR2574 runs only when the
            // CSAR-2527 daldaTia.dll is not found, so whether the CSAR-2574 entry appears depends
            // on that file.
            var has = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "DALDATIA.DLL" &&
                                             o.FileDescription == "CSAR-2527 #WorkSite object model implementation") || Has934CSAR2574(product);
                           
            // DmsCOM.dll with the CSAR-2527 description is required in every case, including when
            // the daldaTia.dll condition was met through CSAR-2574.
            has = has && product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "DMSCOM.DLL" &&
                         o.FileDescription == "CSAR-2527 #DmsCOM Module");

            // When Has934CSAR2574 ran inside the search above, its entry already precedes this one
            // in Csars. The list order therefore follows the order of evaluation.
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2527",
                Link = "https://docs.example/csar/CSAR-2527",
                Summary = "CSAR-2527 for DeskSite and FileSite 9.3.3",
                Description = "Work Anywhere - Documents fail to check in with daldaTia Work Anywhere.",
                IsPublic = false,
                IsInstalled = has,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Checkin
            });

            return has;
        }

        internal static bool Has932CSAR2628(BaseProduct product)
        {
            var has = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "THINCLIENT.EXE" &&
                                             o.FileDescription == "daldaTia Work 9 (CSAR-2628)" && o.FileVersion == "9.3.2.77");

            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2628",
                Link = "https://docs.example/csar/CSAR-2628",
                Summary = "CSAR-2628 for DeskSite 9.3.2",
                Description = "DeskSite with Email Management (EM) - Option to check for Echo and checked-out documents does not work when a user opens Microsoft Outlook.",
                IsPublic = false,
                IsInstalled = has,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });

            return has;
        }

        internal static bool Has932CSAR2597(BaseProduct product)
        {
            // Both add-in files must carry the same version string as well as their own
            // descriptions. If the first Any finds nothing, && skips the second scan.
            var has = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2007ADDINS.DLL" &&
                                             o.FileDescription == "daldaTia Office 2007 Integration (CSAR-2597)" && o.FileVersion == "9.3.2.50") &&
                           product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2013ADDINS.DLL" &&
                                             o.FileDescription == "daldaTia Office Integration (CSAR-2597)" && o.FileVersion == "9.3.2.50");

            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2597",
                Link = "https://docs.example/csar/CSAR-2597",
                Summary = "CSAR-2597 for DeskSite and FileSite 9.3.2",
                Description = "Microsoft Word - Error occurs when using the Send as Attachment command with an daldaTia Work document open in Microsoft Word: \"System.UnauthorizedAccessException SaveWorkbookCopyAs\".",
                IsPublic = false,
                IsInstalled = has,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });

            return has;
        }

        internal static bool Has932CSAR2493(BaseProduct product)
        {
            // Unlike Has933CSAR2552, this check does not look at the folder. An EMM.DLL anywhere
            // in Files qualifies if its description and version match.
            var has = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "EMM.DLL" &&
                                             o.FileDescription == "EMM for WorkSite (CSAR-2493 v1.0)" && o.FileVersion == "9.3.2.67");

            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2493",
                Link = "https://docs.example/csar/CSAR-2493",
                Summary = "CSAR-2493 for DeskSite and FileSite 9.3.2",
                Description = "FileSite - Microsoft Outlook error occurs after opening an email, closing it, and then reopening it: \"Cannot open file: <Path to .msg file>. The file may not exist, you may not have permission to open it, or it may be open in another program.\"",
                IsPublic = false,
                IsInstalled = has,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.UnexpectedBehavior
            });

            return has;
        }

        internal static bool Has932CSAR2472(BaseProduct product)
        {
            // Only one file entry is needed, matched by name, description and the exact version
            // string.
            var has = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANNETGRID.DLL" &&
                                             o.FileDescription == "iManNetGrid (CSAR-2472)" && o.FileVersion == "9.3.2.79");

            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2472",
                Link = "https://docs.example/csar/CSAR-2472",
                Summary = "CSAR-2472 for DeskSite 9.3.2",
                Description = "DeskSite - When selecting multiple documents to drag to the desktop or to a new email message using Ctrl + drag-and-drop, sometimes only one document is copied.",
                IsPublic = false,
                IsInstalled = has,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });

            return has;
        }

        internal static bool Has931CSAR2693(BaseProduct product)
        {
            // EMM.DLL is shared with two other checks. Only the description text and the version
            // string tell this build apart, so a file can satisfy at most one of them.
            var has = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "EMM.DLL" &&
                                             o.FileDescription == "EMM for WorkSite (CSAR-2693 v1.0)" && o.FileVersion == "9.3.1.78");

            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2693",
                Link = "https://docs.example/csar/CSAR-2693",
                Summary = "CSAR-2693 for DeskSite and FileSite 9.3.1",
                Description = "Email Management (EM) linked email folders - Users with a large number of linked email folders experience slow performance and application crashes in Microsoft Outlook when the NotifyDirtyFolder feature is enabled.",
                IsPublic = false,
                IsInstalled = has,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Stability
            });

            return has;
        }

        internal static bool Has931CSAR2653(BaseProduct product)
        {
            // A match needs all three fields on a single entry. The description must equal the
            // expected text exactly.
            var has = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITELIB.DLL" &&
                                             o.FileDescription == "daldaTia Integration Utility (CSAR-2653)" && o.FileVersion == "9.3.1.65");

            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2653",
                Link = "https://docs.example/csar/CSAR-2653",
                Summary = "CSAR-2653 for DeskSite and FileSite 9.3.1",
                Description = "Office integration - daldaTia Work integration not loading in Microsoft Excel, Word, and PowerPoint, resulting in documents not automatically checking back in when closed.",
                IsPublic = false,
                IsInstalled = has,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Checkin
            });

            return has;
        }

        internal static bool Has931CSAR2644(BaseProduct product)
        {
            // The executable is matched by name, description and exact version, in the same way as
            // the DLL checks.
            var has = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "EMAILFILER.EXE" &&
                                             o.FileDescription == "EmailFiler (CSAR-2644 v1.0)" && o.FileVersion == "9.3.1.61");

            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2644",
                Link = "https://docs.example/csar/CSAR-2644",
                Summary = "CSAR-2644 for DeskSite and FileSite 9.3.1",
                Description = "Citrix with client-side email filing - When multiple users file emails into daldaTia Work using client-side filing, the bulk email filing process (EmailFiler.exe) only handles requests from one user at a time until the process completes.",
                IsPublic = false,
                IsInstalled = has,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.Performance
            });

            return has;
        }

		internal static bool Has931CSAR2638v2(BaseProduct product)
		{
			// All three modules must be present at the same version. The scans run left to right,
			// and the first one that fails ends the evaluation.
			var has = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANNETGRIDEX.DLL" &&
											 o.FileDescription == "iManNetGridLN (CSAR-2638 v2.0)" && o.FileVersion == "9.3.1.88") &&
					  product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANNOTES.DLL" &&
											 o.FileDescription == "daldaTia Notes Library module (CSAR-2638 v2.0)" && o.FileVersion == "9.3.1.88") &&
					  product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANNOTESEXT.DLL" &&
											 o.FileDescription == "iManNotes extension module (CSAR-2638 v2.0)" && o.FileVersion == "9.3.1.88");

			// Number keeps the "v2" suffix, so this entry's Number differs in form from the plain
			// numbers used by the other checks.
			product.Csars.Add(new CsarInfo
			{
				Number = "CSAR-2638v2",
				Link = "https://docs.example/csar/CSAR-2638v2",
				Summary = "CSAR-2638v2 for EM for Lotus Notes 9.3.1",
				Description = "Lotus Notes - Emails not filed by InboxFiler when the variable %USERID% is used in the Author field of the Email Profile Default configuration.",
				IsPublic = false,
				IsInstalled = has,
				Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.MissingFunctionality
			});

			return has;
		}

		internal static bool HasDS931CSAR2548(BaseProduct product)
        {
            // Because && binds tighter than ||, the first lambda reads as (2007 add-in with its
            // description and version) || (2013 add-in with its description and version). Either
            // add-in satisfies that part. The extension library and the executable are then
            // required by description alone, with no version check.
            var has = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2007ADDINS.DLL" &&
                                            o.FileDescription == "daldaTia Office 2007 Integration (CSAR-2548)" && o.FileVersion == "9.3.1.60" ||
                                            Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2013ADDINS.DLL" &&
                                            o.FileDescription == "daldaTia Office Integration (CSAR-2548)" && o.FileVersion == "9.3.1.60") &&
                           product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEO27ADDINEXT.DLL" &&
                                            o.FileDescription == "WorkSite 2007 Integration Extension Library (CSAR-2548)") &&
                           product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "THINCLIENT.EXE" &&
                                            o.FileDescription == "daldaTia Work 9 (CSAR-2548)");

            // The description joins two issue texts with a "<br />" tag. It shows as two separate
            // paragraphs only where the text is rendered as HTML.
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2548",
                Link = "https://docs.example/csar/CSAR-2548",
                Summary = "CSAR-2548 for DeskSite and FileSite 9.3.1",
                Description = "Document checkin - Microsoft Word .doc files do not check back in if a user performs an daldaTia Local Save As operation.<br /><br />" +
                              "DeskSite - A search within a folder executes two times—taking twice as long to run and return search results.",
                IsPublic = false,
                IsInstalled = has,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Checkin
            });

            // The result is true only when one of the add-ins and both of the other files were
            // found.
            return has;
        }
        #endregion
    }
}
