/*
 * Decides whether particular 9.3.5 CSAR patches are installed and records the result for each one
 * on the product. Most methods search product.Files for entries whose bare file name, upper-cased,
 * and exact FileDescription match the patched build. Some also match FileVersion, a SHA256 hash,
 * or a path ending in an IOUTLOOK folder, and some first consult an HKCU registry value or whether
 * Acrobat is installed. Every method appends one CsarInfo to the shared product.Csars list,
 * whether or not the patch is found, and returns the same bool it stores in IsInstalled.
 * Has935CSAR2657 calls Has935CSAR2665, so running it appends two entries.
 */
using SupportToolLib;
using SupportToolLib.Models.Common;
using SupportToolLib.Models.v2;
using System.IO;
using System.Linq;

namespace SupportTool.Framework
{
    internal static partial class CsarUtil
    {
        /// <summary>
        /// Returns true only when both patched DLLs are present. It needs exact descriptions and
        /// exact versions, so a file with the right name but a different build number does not
        /// count.
        /// </summary>
        internal static bool Has935CSAR2709(BaseProduct product)
        {
            // File names are compared after Path.GetFileName and ToUpperInvariant, so the
            // directory and letter case are ignored. FileDescription and FileVersion must match
            // exactly, including case.
            bool vulnerable = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "CMDBULKLOADER.DLL" && o.FileDescription == "cmdBulkLoader CSAR-2709" && o.FileVersion == "9.3.5.19");
            // The && short-circuits, so the second scan of Files runs only if the first DLL
            // matched.
            vulnerable = vulnerable && product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WSMAPIEX.DLL" && o.FileDescription == "WSMAPIEx CSAR-2709" && o.FileVersion == "9.3.5.24");

            // The entry is appended even when the patch is absent. IsInstalled then carries false,
            // and a later reader can still list this CSAR as not applied.
            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2709",
                Link = "https://support.example/csar/2709",
                Summary = "CSAR-2709 for DeskSite and FileSite 9.3.5",
                Description = "Email Management (EM):<br /><ul><li>HTML format emails which contain embedded signature images show the paperclip icon when imported by Inbox Filer even though the emails do not contain attachments.</li><li>(Enhancement) Added the ability to filter out .jpg and .jpeg images as attachments when they are embedded in an email message body or signature.</li></ul>",
                IsPublic = false,
                IsInstalled = vulnerable,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });

            return vulnerable;
        }

        internal static bool Has935CSAR2689(BaseProduct product)
        {
            // A single file identifies this patch. Only the name and the description string are
            // compared, and the version is not checked.
            bool vulnerable = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "NRTMS32.DLL" && o.FileDescription == "FileSite Message Store Module (CSAR-2689)");

            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2689",
                Link = "https://support.example/csar/2689",
                Summary = "CSAR-2689 for FileSite 9.3.5",
                Description = "FileSite with Microsoft Outlook 2016 - Users experience a 10-20 second delay when navigating through FileSite in Outlook 2016.",
                IsPublic = false,
                IsInstalled = vulnerable,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Performance
            });

            return vulnerable;
        }

        internal static bool Has935CSAR2688(BaseProduct product)
        {
            // The null-conditional EndsWith runs first and must be true, so an entry with a null
            // FileName is rejected before Path.GetFileName is reached. The match also requires the
            // file to sit directly under an IOUTLOOK folder.
            bool vulnerable = product.Files.Any(o => o.FileName?.ToUpperInvariant()?.EndsWith("IOUTLOOK\\IMFILESITEEX.DLL") == true && Path.GetFileName(o.FileName).ToUpperInvariant() == "IMFILESITEEX.DLL" && o.FileDescription == "Com Addin for Outlook (CSAR-2688)");

            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2688",
                Link = "https://support.example/csar/2688",
                Summary = "CSAR-2688 for FileSite 9.3.5",
                Description = "Microsoft Office 365 - Applying Office update 1809 impacts the Reply, Reply All, and Forward email functionality with results such as removing the message body and To and Cc field recipients from emails.",
                IsPublic = false,
                IsInstalled = vulnerable,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.MissingFunctionality
            });

            return vulnerable;
        }

        internal static bool Has935CSAR2685(BaseProduct product)
        {
            // Both the executable and the grid DLL must carry the CSAR-2685 v1.0 description.
            // Either one alone leaves the result false.
            bool vulnerable = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "THINCLIENT.EXE" && o.FileDescription == "daldaTia Work 9 (CSAR-2685 v1.0)");
            // The description here differs from the executable's only in the module name, so each
            // file is matched against its own literal.
            vulnerable = vulnerable && product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANNETGRID.DLL" && o.FileDescription == "iManNetGrid (CSAR-2685 v1.0)");

            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2685",
                Link = "https://support.example/csar/2685",
                Summary = "CSAR-2685 for DeskSite 9.3.5",
                Description = "DeskSite - Folder content loads slowly in DeskSite.",
                IsPublic = false,
                IsInstalled = vulnerable,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Performance
            });

            return vulnerable;
        }

        internal static bool Has935CSAR2675(BaseProduct product)
        {
            // The path must end in IOUTLOOK\NRTMSGLIB.DLL, so a copy of the same DLL elsewhere on
            // disk is not counted.
            bool vulnerable = product.Files.Any(o => o.FileName?.ToUpperInvariant()?.EndsWith("IOUTLOOK\\NRTMSGLIB.DLL") == true && Path.GetFileName(o.FileName).ToUpperInvariant() == "NRTMSGLIB.DLL" && o.FileDescription == "NRTMsgLib Module (CSAR-2675)");

            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2675",
                Link = "https://support.example/csar/2675",
                Summary = "CSAR-2675 for FileSite 9.3.5",
                Description = "FileSite - daldaTia fields disappear intermittently from Field Chooser when in FileSite.",
                IsPublic = false,
                IsInstalled = vulnerable,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });

            return vulnerable;
        }

        internal static bool Has935CSAR2667(BaseProduct product)
        {
            // This path is read under HKEY_CURRENT_USER, so the outcome depends on the user
            // running the tool.
            string regKeyPath = @"software\Interwoven\WorkSite\8.0\FileSite";

            // The result stays false unless the registry gate below passes, so with the gate
            // closed the patch reads as not installed even if the DLL is present.
            bool vulnerable = false;
            // HKCUValueExists is checked first, and && keeps GetCurrentUserString from being
            // called when the value is missing. The upper-casing lets both "y" and "Y" open the
            // gate.
            if (RegKeyUtil.HKCUValueExists(regKeyPath, "SubmitSSFRequestsOOP") && RegKeyUtil.GetCurrentUserString(regKeyPath, "SubmitSSFRequestsOOP").ToUpperInvariant() == "Y")
            {
                // This DLL is matched only inside an IOUTLOOK folder, with the CSAR-2667
                // description.
                vulnerable = product.Files.Any(o => o.FileName?.ToUpperInvariant()?.EndsWith("IOUTLOOK\\WSMAPIEX.DLL") == true && Path.GetFileName(o.FileName).ToUpperInvariant() == "WSMAPIEX.DLL" && o.FileDescription == "WSMAPIEx CSAR-2667");
            }

            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2667",
                Link = "https://support.example/csar/2667",
                Summary = "CSAR-2667 for DeskSite and FileSite 9.3.5",
                Description = "Email Management (EM) with client-side email filing - User files an email into daldaTia Work using the EM toolbar and duplicate email detection fails, because the email is filed without the message ID (MSG_ID) value recorded in daldaTia Work.",
                IsPublic = false,
                IsInstalled = vulnerable,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.MissingFunctionality
            });

            return vulnerable;
        }

        internal static bool Has935CSAR2665(BaseProduct product)
        {
            // Only the name and the description are checked. The description is matched word for
            // word, so it must not contain the parentheses used by CSAR-2657's cmdBulkLoader.
            bool vulnerable = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "CMDBULKLOADER.DLL" && o.FileDescription == "cmdBulkLoader CSAR-2665");

            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2665",
                Link = "https://support.example/csar/2665",
                Summary = "CSAR-2665 for DeskSite and FileSite 9.3.5",
                Description = "FileSite - Performing a drag-and-drop operation to file a number of emails, consisting of emails that are cached in Microsoft Outlook and emails that are not yet cached, causes the bulk email filing process (EmailFiler.exe) to fail.",
                IsPublic = false,
                IsInstalled = vulnerable,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.MissingFunctionality
            });

            return vulnerable;
        }

        internal static bool Has935CSAR2657(BaseProduct product)
        {
            // The resource DLL under IOUTLOOK is the first requirement. If it is absent, the
            // following lines leave the result false.
            bool vulnerable = product.Files.Any(o => o.FileName?.ToUpperInvariant()?.EndsWith("IOUTLOOK\\BULKLOADERRES.DLL") == true && Path.GetFileName(o.FileName).ToUpperInvariant() == "BULKLOADERRES.DLL" && o.FileDescription == "BulkLoaderRes (CSAR-2657)");
            // The cmdBulkLoader requirement is met either by its own CSAR-2657 build or by
            // Has935CSAR2665 returning true. When the left side is false, Has935CSAR2665 is
            // called, and it appends a CSAR-2665 entry to product.Csars before this method appends
            // CSAR-2657.
            vulnerable = vulnerable && (product.Files.Any(o => o.FileName?.ToUpperInvariant()?.EndsWith("IOUTLOOK\\CMDBULKLOADER.DLL") == true && Path.GetFileName(o.FileName).ToUpperInvariant() == "CMDBULKLOADER.DLL" && o.FileDescription == "cmdBulkLoader (CSAR-2657)") || Has935CSAR2665(product));
            // This parses as (vulnerable && EMM matches) ? EMMRES matches : false. For example,
            // with the DLLs above found and EMM.DLL present but EMMRES.DLL missing, the condition
            // is true and the result is the EMMRES test, which is false.
            vulnerable = vulnerable && product.Files.Any(o => o.FileName?.ToUpperInvariant()?.EndsWith("IOUTLOOK\\EMM.DLL") == true && Path.GetFileName(o.FileName).ToUpperInvariant() == "EMM.DLL" && o.FileDescription == "EMM for WorkSite (CSAR-2657)") ? product.Files.Any(o => o.FileName?.ToUpperInvariant()?.EndsWith("IOUTLOOK\\EMMRES.DLL") == true && Path.GetFileName(o.FileName).ToUpperInvariant() == "EMMRES.DLL" && o.FileDescription == "EMMRes (CSAR-2657)") : false;

            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2657",
                Link = "https://support.example/csar/2657",
                Summary = "CSAR-2657 for DeskSite and FileSite 9.3.5",
                Description = "Email Management (EM) - Database name used in Subject field luggage tags for the EM Inbox Filer is case sensitive.",
                IsPublic = false,
                IsInstalled = vulnerable,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.MissingFunctionality
            });

            return vulnerable;
        }

        internal static bool Has935CSAR2645v2(BaseProduct product)
        {
            // The result starts as true, so when neither Acrobat product is installed the plug-in
            // check is skipped and only the DLL chain below decides.
            bool vulnerable = true;
            // The Acrobat check is consulted only to decide whether a plug-in file must also be
            // present.
            if (WorkSiteUtil.IsAcrobatInstalled() || WorkSiteUtil.IsAcrobatReaderInstalled())
            {
                // The result becomes true if either the full Acrobat plug-in or the Reader plug-in
                // is found with its expected description and SHA256. A plug-in with the right name
                // but a different hash does not count.
                vulnerable = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANACROBAT10.API" && o.FileDescription == "daldaTia Acrobat Integration - Adobe Acrobat Plug-In" && o.SHA256 == "F421700B2A8E917CB0DAAA840CCFCCA3ACF9C212BE0B1430B187FE9FA57F2433") || product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANACROBATREADER10.API" && o.FileDescription == "daldaTia Acrobat Integration - Adobe Acrobat Plug-In" && o.SHA256 == "8340EA339B5D958423500E52BE895CB3438376C869388ECE81C9CA70F02370C6");
            }
            // The whole && chain forms the condition of the ?: operator. Every listed file must
            // match before NRL.EXE is tested. For the Office add-in, either the 2007 or the 2013
            // library is accepted. If the Acrobat test above left the result false, none of these
            // scans run.
            vulnerable = vulnerable && product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXTMANAGEDUTIL.DLL" && o.FileDescription == "iManExtManagedUtil (CSAR-2645 V2)")
                && product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEO27ADDINEXT.DLL" && o.FileDescription == "WorkSite 2007 Integration Extension Library (CSAR-2645 V2)")
                && (product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2007ADDINS.DLL" && o.FileDescription == "daldaTia Office 2007 Integration (CSAR-2645 V2)") || product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2013ADDINS.DLL" && o.FileDescription == "daldaTia Office Integration (CSAR-2645 V2)"))
                && product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WSADDINSRES.DLL" && o.FileDescription == "WSAddinsRes (CSAR-2645 V2)")
                && product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WSADDINSRES.RESOURCES.DLL" && o.FileDescription == "WSAddinsRes (CSAR-2645 V2)")
                && product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT.DLL" && o.FileDescription == "daldaTia COM Extension Library (CSAR-2645 V2)")
                && product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT2.DLL" && o.FileDescription == "daldaTia COM Extension Library (CSAR-2645 V2)")
                && product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT3.DLL" && o.FileDescription == "daldaTia COM Extension Library (CSAR-2645 V2)")
                && product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANSYNCCHECKIN.DLL" && o.FileDescription == "daldaTia Echo/Checkedout Documents Synchronization Module (CSAR-2645 V2)") ? product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "NRL.EXE" && o.FileDescription == "File Extension Integration Module (CSAR-2645 V2)") : false;

            // This is the only CSAR in this group marked IsPublic. Its Number and Summary carry
            // the v2 suffix, which separates it from an earlier CSAR-2645 entry.
            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2645v2",
                Link = "https://support.example/csar/2645v2",
                Summary = "CSAR-2645v2 for DeskSite and FileSite 9.3.5",
                Description = "DeskSite and FileSite usability - DeskSite and FileSite require resolutions for issues impacting the following: environments using a language in Microsoft Windows other than English, SharePoint, environments using Citrix, installations and upgrades, Microsoft Office integration, and Adobe integration.",
                IsPublic = true,
                IsInstalled = vulnerable,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.UnexpectedBehavior
            });

            return vulnerable;
        }

        internal static bool Has935CSAR2627(BaseProduct product)
        {
            // This is the same HKCU key and value that Has935CSAR2667 checks, so one registry
            // setting controls whether either patch can be reported as installed.
            string regKeyPath = @"software\Interwoven\WorkSite\8.0\FileSite";
            bool vulnerable = false;
            // When the value is missing or not "Y", the result stays false and the file scans are
            // skipped.
            if (RegKeyUtil.HKCUValueExists(regKeyPath, "SubmitSSFRequestsOOP") && RegKeyUtil.GetCurrentUserString(regKeyPath, "SubmitSSFRequestsOOP").ToUpperInvariant() == "Y")
            {
                // The executable and its resource DLL must both sit under IOUTLOOK and carry the
                // CSAR-2627 v1.0 descriptions. Each match is null-safe through the EndsWith guard.
                vulnerable = product.Files.Any(o => o.FileName?.ToUpperInvariant()?.EndsWith("IOUTLOOK\\EMAILFILER.EXE") == true && Path.GetFileName(o.FileName).ToUpperInvariant() == "EMAILFILER.EXE" && o.FileDescription == "EmailFiler (CSAR-2627 v1.0)")
                    && product.Files.Any(o => o.FileName?.ToUpperInvariant()?.EndsWith("IOUTLOOK\\EMAILFILERRES.DLL") == true && Path.GetFileName(o.FileName).ToUpperInvariant() == "EMAILFILERRES.DLL" && o.FileDescription == "EmailFiler Resource (CSAR-2627 v1.0)");
            }

            // As in the other methods, the entry is appended regardless of the outcome, so calling
            // this method twice lists CSAR-2627 twice.
            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2627",
                Link = "https://support.example/csar/2627",
                Summary = "CSAR-2627 for DeskSite and FileSite 9.3.5",
                Description = "Email Management (EM) with server-side email filing - User moves emails from the Sent Items folder to another folder and then files them to daldaTia Work using the EM toolbar. When the SubmitSSFRequestsOOP registry value is set to 'Y', the emails are submitted for filing with the wrong user identifier (USERNUM).",
                IsPublic = false,
                IsInstalled = vulnerable,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });

            // The return value always equals the IsInstalled value just recorded, so callers can
            // use either one.
            return vulnerable;
        }
    }
}
