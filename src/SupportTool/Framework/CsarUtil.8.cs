/*
 * Decides, for each CSAR number, whether its patched files appear in a product's file list, and
 * records the result on that product. Each method searches product.Files for files matched by
 * name, description and version, appends one CsarInfo to product.Csars with the result as
 * IsInstalled, and returns the same result. Some checks fall back on, or also require, another
 * check in this class. That other check adds its own entry too, but only when C# short-circuit
 * evaluation actually reaches the call. An entry is added whether or not anything matches, so
 * product.Csars grows on every call.
 */
using System.IO;
using System.Linq;
using SupportToolLib.Models.Common;
using SupportToolLib.Models.v2;

namespace SupportTool.Framework
{
    /// <summary>
    /// CSAR
    /// </summary>
    internal static partial class CsarUtil
    {
        /// <summary>
        /// Returns true only if a single executable matches; the CsarInfo is added in both
        /// outcomes.
        /// </summary>
        internal static bool Has90U6MRCSAR2297(BaseProduct product)
        {
            // The directory part of FileName is dropped and the rest compared upper-cased, so a
            // file named emailfiler.exe in any folder passes the name test. FileDescription and
            // FileVersion must equal the literals exactly, case included. An empty Files list
            // makes Any return false.
            var cond = product.Files.Any(
                o => Path.GetFileName(o.FileName).ToUpperInvariant() == "EMAILFILER.EXE" && o.FileDescription == "daldaTia EmailFiler CSAR-2297 V1" && o.FileVersion == "9.0.6.120");
            
            // The entry is added before returning, so calling this twice on one product leaves two
            // CSAR-2297 entries.
            product.Csars.Add(new CsarInfo
                {
                    Number = "CSAR-2297",
                    Link = "https://docs.example/csar/CSAR-2297",
                    Summary = "CSAR-2297 for DeskSite and FileSite 9.0 Update 6 MR",
                    Description = "Client-side email filing - The bulk email import process (EmailFiler.exe) is unresponsive (hangs) after it only imports one email from a selection of multiple emails filed by a user.",                    
                    IsPublic = false,
                    IsInstalled = cond,
                    Status = HealthCheckStatus.Red,
                    Category = HealthCheckCategory.Stability
                });

            // The caller gets the same value that was stored in IsInstalled.
            return cond;
        }

        internal static bool Has90U6MRCSAR2271(BaseProduct product)
        {
            var cond = product.Files.Any(
                o => Path.GetFileName(o.FileName).ToUpperInvariant() == "DALDATIA.DLL" && o.FileDescription == "CSAR-2271 #WorkSite object model implementation" && o.FileVersion == "9.0.0.164");

            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2271",
                Link = "https://docs.example/csar/CSAR-2271",
                Summary = "CSAR-2271 for DeskSite and FileSite 9.0 Update 6 MR",
                Description = "Encryption - Users are unable to check out encrypted files from daldaTia Work.",
                IsPublic = false,
                IsInstalled = cond,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.MissingFunctionality
            });

            return cond;
        }
  
        /// <summary>
        /// One of two add-in DLLs is enough for this CSAR.
        /// </summary>
        internal static bool Has90U6MRCSAR2265(BaseProduct product)
        {
            // The second Any runs only when no 2007 add-in matches. The 2007 test is the same as
            // in Has90U6MRCSAR2184, while the 2013 test here also needs "(CSAR-2265)" at the end
            // of the description.
            var cond = product.Files.Any(
                o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2007ADDINS.DLL" && o.FileDescription == "WorkSite Office 2007 Integration" && o.FileVersion == "9.0.6.100")
                       || product.Files.Any(
                           o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2013ADDINS.DLL" && o.FileDescription == "WorkSite Office 2013 Integration (CSAR-2265)" && o.FileVersion == "9.0.6.100");

            // Has90U6MRCSAR2184 can also reach this method, so a product checked by both can hold
            // more than one CSAR-2265 entry.
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2265",
                Link = "https://docs.example/csar/CSAR-2265",
                Summary = "CSAR-2265 for DeskSite and FileSite 9.0 Update 6 MR",
                Description = "Document checkin - Documents remain in a checked-out state after using the Office \"Convert\" utility.",
                IsPublic = false,
                IsInstalled = cond,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Checkin
            });

            return cond;
        }

        internal static bool Has90U6MRCSAR2246(BaseProduct product)
        {
            // Three alternatives are tried in order: the resource DLL, then the library DLL, then
            // Has90U6MRCSAR2441. That last call, which adds its own entry, is made only when
            // neither file matches.
            var cond = product.Files.Any(
                o => Path.GetFileName(o.FileName).ToUpperInvariant() == "NRTMSGLIBRES.DLL" && o.FileDescription == "NRTMsgLibRes Module" && o.FileVersion == "9.0.6.135")
                       || product.Files.Any(
                           o => Path.GetFileName(o.FileName).ToUpperInvariant() == "NRTMSGLIBN.DLL" && o.FileDescription == "NRTMsgLib Module (CSAR-2246)" && o.FileVersion == "9.0.6.135")
                       || Has90U6MRCSAR2441(product);
            
            // cond is computed first, so any CSAR-2441 entry added by the fallback comes before
            // this CSAR-2246 entry in product.Csars.
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2246",
                Link = "https://docs.example/csar/CSAR-2246",
                Summary = "CSAR-2246 for FileSite 9.0 Update 6 MR",
                Description = "Microsoft Outlook - Users experience sporadic, poor performance visual glitches in Microsoft Outlook.",
                IsPublic = false,
                IsInstalled = cond,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Stability
            });

            return cond;
        }

        internal static bool Has90U6MRCSAR2245(BaseProduct product)
        {
            var cond = product.Files.Any(
                o => Path.GetFileName(o.FileName).ToUpperInvariant() == "AUTODOCPREVIEW.OCX" && o.FileDescription == "WorkSite desktop common view control module (CSAR-2245)" && o.FileVersion == "9.0.6.104");
            
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2245",
                Link = "https://docs.example/csar/CSAR-2245",
                Summary = "CSAR-2245 for FileSite 9.0 Update 6 MR",
                Description = "Microsoft Outlook - Outlook crashes with the crash reported on the AutoDocPreview.ocx file.",
                IsPublic = false,
                IsInstalled = cond,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Stability
            });
            
            return cond;
        }

        /// <summary>
        /// This check uses a single executable whose description must name CSAR-2221.
        /// </summary>
        internal static bool Has90U6MRCSAR2221(BaseProduct product)
        {
            var cond = product.Files.Any(
                o => Path.GetFileName(o.FileName).ToUpperInvariant() == "THINCLIENT.EXE" && o.FileDescription == "DeskSite 9.0 (CSAR-2221)" && o.FileVersion == "9.0.6.136");

            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2221",
                Link = "https://docs.example/csar/CSAR-2221",
                Summary = "CSAR-2221 for DeskSite 9.0 Update 6 MR",
                Description = "DeskSite - DeskSite crashes trying to access the Where Used information for a file.",
                IsPublic = false,
                IsInstalled = cond,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Stability
            });

            return cond;
        }

        /// <summary>
        /// This check is installed if either add-in passes its own test, or failing that, if
        /// Has90U6MRCSAR2265 passes.
        /// </summary>
        internal static bool Has90U6MRCSAR2184(BaseProduct product)
        {
            var cond = product.Files.Any(
                o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2007ADDINS.DLL" && o.FileDescription == "WorkSite Office 2007 Integration" && o.FileVersion == "9.0.6.100")
                       || product.Files.Any(
                           o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2013ADDINS.DLL" && o.FileDescription == "WorkSite Office 2013 Integration" && o.FileVersion == "9.0.6.100")
                       || Has90U6MRCSAR2265(product);

            // Status is Yellow here, as it is for the CSAR-2174, 2171 and 2170 checks below, while
            // the others in this file use Red.
            product.Csars.Add(new CsarInfo
                {
                    Number = "CSAR-2184",
                    Link = "https://docs.example/csar/CSAR-2184",
                    Summary = "CSAR-2184 for DeskSite and FileSite 9.0 Update 6 MR",
                    Description = "UK format for Excel CSV files - Date values are changed from UK to US format for all CSV files.",
                    IsPublic = false,
                    IsInstalled = cond,
                    Status = HealthCheckStatus.Yellow,
                    Category = HealthCheckCategory.UnexpectedBehavior
                });

            return cond;
        }

        /// <summary>
        /// Uses the same CSAR number as HasFS90U6MRCSAR2174 but needs only the mail-extension DLL.
        /// The two entries differ only in Summary.
        /// </summary>
        internal static bool HasDS90U6MRCSAR2174(BaseProduct product)
        {
            var cond = product.Files.Any(
                o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMMAILEXT.DLL" && o.FileDescription == "imMailExt CSAR-2174 V1" && o.FileVersion == "9.0.6.120");

            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2174",
                Link = "https://docs.example/csar/CSAR-2174",
                Summary = "CSAR-2174 for DeskSite 9.0 Update 6 MR",
                Description = "Email Management (EM) - Duplicate \"MAIL\" entries are added to the Document History when a user attaches a document from daldaTia Work to a new email message using the EM toolbar.",
                IsPublic = false,
                IsInstalled = cond,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });

            return cond;
        }

        internal static bool HasFS90U6MRCSAR2174(BaseProduct product)
        {
            var cond = product.Files.Any(
                o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMMAILEXT.DLL" && o.FileDescription == "imMailExt CSAR-2174 V1" && o.FileVersion == "9.0.6.120")
                       && (product.Files.Any(
                           o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMFILESITEEX.DLL" && o.FileDescription == "Com Addin for Outlook 2010 CSAR-2174 V1" && o.FileVersion == "9.0.6.135")
                           || Has90U6MRCSAR2324(product));

            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2174",
                Link = "https://docs.example/csar/CSAR-2174",
                Summary = "CSAR-2174 for FileSite 9.0 Update 6 MR",
                Description = "Email Management (EM) - Duplicate \"MAIL\" entries are added to the Document History when a user attaches a document from daldaTia Work to a new email message using the EM toolbar.",
                IsPublic = false,
                IsInstalled = cond,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });

            return cond;
        }

        internal static bool Has90U6MRCSAR2171(BaseProduct product)
        {
            // Has90U6MRCSAR2412 is called only when IMANEXT.DLL does not match. If the grouped
            // condition is false, the IMANEXT2 and IMANEXTC searches are skipped.
            var cond = (product.Files.Any(
                o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT.DLL" && o.FileDescription == "WorkSite COM Extension Library (CSAR-2171)" && o.FileVersion == "9.0.6.104") || Has90U6MRCSAR2412(product))
                       && product.Files.Any(
                           o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT2.DLL" && o.FileDescription == "WorkSite COM Extension Library (CSAR-2171)" && o.FileVersion == "9.0.6.104")
                       && product.Files.Any(
                           o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXTC.DLL" && o.FileDescription == "iManExtC Module (CSAR-2171)" && o.FileVersion == "9.0.6.104");

            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2171",
                Link = "https://docs.example/csar/CSAR-2171",
                Summary = "CSAR-2171 for DeskSite and FileSite 9.0 Update 6 MR",
                Description = "Document Profile dialogs -  Document profile values and value descriptions are truncated when the DPI setting is decreased in Microsoft Windows from the default 125% to 100%.",
                IsPublic = false,
                IsInstalled = cond,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });

            return cond;
        }

        internal static bool Has90U6MRCSAR2170(BaseProduct product)
        {
            var cond = product.Files.Any(
                o => Path.GetFileName(o.FileName).ToUpperInvariant() == "RTFSR.DLL" && o.FileDescription == "KeyView RTF reader" && o.FileVersion == "10.24.0.0" && o.ProductVersion == "Build 20150505");

            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2170",
                Link = "https://docs.example/csar/CSAR-2170",
                Summary = "CSAR-2170 for DeskSite and FileSite 9.0 Update 6 MR",
                Description = "Quick View - Users are unable to open hyperlinks from emails viewed in the Quick View pane.",
                IsPublic = false,
                IsInstalled = cond,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });

            return cond;
        }

        internal static bool Has85SP3CSAR2377(BaseProduct product)
        {
            // The description must name CSAR-2377, and FileVersion must be exactly 8.5.3006.93.
            var cond = product.Files.Any(
                o => Path.GetFileName(o.FileName).ToUpperInvariant() == "MANAGE32.EXE" && o.FileDescription == "DeskSite 8.5 (CSAR-2377)" && o.FileVersion == "8.5.3006.93");

            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2377",
                Link = "https://docs.example/csar/CSAR-2377",
                Summary = "CSAR-2377 for DeskSite 8.5 SP3 Update 6",
                Description = "DeskSite - Worklist refreshes every three seconds after opening emails.",
                IsPublic = false,
                IsInstalled = cond,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Performance
            });

            return cond;
        }

        internal static bool Has85SP3CSAR2257(BaseProduct product)
        {
            // The engine DLL and the export DLL must both match, each on FileVersion and
            // ProductVersion, or cond stays false. The second search runs only if the first one
            // succeeds.
            var cond = product.Files.Any(
                o => Path.GetFileName(o.FileName).ToUpperInvariant() == "KVDOCVE.DLL" && o.FileDescription == "KeyView document viewing engine" && o.FileVersion == "10.24.0.0" && o.ProductVersion == "Build 20150505")
                       && product.Files.Any(
                           o => Path.GetFileName(o.FileName).ToUpperInvariant() == "KVXWPSA.DLL" && o.FileDescription == "Verity Export SDK" && o.FileVersion == "10.24.0.0" && o.ProductVersion == "Build 20150505");

            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2257",
                Link = "https://docs.example/csar/CSAR-2257",
                Summary = "CSAR-2257 for DeskSite and FileSite 8.5 SP3 Update 6",
                Description = "Quick View - Microsoft Outlook crashes when a user has the View tab selected and clicks on specific emails of hybrid type HTML/RTF.",
                IsPublic = false,
                IsInstalled = cond,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Stability
            });

            return cond;
        }

        /// <summary>
        /// A single DLL decides this check; Category MissingFunctionality is shared only with the
        /// CSAR-2271 check.
        /// </summary>
        internal static bool Has85SP3CSAR2214(BaseProduct product)
        {
            // The version literal matches the one in Has85SP3CSAR2377, but the file name and
            // description here are different.
            var cond = product.Files.Any(
                o => Path.GetFileName(o.FileName).ToUpperInvariant() == "CMDBULKLOADER.DLL" && o.FileDescription == "cmdBulkLoader CSAR-2214 V1" && o.FileVersion == "8.5.3006.93");

            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2214",
                Link = "https://docs.example/csar/CSAR-2214",
                Summary = "CSAR-2214 for DeskSite and FileSite 8.5 SP3 Update 6",
                Description = "Client-side email filing - Filed email icon (green circle with check mark) is not always applied to emails filed from a user's Inbox.",
                IsPublic = false,
                IsInstalled = cond,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.MissingFunctionality
            });

            return cond;
        }
    }
}
