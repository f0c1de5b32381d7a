/*
 * Decides, for one product's scanned file list, whether each of a set of hotfixes is installed,
 * and records every check on the product. Each method searches product.Files for a file whose bare
 * name, upper-cased, matches a fixed name and whose FileDescription carries that hotfix's tag.
 * Some checks also need a second file, a parent folder or an exact FileVersion. Each method then
 * appends one CsarInfo with IsInstalled set to the result and a fixed status and category, and
 * returns the same result. Three checks call other checks, so one call can append more than one
 * entry to product.Csars.
 */
using System;
using System.IO;
using System.Linq;
using SupportToolLib.Models.Common;
using SupportToolLib.Models.v2;

namespace SupportTool.Framework
{
    internal static partial class CsarUtil
    {
        /// <summary>
        /// The only check here that also pins FileVersion, so a file with the right name and tag
        /// but version 9.3.6.1049 still gives false.
        /// </summary>
        internal static bool Has936CSAR2785(BaseProduct product)
        {
            // Path.GetFileName drops the directory and ToUpperInvariant makes the name match
            // ignore case, so a path ending in CmdBulkLoader.dll matches; the description and
            // version use ==, an ordinal case-sensitive comparison, so they must match exactly. An
            // empty Files list makes Any return false.
            var flag = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "CMDBULKLOADER.DLL" && o.FileDescription == "cmdBulkLoader (CSAR-2785)" && o.FileVersion == "9.3.6.1048");
            // The entry is appended whether or not the hotfix is found; only IsInstalled follows
            // the flag, while Status and Category stay fixed. Nothing checks for an entry with the
            // same Number, so each call appends another one.
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2785",
                Link = "https://login.example/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fdocs.example%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgfoO8UhNTurRGFhIbbZdbCk%252Fcontent%252Flatest",
                Summary = "CSAR-2785 for FileSite",
                Description = "FileSite - Drag and drop from Inbox to FileSite folder causes Microsoft Outlook to crash with the crash reported on MSO.dll in the Windows Event viewer.",
                IsPublic = false,
                IsInstalled = flag,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.Stability
            });
            // Returns the same value stored in IsInstalled, so a caller's result always agrees
            // with the recorded entry.
            return flag;
        }
        
        /// <summary>
        /// Matches on name and description only, so any file version with the tagged description
        /// counts as installed.
        /// </summary>
        internal static bool Has936CSAR2781(BaseProduct product)
        {
            // A file with the right name but an untagged or differently tagged description does
            // not count; the tag in parentheses must match exactly, including case.
            var flag = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IWLPROTOCOL.EXE" && o.FileDescription == "IwlProto Application (CSAR-2781)");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2781",
                Link = "https://login.example/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fdocs.example%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgT_cJYRLlbxbVRdxWWDjWBA%252Fcontent%252Flatest",
                Summary = "CSAR-2781 for DeskSite and FileSite",
                Description = "DeskSite and FileSite - daldaTia Work document links that use the iwl:// protocol fail to open.",
                IsPublic = false,
                IsInstalled = flag,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.MissingFunctionality
            });
            return flag;
        }

        /// <summary>
        /// Same single-file pattern as the checks above, keyed on its own extension library and the
        /// CSAR-2748 tag.
        /// </summary>
        internal static bool Has936CSAR2748(BaseProduct product)
        {
            var flag = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXTNP.DLL" && o.FileDescription == "daldaTia COM Extension Library (CSAR-2748)");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2748",
                Link = "https://login.example/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fdocs.example%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgVOAjunpVNnWtYPDHRNtB2U%252Fcontent%252Flatest",
                Summary = "CSAR-2748 for DeskSite and FileSite",
                Description = "DeskSite and FileSite - Right-clicking and selecting the following actions in DeskSite or FileSite incorrectly opens the selected document in its native Microsoft Office application when using DeskSite or FileSite in Compatibility Mode with Work Desktop for Windows 10.2.5:<ul><li>Check out</li><li>Check in</li><li>Send Document</li><li>Unlock</li></ul>",
                IsPublic = false,
                IsInstalled = flag,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });
            return flag;
        }

        /// <summary>
        /// Looks for the same file name as HasDS936CSAR2732 but with a different tag. One Files
        /// entry has one description, so it can satisfy at most one of the two checks, yet two
        /// copies at different paths could satisfy both.
        /// </summary>
        internal static bool Has936CSAR2746(BaseProduct product)
        {
            var flag = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT.DLL" && o.FileDescription == "daldaTia COM Extension Library (CSAR-2746)");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2746",
                Link = "https://login.example/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fdocs.example%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgVFxBARbAoW58OwNJjF-jCM%252Fcontent%252Flatest",
                Summary = "CSAR-2746 for DeskSite and FileSite",
                Description = "Microsoft Excel - Excel is unresponsive and might crash when opening an NRL link to an Excel file, if NRLs are set to open in Protected View.",
                IsPublic = false,
                IsInstalled = flag,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.MissingFunctionality
            });
            return flag;
        }

        /// <summary>
        /// Files is scanned once for the older add-in name and, only if that finds nothing, a
        /// second time for the newer name. For example, a product holding only the newer add-in
        /// with this tag returns true from the second scan.
        /// </summary>
        internal static bool Has936CSAR2738(BaseProduct product)
        {
            // Either Office add-in DLL is enough; each must carry this hotfix's tag.
            var flag = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2007ADDINS.DLL" && o.FileDescription == "daldaTia Office 2007 Integration (CSAR-2738)") || product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2013ADDINS.DLL" && o.FileDescription == "daldaTia Office Integration (CSAR-2738)");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2738",
                Link = "https://login.example/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fdocs.example%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLga8EvXeXGxgiQ1p5SGoBAng%252Fcontent%252Flatest",
                Summary = "CSAR-2738 for DeskSite and FileSite",
                Description = "Office Integration - Microsoft Excel stops responding when exiting the application.",
                IsPublic = false,
                IsInstalled = flag,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.UnexpectedBehavior
            });
            return flag;
        }

        /// <summary>
        /// Both files must be present with their CSAR-2770 tags; one without the other leaves the
        /// hotfix reported as not installed.
        /// </summary>
        internal static bool Has936CSAR2770(BaseProduct product)
        {
            // The two Any calls are independent scans, so the two tags may come from different
            // entries. If the first scan finds nothing, && skips the second.
            var flag = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMMAILEXT.DLL" && o.FileDescription == "imMailExt (CSAR-2770)") && product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT2.DLL" && o.FileDescription == "daldaTia COM Extension Library (CSAR-2770)");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2770",
                Link = "https://login.example/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fdocs.example%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgV3bId_mlU7OUykrHpieajw%252Fcontent%252Flatest",
                Summary = "CSAR-2770 for DeskSite and FileSite 9.3.6",
                Description = "Email Management (EM) - Saving a PDF from an email into daldaTia Work using the Save Attachments button results in the creation of a zero-byte file in Work even though the NoZeroByteCreation setting is enabled.",
                IsPublic = false,
                IsInstalled = flag,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Checkin
            });
            return flag;
        }

        /// <summary>
        /// Unlike the other checks, this one also needs the file to sit in a folder whose name ends
        /// in IOUTLOOK, so the same DLL tagged in any other folder gives false.
        /// </summary>
        internal static bool Has936U4CSAR2750(BaseProduct product)
        {
            // The path test comes first and uses ?. with == true, so an entry with a null FileName
            // is rejected before Path.GetFileName runs. EndsWith also sees the upper-cased full
            // path, so only a backslash separator before the folder name matches.
            var flag = product.Files.Any(o => o.FileName?.ToUpperInvariant()?.EndsWith("IOUTLOOK\\IMFILESITEEX.DLL") == true && Path.GetFileName(o.FileName).ToUpperInvariant() == "IMFILESITEEX.DLL" && o.FileDescription == "Com Addin for Outlook (CSAR-2750)");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2750",
                Link = "https://login.example/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fdocs.example%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgfT3s6Q-2GF300-w95K23FY%252Fcontent%252Flatest",
                Summary = "CSAR-2750 for FileSite 9.3.6 Update 4",
                Description = "FileSite - FileSite performance slows down when creating a new folder in a workspace.",
                IsPublic = false,
                IsInstalled = flag,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.Performance
            });
            return flag;
        }

        /// <summary>
        /// Also called from Has936CSAR2725, so this entry can be appended during that check too.
        /// </summary>
        internal static bool Has936CSAR2747(BaseProduct product)
        {
            // The tag must match exactly; a file with this name carrying the CSAR-2725 tag does
            // not count here.
            var flag = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "EMM.DLL" && o.FileDescription == "EMM for WorkSite (CSAR-2747)");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2747",
                Link = "https://login.example/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fdocs.example%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgTjLSYAGC19K3sN1UNtm6EU%252Fcontent%252Flatest",
                Summary = "CSAR-2747 for DeskSite and FileSite",
                Description = "Email Management (EM) - EM toolbar add-in causes delay when opening Microsoft Outlook.",
                IsPublic = false,
                IsInstalled = flag,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Performance
            });
            return flag;
        }

        /// <summary>
        /// Shares its file name with the second file in Has936CSAR2770 but needs the CSAR-2743 tag,
        /// so a file tagged for CSAR-2770 does not satisfy this check.
        /// </summary>
        internal static bool Has936CSAR2743(BaseProduct product)
        {
            var flag = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT2.DLL" && o.FileDescription == "daldaTia COM Extension Library (CSAR-2743)");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2743",
                Link = "https://login.example/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fdocs.example%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgQdiQPsJls7OqBO7d_pfJBA%252Fcontent%252Flatest",
                Summary = "CSAR-2743 for DeskSite and FileSite",
                Description = "FileSite - Microsoft Outlook crashes when loading the tooltip for a workspace with a long name in list of workspace search results.",
                IsPublic = false,
                IsInstalled = flag,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Stability
            });
            return flag;
        }

        /// <summary>
        /// A single match on the named library and its CSAR-2742 description decides the result.
        /// </summary>
        internal static bool Has936CSAR2742(BaseProduct product)
        {
            var flag = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "DALDATIA.DLL" && o.FileDescription == "WorkSite object model implementation (CSAR-2742)");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2742",
                Link = "https://login.example/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fdocs.example%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgTxyqneRnjDCjl_aglTDkps%252Fcontent%252Flatest",
                Summary = "CSAR-2742 for DeskSite and FileSite",
                Description = "Co-Authoring - Synchronizing co-authoring documents fails with error: Unable to synchronize the co-authored document from OneDrive.",
                IsPublic = false,
                IsInstalled = flag,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.MissingFunctionality
            });
            return flag;
        }

        /// <summary>
        /// Its name carries a DS prefix that the other checks lack; the test itself follows the
        /// same single-file pattern.
        /// </summary>
        internal static bool HasDS936CSAR2732(BaseProduct product)
        {
            var flag = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT.DLL" && o.FileDescription == "daldaTia COM Extension Library (CSAR-2732)");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2732",
                Link = "https://login.example/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fdocs.example%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgejfrXinkisWPTwhLvIix5o%252Fcontent%252Flatest",
                Summary = "CSAR-2732 for DeskSite and FileSite",
                Description = "DeskSite - NRL links to open Microsoft Excel spreadsheets do not work if both DeskSite and Excel are closed.",
                IsPublic = false,
                IsInstalled = flag,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.MissingFunctionality
            });
            return flag;
        }

        /// <summary>
        /// The description text is compared as written, character for character.
        /// </summary>
        internal static bool Has936CSAR2731(BaseProduct product)
        {
            var flag = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WINWORD2PDF.DLL" && o.FileDescription == "daldaTia PDF Convertion Module (CSAR-2731)");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2731",
                Link = "https://login.example/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fdocs.example%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgaYbTX5B6d_BmB0qgdm-3H0%252Fcontent%252Flatest",
                Summary = "CSAR-2731 for DeskSite and FileSite",
                Description = "Adobe Acrobat - DeskSite or Microsoft Outlook crashes during convert to PDF process.",
                IsPublic = false,
                IsInstalled = flag,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Stability
            });
            return flag;
        }

        /// <summary>
        /// Same two-scan shape as Has936CSAR2738 but with CSAR-2730 tags. Has936CSAR2726 also calls
        /// it, so this entry can be appended by that check.
        /// </summary>
        internal static bool Has936CSAR2730(BaseProduct product)
        {
            // Either add-in with its CSAR-2730 tag is enough; the second scan runs only when the
            // first finds nothing.
            var flag = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2007ADDINS.DLL" && o.FileDescription == "daldaTia Office 2007 Integration (CSAR-2730)") || product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2013ADDINS.DLL" && o.FileDescription == "daldaTia Office Integration (CSAR-2730)");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2730",
                Link = "https://login.example/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fdocs.example%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgdKq4D35Eo-y_Z0DoQw6Hb8%252Fcontent%252Flatest",
                Summary = "CSAR-2730 for DeskSite and FileSite",
                Description = "Non Matter Centric - Save command fails if registry setting EnableMCC = N.",
                IsPublic = false,
                IsInstalled = flag,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.MissingFunctionality
            });
            return flag;
        }

        /// <summary>
        /// The tag is matched with an upper-case V2 and a case-sensitive comparison, so a
        /// description ending in (CSAR-2727v2) would not match. The entry's Number leaves out the
        /// V2 suffix.
        /// </summary>
        internal static bool Has936CSAR2727v2(BaseProduct product)
        {
            var flag = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "AUTODOCPREVIEW.DLL" && o.FileDescription == "daldaTia desktop common view control module (CSAR-2727V2)");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2727",
                Link = "https://login.example/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fdocs.example%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgRnAcUV2-BOM3l3QLOcr2zg%252Fcontent%252Flatest",
                Summary = "CSAR-2727 for DeskSite and FileSite",
                Description = "DeskSite - Japanese characters in emails show incorrectly in Quick View.",
                IsPublic = false,
                IsInstalled = flag,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });
            return flag;
        }

        /// <summary>
        /// Needs the extension library tagged CSAR-2726, plus either the newer add-in tagged
        /// CSAR-2726 or a positive Has936CSAR2730 result.
        /// </summary>
        internal static bool Has936CSAR2726(BaseProduct product)
        {
            // Traced: with no tagged extension library, && stops and Has936CSAR2730 never runs, so
            // only this entry is appended. With the library and the CSAR-2726 add-in, || stops
            // before Has936CSAR2730 runs. Only when the library matches and that add-in does not
            // is Has936CSAR2730 called, which appends its own entry whether it returns true or
            // false.
            var flag = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEO27ADDINEXT.DLL" && o.FileDescription == "WorkSite 2007 Integration Extension Library (CSAR-2726)") && (product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2013ADDINS.DLL" && o.FileDescription == "daldaTia Office Integration (CSAR-2726)") || Has936CSAR2730(product));
            // When Has936CSAR2730 ran, its entry is already in the list, so it comes before this
            // one.
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2726",
                Link = "https://login.example/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fdocs.example%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgV7jbB9mBBEFTZimOuIgwpA%252Fcontent%252Flatest",
                Summary = "CSAR-2726 for DeskSite and FileSite",
                Description = "DevSupport - Includes a new API command that allows for passing a documentID value when invoking the SaveAsDialog to programmatically save a local document as a new version of an existing daldaTia document.",
                IsPublic = false,
                IsInstalled = flag,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.MissingFunctionality
            });
            // The result reflects the combined condition above, including any result taken from
            // Has936CSAR2730.
            return flag;
        }

        /// <summary>
        /// Counts as installed when its own tagged file is present or when Has936CSAR2747 returns
        /// true.
        /// </summary>
        internal static bool Has936CSAR2725(BaseProduct product)
        {
            // If the first scan matches, || skips Has936CSAR2747 and no CSAR-2747 entry is added.
            // Otherwise Has936CSAR2747 runs and always appends its entry before this one, so this
            // path adds two entries.
            var flag = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "EMM.DLL" && o.FileDescription == "EMM for WorkSiten (CSAR-2725)") || Has936CSAR2747(product);
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2725",
                Link = "https://login.example/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fdocs.example%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgSwzEJCkvPrTuXSFUMDpAIQ%252Fcontent%252Flatest",
                Summary = "CSAR-2725 for DeskSite and FileSite",
                Description = "Email Management (EM) - Modifying the location of a linked folder clears the options for both \"Leave messages in Outlook after filing\" and \"File messages as private\".",
                IsPublic = false,
                IsInstalled = flag,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Security
            });
            // Returns true in either of the two cases above, so callers cannot tell which file
            // satisfied the check.
            return flag;
        }

        /// <summary>
        /// Here the tag keeps a lower-case v2 and the entry's Number keeps the suffix, unlike
        /// Has936CSAR2727v2.
        /// </summary>
        internal static bool Has936CSAR2723v2(BaseProduct product)
        {
            // Matches an executable rather than a DLL; as elsewhere, the version is not checked.
            var flag = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "THINCLIENT.EXE" && o.FileDescription == "daldaTia Work 9 (CSAR-2723v2)");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2723v2",
                Link = "https://login.example/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fdocs.example%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgS73CTmqQGQM_-eWomM4n54%252Fcontent%252Flatest",
                Summary = "CSAR-2723v2 for DeskSite",
                Description = "DeskSite - DeskSite crashes intermittently when opened.",
                IsPublic = false,
                IsInstalled = flag,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Stability
            });
            // As with every check here, the returned flag equals the IsInstalled value just
            // appended.
            return flag;
        }
    }
}
