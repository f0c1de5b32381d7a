/*
 * Each method checks a product's file list for one patched file, identified by its file name and
 * an exact file-description string, and reduces that to a yes/no answer. Whether or not the file
 * is found, the method appends one CsarInfo entry describing the issue to product.Csars, sets its
 * IsInstalled to the answer, and returns the same answer. Every call has that side effect, so
 * calling a check twice appends two entries. A few checks combine others by calling them, which
 * appends those checks' entries as well.
 */
using System;
using System.Linq;
using SupportToolLib.Models.v2;

namespace SupportTool.Framework
{
    internal static partial class CsarUtil
    {
        /// <summary>
        /// Accepts MOBILEMODE.DLL in any directory, because only the last path segment of FileName
        /// is compared.
        /// </summary>
        internal static bool Has936CSAR2755(BaseProduct product)
        {
            // Upper-casing the result of Path.GetFileName makes the name test case-insensitive, so
            // "bin\mobilemode.dll" becomes "MOBILEMODE.DLL" and matches. The description is
            // compared with ordinal, case-sensitive string equality, so one differing character
            // makes the file count as not installed.
            bool isInstalled = product.Files.Any(o => System.IO.Path.GetFileName(o.FileName).ToUpperInvariant() == "MOBILEMODE.DLL" && o.FileDescription == "Com.Interwoven.MobileMode 9.0 Object Model (CSAR-2755)");

            // The entry is appended before returning and whatever isInstalled is. The list
            // therefore records every issue that was checked, with IsInstalled false for those the
            // product lacks.
            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2755",
                Link = "https://fs.daldatia.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.daldatiashare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgQEnULp-HyywVx66H21IQHg%252Fcontent%252Flatest",
                Summary = "CSAR-2755 for OffSite",
                Description = "OffSite - OffSite fails to connect to daldaTia Work when using the common login feature.",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.UnexpectedBehavior
            });

            // Returns the same value stored in the entry's IsInstalled, so callers can combine
            // checks without reading the list back.
            return isInstalled;
        }

        /// <summary>
        /// Follows the same shape as the check above: one file name plus one exact description
        /// decides the result, and one entry is appended.
        /// </summary>
        internal static bool Has936CSAR2722(BaseProduct product)
        {
            // Only a WSSEARCHCOMMON.DLL whose description carries this exact text counts. The same
            // file name with another description yields false.
            bool isInstalled = product.Files.Any(o => System.IO.Path.GetFileName(o.FileName).ToUpperInvariant() == "WSSEARCHCOMMON.DLL" && o.FileDescription == "WSSearchCommon (CSAR-2722)");

            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2722",
                Link = "https://fs.daldatia.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.daldatiashare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgUkHWVIORTw8TBmbQrLpdtQ%252Fcontent%252Flatest",
                Summary = "CSAR-2722 for DeskSite and FileSite",
                Description = "DeskSite - Quick Search does not function properly when searching for two or more words using the Description field.",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.MissingFunctionality
            });

            // The caller gets the result directly, even though the appended entry already holds
            // it.
            return isInstalled;
        }

        /// <summary>
        /// Matches EMM.DLL by its description. Two later checks also look for EMM.DLL with
        /// different description strings, so a single file entry can satisfy at most one of the
        /// three.
        /// </summary>
        internal static bool Has936CSAR2713(BaseProduct product)
        {
            // The description includes a version suffix inside the parentheses, and it must be
            // present exactly as written for the match to succeed.
            bool isInstalled = product.Files.Any(o => System.IO.Path.GetFileName(o.FileName).ToUpperInvariant() == "EMM.DLL" && o.FileDescription == "EMM for WorkSite (CSAR-2713 v1.0)");

            // IsPublic is true here, unlike most entries in this file. It is copied into the entry
            // unchanged.
            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2713",
                Link = "https://fs.daldatia.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.daldatiashare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgW4oVE32mVi5wagop88HbGc%252Fcontent%252Flatest",
                Summary = "CSAR-2713 for DeskSite and FileSite",
                Description = "Email Management (EM) - EM toolbar is making direct TCP connections to the DMS every 5 seconds and leaving the port open.",
                IsPublic = true,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Stability
            });

            return isInstalled;
        }

        /// <summary>
        /// Unlike most checks, this one also constrains the file's directory, not just its name and
        /// description.
        /// </summary>
        internal static bool Has936CSAR2750(BaseProduct product)
        {
            // The null-conditional chain yields null for a missing FileName, and "== true" turns
            // that null into false. Because && short-circuits, Path.GetFileName is reached only
            // for non-null names. The suffix requires the file to sit directly in a folder named
            // IOUTLOOK: "x\IOutlook\imFileSiteEx.dll" upper-cases to end with
            // "IOUTLOOK\IMFILESITEEX.DLL" and passes, while the same file in any other folder
            // fails. A path written with forward slashes would not match the backslash literal.
            bool isInstalled = product.Files.Any(o => o.FileName?.ToUpperInvariant()?.EndsWith("IOUTLOOK\\IMFILESITEEX.DLL") == true && System.IO.Path.GetFileName(o.FileName).ToUpperInvariant() == "IMFILESITEEX.DLL" && o.FileDescription == "Com Addin for Outlook (CSAR-2750)");

            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2750",
                Link = "https://fs.daldatia.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.daldatiashare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgbtgpzcJU0CQQRgxDE-ED4w%252Fcontent%252Flatest",
                Summary = "CSAR-2750 for FileSite 9.3.6 Update 1",
                Description = "Users experience slower performance when creating a new folder in FileSite.",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.Performance
            });

            // Returns the combined directory, name and description result.
            return isInstalled;
        }

        /// <summary>
        /// Looks for IMANEXT.DLL. The same file name is examined by several checks in this file,
        /// each distinguished only by its description string.
        /// </summary>
        internal static bool Has936CSAR2717(BaseProduct product)
        {
            // A match requires the description to name this issue exactly. An IMANEXT.DLL built
            // for a different issue does not satisfy this check.
            bool isInstalled = product.Files.Any(o => System.IO.Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT.DLL" && o.FileDescription == "daldaTia COM Extension Library (CSAR-2717)");

            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2717",
                Link = "https://fs.daldatia.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.daldatiashare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgSXHSrtea17WT6XWuPSJ7I0%252Fcontent%252Flatest",
                Summary = "CSAR-2717 for DeskSite 9.3.6",
                Description = "Lotus Notes - Emails dragged and dropped directly from Lotus Notes (.eml files) to DeskSite are missing the Sent and Receive dates in daldaTia Work.",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.MissingFunctionality
            });

            return isInstalled;
        }

        /// <summary>
        /// Another EMM.DLL check. Its expected description has no parentheses, so it cannot match
        /// files described in the parenthesised form used by the other EMM.DLL checks.
        /// </summary>
        internal static bool Has936CSAR2707(BaseProduct product)
        {
            // Exact equality means the unparenthesised form must appear as written. For example,
            // "EMM for WorkSite (CSAR-2707)" would fail.
            bool isInstalled = product.Files.Any(o => System.IO.Path.GetFileName(o.FileName).ToUpperInvariant() == "EMM.DLL" && o.FileDescription == "EMM for WorkSite CSAR-2707");

            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2707",
                Link = "https://fs.daldatia.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.daldatiashare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgZaR2r9zlUJ3oTKkGtr8PBY%252Fcontent%252Flatest",
                Summary = "CSAR-2707 for DeskSite and FileSite",
                Description = "Microsoft Outlook Cached Exchange Mode - With the PrintSentItems option set to a value of 1, items in Sent Items automatically print every time an OST profile is created.",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });

            return isInstalled;
        }

        /// <summary>
        /// Looks at the same file name as the first check, but expects a different description. At
        /// most one of the two can be satisfied by a given file entry.
        /// </summary>
        internal static bool Has936CSAR2697(BaseProduct product)
        {
            bool isInstalled = product.Files.Any(o => System.IO.Path.GetFileName(o.FileName).ToUpperInvariant() == "MOBILEMODE.DLL" && o.FileDescription == "Com.Interwoven.MobileMode 9.0 Object Model (CSAR-2697)");

            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2697",
                Link = "https://fs.daldatia.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.daldatiashare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgRM-07j-d51WBv3yj6A4Tu4%252Fcontent%252Flatest",
                Summary = "CSAR-2697 for OffSite",
                Description = "OffSite - OffSite ignores additional sync items for Work Servers that are not the first in the alphabetical list of Work Servers.",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.MissingFunctionality
            });

            return isInstalled;
        }

        /// <summary>
        /// The matched file is an executable rather than a library. The matching logic is the same,
        /// because only the name and description are compared.
        /// </summary>
        internal static bool Has936CSAR2716(BaseProduct product)
        {
            // Path.GetFileName strips any directory, so the executable can be found wherever the
            // file list places it.
            bool isInstalled = product.Files.Any(o => System.IO.Path.GetFileName(o.FileName).ToUpperInvariant() == "IWLPROTOCOL.EXE" && o.FileDescription == "IwlProto Application (CSAR-2716)");

            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2716",
                Link = "https://fs.daldatia.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.daldatiashare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgUYFWLLunPeoSa4mroum8p8%252Fcontent%252Flatest",
                Summary = "CSAR-2716 for FileSite",
                Description = "Windows 10 - After installing a Microsoft Windows security update, a \"Failed to resolve the link\" error occurs when opening a document using an IWL link.",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.MissingFunctionality
            });

            return isInstalled;
        }

        /// <summary>
        /// This check is also called from Has936CSAR2695 and Has936CSAR2691. Each of those calls
        /// appends another entry from this method.
        /// </summary>
        internal static bool Has936CSAR2715(BaseProduct product)
        {
            bool isInstalled = product.Files.Any(o => System.IO.Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT.DLL" && o.FileDescription == "daldaTia COM Extension Library (CSAR-2715)");

            // The Description holds inline list markup rather than plain text. Whatever displays
            // it receives the markup unchanged.
            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2715",
                Link = "https://fs.daldatia.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.daldatiashare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgRXtLJT2-HEbM-N8GRDNSPw%252Fcontent%252Flatest",
                Summary = "CSAR-2715 for DeskSite and FileSite",
                Description = "Adobe<ul><li>Saving an existing PDF as a new version from Adobe results in the creation of a zero byte file daldaTia Work.</li><li>Using the Save as PDF function in Microsoft Word and saving PDF files from Adobe creates zero byte files in daldaTia Work.</li></ul>",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Checkin
            });

            // This return value feeds the combined conditions of the two checks further down.
            return isInstalled;
        }

        /// <summary>
        /// Looks for a single extension library identified by name and this issue's description.
        /// </summary>
        internal static bool Has936CSAR2712(BaseProduct product)
        {
            bool isInstalled = product.Files.Any(o => System.IO.Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEO27ADDINEXT.DLL" && o.FileDescription == "WorkSite 2007 Integration Extension Library (CSAR-2712)");

            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2712",
                Link = "https://fs.daldatia.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.daldatiashare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgU9AcuczNDcncWoyYvumB1k%252Fcontent%252Flatest",
                Summary = "CSAR-2712 for FileSite",
                Description = "Mail Merge - Mail merge doesn't open any document when selecting \"Select Data Source from daldaTia\".",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.MissingFunctionality
            });

            return isInstalled;
        }

        /// <summary>
        /// Matches an .ocx control file, which the name comparison treats like any other file name.
        /// </summary>
        internal static bool Has936CSAR2703(BaseProduct product)
        {
            bool isInstalled = product.Files.Any(o => System.IO.Path.GetFileName(o.FileName).ToUpperInvariant() == "AUTODOCPREVIEW.OCX" && o.FileDescription == "daldaTia desktop common view control module (CSAR-2703)");

            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2703",
                Link = "https://fs.daldatia.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.daldatiashare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgSYyGH2dSWQicSuFbwhHndY%252Fcontent%252Flatest",
                Summary = "CSAR-2703 for DeskSite",
                Description = "DeskSite - DeskSite is unresponsive (hangs) before being able to connect to daldaTia Work Server.",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Stability
            });

            return isInstalled;
        }

        /// <summary>
        /// Requires two files, and accepts either of two builds for the first one.
        /// </summary>
        internal static bool Has936CSAR2695(BaseProduct product)
        {
            // The result is true when IMANEXT2.DLL carries this issue's description and either
            // IMANEXT.DLL carries the same description or Has936CSAR2715 returns true. Because ||
            // short-circuits, Has936CSAR2715 runs only when the first test fails. Because &&
            // short-circuits, the IMANEXT2.DLL test is skipped when the left side is false.
            // Example: IMANEXT.DLL described for 2715 plus IMANEXT2.DLL described for 2695 gives
            // false, then true (with a 2715 entry appended), then true, so the check passes.
            bool isInstalled = (product.Files.Any(o => System.IO.Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT.DLL" && o.FileDescription == "daldaTia COM Extension Library (CSAR-2695 v1.0)")
                || Has936CSAR2715(product))
                && product.Files.Any(o => System.IO.Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT2.DLL" && o.FileDescription == "daldaTia COM Extension Library (CSAR-2695 v1.0)");

            // When Has936CSAR2715 ran above, its entry is already in the list, so this entry
            // follows it.
            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2695",
                Link = "https://fs.daldatia.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.daldatiashare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgfCDmhDL4c4YvQW_Atj80Ks%252Fcontent%252Flatest",
                Summary = "CSAR-2695 for DeskSite and FileSite 9.3.6",
                Description = "Client-side email filing - Bulk email import process (Emailfiler.exe) crashes when filing emails.",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Stability
            });

            // Callers such as Has936CSAR2691 rely on this value, which already reflects the nested
            // call's result.
            return isInstalled;
        }

        /// <summary>
        /// Combines two direct file tests with three alternative ways of satisfying the IMANEXT.DLL
        /// requirement.
        /// </summary>
        internal static bool Has936CSAR2691(BaseProduct product)
        {
            // The first two tests are joined by &&, so if either fails, neither nested check runs
            // and only this method's entry is appended. Otherwise the alternatives are tried left
            // to right until one is true. Example: EMM.DLL and IMMAILEXT.DLL match, IMANEXT.DLL
            // carries the 2715 description, and there is no IMANEXT2.DLL. Has936CSAR2695 calls
            // Has936CSAR2715, appending a 2715 entry, then appends its own entry with IsInstalled
            // false. Has936CSAR2715 then runs again and returns true, so four entries are added in
            // total.
            bool isInstalled = product.Files.Any(o => System.IO.Path.GetFileName(o.FileName).ToUpperInvariant() == "EMM.DLL" && o.FileDescription == "EMM for WorkSite (CSAR-2691 v1.0)")
                && product.Files.Any(o => System.IO.Path.GetFileName(o.FileName).ToUpperInvariant() == "IMMAILEXT.DLL" && o.FileDescription == "imMailExt (CSAR-2691 v1.0)")
                && (product.Files.Any(o => System.IO.Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT.DLL" && o.FileDescription == "daldaTia COM Extension Library (CSAR-2691)")
                    || Has936CSAR2695(product)
                    || Has936CSAR2715(product));

            // This entry is appended last, after any entries the nested checks added.
            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2691",
                Link = "https://fs.daldatia.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.daldatiashare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgX7KTMaB5IcBtNJInsz48YA%252Fcontent%252Flatest",
                Summary = "CSAR-2691 for DeskSite and FileSite 9.3.6",
                Description = "Email Management (EM) - EM toolbar takes approximately 30 seconds to load in Microsoft Outlook.",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Performance
            });

            return isInstalled;
        }

        /// <summary>
        /// Either of two add-in files, each with its own description, is enough to count as
        /// installed.
        /// </summary>
        internal static bool Has936CSAR2684(BaseProduct product)
        {
            // The two Any calls are joined by ||, so the second list scan runs only when the first
            // finds nothing.
            bool isInstalled = product.Files.Any(o => System.IO.Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2007ADDINS.DLL" && o.FileDescription == "daldaTia Office 2007 Integration (CSAR-2684)")
                || product.Files.Any(o => System.IO.Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2013ADDINS.DLL" && o.FileDescription == "daldaTia Office Integration (CSAR-2684)");

            // This entry is marked public. Its Link follows a different form from most entries in
            // this file.
            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2684",
                Link = "https://help.daldatia.com/hc/en-us/articles/360013038434",
                Summary = "CSAR-2684 for DeskSite and FileSite 9.3.6",
                Description = "Document Checkin - Word document does not check back in to daldaTia Work when using the File > Close command in Word 2010.",
                IsPublic = true,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Checkin
            });

            return isInstalled;
        }

        /// <summary>
        /// Looks for a message store module identified by name and description.
        /// </summary>
        internal static bool Has936CSAR2683(BaseProduct product)
        {
            // Only the final path segment is compared, so the file's folder does not affect the
            // result.
            bool isInstalled = product.Files.Any(o => System.IO.Path.GetFileName(o.FileName).ToUpperInvariant() == "NRTMS32.DLL" && o.FileDescription == "FileSite Message Store Module (CSAR-2683)");

            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2683",
                Link = "https://help.daldatia.com/hc/en-us/articles/360013029334",
                Summary = "CSAR-2683 for FileSite 9.3.6",
                Description = "Microsoft Outlook - Outlook ribbon bar and navigation pane are unresponsive in some environments.",
                IsPublic = true,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Stability
            });

            return isInstalled;
        }

        /// <summary>
        /// Looks for IMMAILEXT.DLL with a description naming this issue. Has936CSAR2691 checks the
        /// same file name against a different description.
        /// </summary>
        internal static bool Has935CSAR2729(BaseProduct product)
        {
            // A file described with the version suffix used by Has936CSAR2691 does not match this
            // exact string.
            bool isInstalled = product.Files.Any(o => System.IO.Path.GetFileName(o.FileName).ToUpperInvariant() == "IMMAILEXT.DLL" && o.FileDescription == "imMailExt (CSAR-2729)");

            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2729",
                Link = "https://fs.daldatia.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.daldatiashare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgRYszTtZ0ojsEPWNWHsz60w%252Fcontent%252Flatest",
                Summary = "CSAR-2729 for DeskSite and FileSite 9.3.5",
                Description = "Email Management (EM) - User is able to select a search folder from the EM toolbar when performing a Send and File and when filing from an Outlook folder.",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });

            return isInstalled;
        }

        /// <summary>
        /// Like the folder-constrained check above, this one requires the file to sit in a specific
        /// directory, here one named 1036.
        /// </summary>
        internal static bool Has935CSAR2728(BaseProduct product)
        {
            // The null-safe suffix test runs first, so entries with a null FileName fail before
            // Path.GetFileName is called. The suffix limits a match to a copy of IMANEXTRES.DLL
            // directly inside a folder named 1036, so copies of the same file in other folders are
            // not considered. The description must match its full text exactly, including its
            // non-English wording.
            bool isInstalled = product.Files.Any(o => o.FileName?.ToUpperInvariant()?.EndsWith("1036\\IMANEXTRES.DLL") == true && System.IO.Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXTRES.DLL" && o.FileDescription == "daldaTia COM Extension Library Ressourcendateien (CSAR-2728)");

            product.Csars.Add(new CsarInfo()
            {
                Number = "CSAR-2728",
                Link = "https://fs.daldatia.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.daldatiashare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgX7pihwVLjroh3SjMZ-6qCs%252Fcontent%252Flatest",
                Summary = "CSAR-2728 for DeskSite and FileSite 9.3.5",
                Description = "Security Policy Manager (SPM) - The Properties window of a workspace secured by SPM is blank when language is set to French in daldaTia Work.",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.MissingFunctionality
            });

            // Returns the result of the folder-constrained match.
            return isInstalled;
        }
    }
}
