/*
 * Checks whether specific hotfix packages are present on a product by matching entries in
 * product.Files against an exact file name, description, version, product version or SHA-256
 * value. Each Has method then records the outcome as one CsarInfo appended to product.Csars and
 * returns the same flag. Some checks accept a different package as a substitute by calling another
 * Has method, so evaluating one method can append more than one record. Every call mutates the
 * product passed in, so calling a method again appends its record again.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using SupportToolLib.Models.v2;

namespace SupportTool.Framework
{
    internal static partial class CsarUtil
    {
        /// <summary>
        /// Counts the fix as present when all six file groups match, or when Has931CSAR2548 returns
        /// true. The second file group also accepts any of three other Has methods in place of the
        /// IMANEXT.DLL entry. The final OR lets the Has931CSAR2548 result stand on its own even
        /// when some other group fails.
        /// </summary>
        internal static bool Has931CSAR2266v2(BaseProduct product)
        {
            // File names are compared after Path.GetFileName drops the folder and ToUpperInvariant
            // folds case, so a hypothetical "C:\x\ImanExt.dll" becomes "IMANEXT.DLL" and matches.
            // Description and version strings use plain ==, so they must match exactly and
            // case-sensitively. For example, if WORKSITEO27ADDINEXT.DLL matches but
            // IMANEXTMANAGEDUTIL.DLL is absent, the whole conjunction is false and the result
            // falls through to the trailing Has931CSAR2548 call. Short-circuiting means the
            // substitute calls in the first two groups run only when the direct file match fails.
            bool isInstalled = ((product.Files.Any(o =>
                                   Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEO27ADDINEXT.DLL"
                                   && o.FileDescription == "WorkSite 2007 Integration Extension Library"
                                   && o.FileVersion == "9.3.1.61")
                               || Has931CSAR2548(product))
                               && (product.Files.Any(o =>
                                       Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT.DLL"
                                       && o.FileDescription == "iManage COM Extension Library (CSAR-2266 V2)"
                                       && o.FileVersion == "9.3.1.68")
                                   || Has931CSAR2380(product)
                                   || Has931CSAR2448(product)
                                   || Has931CSAR2523(product))
                               && (product.Files.Any(o =>
                                       Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXTMANAGEDUTIL.DLL"
                                       && o.FileDescription == "iManExtManagedUtil (CSAR-2266 V2)"
                                       && o.FileVersion == "9.3.1.61"))
                               && (product.Files.Any(o =>
                                       Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEO27ADDINEXTRES.DLL"
                                       && o.FileDescription == "WorkSiteO27AddinExtRes (CSAR-2266 V2)"
                                       && o.FileVersion == "9.3.1.61"))
                               && (product.Files.Any(o =>
                                       Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXTRES.DLL"
                                       && o.FileDescription == "iManage COM Extension Library Ressourcendateien (CSAR-2266 V2)"
                                       && o.FileVersion == "9.3.1.61"))
                               && (product.Files.Any(o =>
                                       Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2007ADDINS.DLL"
                                       && o.FileDescription == "iManage Office 2007 Integration (CSAR-2266 V2)"
                                       && o.FileVersion == "9.3.1.61")
                                   || product.Files.Any(o =>
                                       Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2013ADDINS.DLL"
                                       && o.FileDescription == "iManage Office Integration (CSAR-2266 V2)"
                                       && o.FileVersion == "9.3.1.61")))
                               || Has931CSAR2548(product);

            // The record is appended whether or not the files matched, and IsInstalled carries the
            // outcome. Status and Category are fixed for this fix number, so callers can list the
            // fix along with its state either way.
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2266v2",
                Link = "https://help.imanage.com/hc/en-us/articles/226256087",
                Summary = "CSAR-2266v2 for DeskSite and FileSite 9.3.1",
                Description = "Microsoft Office - When two or more users open the same Microsoft Office document from iManage Work in Protected View mode, and then each user switches to Edit mode in the Office application, the users might overwrite each other's document edits if they save and check in their changes to the same document.",
                IsPublic = true,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.UnexpectedBehavior
            });
            // Returns the same value stored in the record, so callers can branch on it without
            // searching product.Csars.
            return isInstalled;
        }

        /// <summary>
        /// Relies on a single file match with no substitutes.
        /// </summary>
        internal static bool Has931CSAR2228(BaseProduct product)
        {
            // A Files list with no entries makes Any return false, so the fix is recorded as not
            // installed rather than raising an error.
            var isInstalled = product.Files.Any(o =>
                Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXTNET.DLL"
                && o.FileDescription == "IManExtNet (CSAR-2228)"
                && o.FileVersion == "9.3.1.86");
            // Yellow status marks this fix as less severe than the Red ones in this class. The
            // record is added even when isInstalled is false.
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2228",
                Link = "https://help.imanage.com/hc/en-us/articles/226344088",
                Summary = "CSAR-2228 for DeskSite and FileSite 9.3.1",
                Description = "Document checkin - Microsoft Word documents created by DATEV with custom XML fail to check in to iManage Work.",
                IsPublic = true,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.Checkin
            });
            return isInstalled;
        }

        /// <summary>
        /// Has90U6MRCSAR2412 calls this method as a substitute, so its record can also be appended
        /// during that check.
        /// </summary>
        internal static bool Has90U6MRCSAR2655(BaseProduct product)
        {
            var isInstalled = product.Files.Any(o =>
                Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT.DLL"
                && o.FileDescription == "WorkSite COM Extension Library (CSAR-2655)"
                && o.FileVersion == "9.0.6.104");
            // IsPublic is false here, unlike the 2266v2, 2228 and 2336 records. The rest of the
            // record follows the same shape as the others.
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2655",
                Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgYYJYpqHmhOUntN5t81yg-o%252Fcontent%252Flatest",
                Summary = "CSAR-2655 for DeskSite and FileSite 9.0 Update 6 MR",
                Description = "Caching Server -  Importing a document as a new version fails.",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.MissingFunctionality
            });
            return isInstalled;
        }

        /// <summary>
        /// All three files must be present: the EMM.DLL entry together with both MAPI wrapper
        /// entries.
        /// </summary>
        internal static bool Has90U6MRCSAR2462(BaseProduct product)
        {
            // The INTEROP.WSMAPIEX.DLL entry is matched on name and FileVersion only, so any
            // description is accepted for it. The other two entries also require their exact
            // description strings. The inner parentheses group the two wrapper checks, but since
            // every operator here is &&, the grouping does not change the result.
            var isInstalled = (product.Files.Any(o =>
                               Path.GetFileName(o.FileName).ToUpperInvariant() == "EMM.DLL"
                               && o.FileDescription == "EMM for WorkSite CSAR-2462"
                               && o.FileVersion == "9.0.6.120")
                              && (product.Files.Any(o =>
                                  Path.GetFileName(o.FileName).ToUpperInvariant() == "WSMAPIEX.DLL"
                                  && o.FileDescription == "MAPI Wrapper CSAR-2258"
                                  && o.FileVersion == "1.0.0.1")
                                  && product.Files.Any(o =>
                                  Path.GetFileName(o.FileName).ToUpperInvariant() == "INTEROP.WSMAPIEX.DLL"
                                  && o.FileVersion == "1.0.0.0")));
            // Appended unconditionally; a product missing any one of the three files gets a record
            // with IsInstalled false.
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2462",
                Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgeNnz1DgC7-50bo3p-8K9r0%252Fcontent%252Flatest",
                Summary = "CSAR-2462 for DeskSite and FileSite 9.0 Update 6 MR",
                Description = "Delegate email filing - \"WorkSite Warning\" prompt appears when a delegate user deletes a folder linked folder owned by another user: \"Outlook Folder '<folder name>' is already linked to WorkSite. Delete '<folder name [WorkSite]' will remove the folder link from WorkSite.\"",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });
            return isInstalled;
        }

        /// <summary>
        /// Has90U6MRCSAR2324 calls this method as a fallback, so a 2324 check can also append this
        /// CSAR-2441 record.
        /// </summary>
        internal static bool Has90U6MRCSAR2441(BaseProduct product)
        {
            // Requires four specific entries at once: one executable and three DLLs, each with its
            // own description and version. If any one is missing, Any returns false and the &&
            // chain short-circuits to false. The later Any calls are then not evaluated.
            var isInstalled = (product.Files.Any(o =>
                               Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANPREVIEWHANDLER.EXE"
                               && o.FileDescription == "Preview Handler Server CSAR-2441 V1"
                               && o.FileVersion == "9.0.6.101")
                              && (product.Files.Any(o =>
                                  Path.GetFileName(o.FileName).ToUpperInvariant() == "IMFILESITEEX.DLL"
                                  && o.FileDescription == "Com Addin for Outlook 2013 (CSAR-2441)"
                                  && o.FileVersion == "9.0.6.135")
                                  && product.Files.Any(o =>
                                  Path.GetFileName(o.FileName).ToUpperInvariant() == "NRTMS32.DLL"
                                  && o.FileDescription == "FileSite Message Store Module CSAR-2441 V1"
                                  && o.FileVersion == "9.0.6.136")
                                  && product.Files.Any(o =>
                                  Path.GetFileName(o.FileName).ToUpperInvariant() == "NRTMSGLIBN.DLL"
                                  && o.FileDescription == "NRTMsgLib Module CSAR-2441 V1"
                                  && o.FileVersion == "9.0.6.136")));
            // The Description holds HTML markup (line breaks and a list), unlike the plain-text
            // descriptions in the other records, so whatever displays it must render markup.
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2441",
                Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgbooNIRWp3wTGk55beoJhek%252Fcontent%252Flatest",
                Summary = "CSAR-2441 for FileSite 9.0 Update 6 MR",
                Description =
                    "Microsoft Outlook - Native search functionality in Outlook does not work.<br /><br />OffSite - OffSite fails to display offline content.<br /><br />Folders:<ul><li>All folders show an item count of one (1) regardless of the actual number of items that exist in a given folder.</li><li>Users are unable to see the contents of any folder that is more than five levels under a workspace.</li><li>Subfolders display the incorrect content; they show the content of the parent folder.</li></ul>",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.UnexpectedBehavior
            });
            return isInstalled;
        }

        /// <summary>
        /// Adds a condition that depends on the machine and not just the file list. The extra .API
        /// file requirement applies only when either WorkSiteUtil check reports true.
        /// </summary>
        internal static bool Has90U6MRCSAR2412(BaseProduct product)
        {
            // Starts true so that, when neither WorkSiteUtil check is true, the .API requirement
            // is skipped entirely and only the IMANEXT.DLL condition decides.
            bool isFileEffective = true;
            // Evaluated before the file checks below, so the WorkSiteUtil calls run on every
            // invocation of this method.
            if (WorkSiteUtil.IsAcrobatInstalled() ||
                WorkSiteUtil.IsAcrobatReaderInstalled())
            {
                // These entries are identified by their SHA256 value instead of FileVersion, and
                // either of the two files is enough. For example, if the first WorkSiteUtil check
                // is true but neither hash matches, isFileEffective becomes false. The fix is then
                // reported as not installed even when IMANEXT.DLL matches.
                isFileEffective = (product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANACROBAT10.API" && o.FileDescription == "iManAcrobat10.api" && o.SHA256 == "1300DD35D52B8C4AC47B96E99AF190EB6609E9472723296076BDD0EC1A218D4C") ||
                                  product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANACROBATREADER10.API" && o.FileDescription == "iManAcrobatReader10.api" && o.SHA256 == "6709E37E3F711F640D8AF9D5990BDE66848F944240CD93C2C7BAD6ADD05284D7"));
            }

            // The IMANEXT.DLL entry is matched on name and description with no version condition.
            // Has90U6MRCSAR2655 is called only when that match fails, and when it runs it appends
            // its own CSAR-2655 record before this one. Because isFileEffective is the last
            // operand, the substitute call still happens even when isFileEffective is already
            // false.
            bool isInstalled = ((product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT.DLL" && o.FileDescription == "WorkSite COM Extension Library (CSAR-2412)")
                                || Has90U6MRCSAR2655(product))
                                && isFileEffective);
            // The record always reflects the combined result, including the hash condition, not
            // just the IMANEXT.DLL match.
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2412",
                Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgewt_KB8nP-so7DAPfgsdz8%252Fcontent%252Flatest",
                Summary = "CSAR-2412 for DeskSite and FileSite 9.0 Update 6 MR",
                Description = "Adobe - Incorrect document type (doctype) value of WORD is applied to a document on Save As New Version command instead of the value PDF.",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });
            return isInstalled;
        }

        /// <summary>
        /// A single-file check with the same matching rules as the others: the name is compared
        /// after case folding, and the description and version must match exactly.
        /// </summary>
        internal static bool Has90U6MRCSAR2388(BaseProduct product)
        {
            // Only an entry named WSSEARCHCOMMON.DLL counts; a file with the right description but
            // a different name does not.
            var isInstalled = product.Files.Any(o =>
                Path.GetFileName(o.FileName).ToUpperInvariant() == "WSSEARCHCOMMON.DLL"
                && o.FileDescription == "WSSearchCommon (CSAR-2388)"
                && o.FileVersion == "9.0.6.104");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2388",
                Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgdBBah8-OBP0iJqp32GiMSs%252Fcontent%252Flatest",
                Summary = "CSAR-2388 for DeskSite and FileSite 9.0 Update 6 MR",
                Description = "Miner - Miner view fails to reset to Document view after switching from Express Search to Miner.",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });
            return isInstalled;
        }

        /// <summary>
        /// This is the one check in this class that also compares ProductVersion, a build string,
        /// in addition to FileVersion. Both DLLs must carry the same build string.
        /// </summary>
        internal static bool Has90U6MRCSAR2368(BaseProduct product)
        {
            // Both entries must match all four fields. A file with the right FileVersion but a
            // different ProductVersion build string fails the check.
            var isInstalled = (product.Files.Any(o =>
                               Path.GetFileName(o.FileName).ToUpperInvariant() == "KVDOCVE.DLL"
                               && o.FileDescription == "KeyView document viewing engine"
                               && o.FileVersion == "11.1.0.0"
                               && o.ProductVersion == "Build 20160615")
                              && product.Files.Any(o =>
                                  Path.GetFileName(o.FileName).ToUpperInvariant() == "KVXWPSA.DLL"
                                  && o.FileDescription == "Verity Export SDK"
                                  && o.FileVersion == "11.1.0.0"
                                  && o.ProductVersion == "Build 20160615"));
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2368",
                Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgbtTBRoYKl8janTlvF09jFs%252Fcontent%252Flatest",
                Summary = "CSAR-2368 for DeskSite and FileSite 9.0 Update 6 MR",
                Description = "Quick View - Some Microsoft Word documents show Greek characters instead of Latin characters when quick viewed. For example, a document written in English appears to be written using Greek characters.",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });
            return isInstalled;
        }

        /// <summary>
        /// Relies on a single file match with no substitutes or external conditions.
        /// </summary>
        internal static bool Has90U6MRCSAR2363(BaseProduct product)
        {
            // Both the description and version strings must match character for character, since
            // they are compared with ==.
            var isInstalled = product.Files.Any(o =>
                Path.GetFileName(o.FileName).ToUpperInvariant() == "CMDBULKLOADER.DLL"
                && o.FileDescription == "cmdBulkLoader CSAR-2363 V1"
                && o.FileVersion == "9.0.6.120");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2363",
                Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgT-n7DSkPje4ADauiNYTwlU%252Fcontent%252Flatest",
                Summary = "CSAR-2363 for DeskSite and FileSite 9.0 Update 6 MR",
                Description = "Email Management (EM) and server-side email filing - User attempts to file an email and EM indicates the email is queued for filing, but there is no record added to the EM_REQUEST table if there is not a valid Author value configured in the Default Email Profile settings.",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });
            return isInstalled;
        }

        /// <summary>
        /// Relies on a single file match, and its record is marked public with Red status under the
        /// Stability category.
        /// </summary>
        internal static bool Has90U6MRCSAR2336(BaseProduct product)
        {
            // The fix is recognized only through the IPORTABLE.DLL entry. There is no fallback to
            // other packages.
            var isInstalled = product.Files.Any(o =>
                Path.GetFileName(o.FileName).ToUpperInvariant() == "IPORTABLE.DLL"
                && o.FileDescription == "WorkSite COM Extension Library Portable Module (CSAR-2336)"
                && o.FileVersion == "9.0.6.104");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2336",
                Link = "https://help.imanage.com/hc/en-us/articles/227776907",
                Summary = "CSAR-2336 for DeskSite and FileSite 9.0 Update 6 MR",
                Description = "Citrix - Microsoft Word crashes with the crash reported on the iPortable.dll file.",
                IsPublic = true,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Stability
            });
            return isInstalled;
        }

        /// <summary>
        /// Relies on a single file match. The outer parentheses around the Any call do not change
        /// the result.
        /// </summary>
        internal static bool Has90U6MRCSAR2326(BaseProduct product)
        {
            // The same WORKSITEO27ADDINEXT.DLL file name is also checked by Has931CSAR2266v2, but
            // with a different description and version. The description text is what tells the two
            // packages apart.
            var isInstalled = (product.Files.Any(o =>
                                Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEO27ADDINEXT.DLL"
                                && o.FileDescription == "WorkSite 2007 Integration Extension Library (CSAR-2326)"
                                && o.FileVersion == "9.0.6.100"));
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2326",
                Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgZ1r8CRDouWd10JIB9S4tEk%252Fcontent%252Flatest",
                Summary = "CSAR-2326 for DeskSite and FileSite 9.0 Update 6 MR",
                Description = "Document checkin - After closing an iManage Work document in Microsoft Word or Excel, the document remains in a checked-out state due to an issue with the most recently used file list (File MRU) functionality.",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Checkin
            });
            return isInstalled;
        }

        /// <summary>
        /// Any one of three conditions is enough: the IMFILESITE.DLL entry, the IMFILESITEEX.DLL
        /// entry, or a positive result from Has90U6MRCSAR2441.
        /// </summary>
        internal static bool Has90U6MRCSAR2324(BaseProduct product)
        {
            // The first matching condition stops evaluation. Has90U6MRCSAR2441, which appends its
            // own CSAR-2441 record, is therefore reached only when neither add-in DLL matches. If
            // it is reached, product.Csars gains that record before this one. If a match is found
            // first, no CSAR-2441 record is added by this call.
            var isInstalled = (product.Files.Any(o =>
                               Path.GetFileName(o.FileName).ToUpperInvariant() == "IMFILESITE.DLL"
                               && o.FileDescription == "Com Addin for Outlook 2010 (CSAR-2324)"
                               && o.FileVersion == "9.0.6.135"))
                              || (product.Files.Any(o =>
                                  Path.GetFileName(o.FileName).ToUpperInvariant() == "IMFILESITEEX.DLL"
                                  && o.FileDescription == "Com Addin for Outlook 2013 (CSAR-2324)"
                                  && o.FileVersion == "9.0.6.135")
                                  || Has90U6MRCSAR2441(product));
            // Appended after any record added by the fallback call above, so record order in
            // product.Csars depends on which condition matched.
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2324",
                Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgd7yhMYt2M-ipDkIbLRSXPU%252Fcontent%252Flatest",
                Summary = "CSAR-2324 for FileSite 9.0 Update 6 MR",
                Description = "FileSite integration with Microsoft Outlook - Microsoft no longer supports the ability to add the FileSite data file using a PRF configuration file, preventing the ability to automate the process of adding the data file using the Addiman utility.",
                IsPublic = false,
                IsInstalled = isInstalled,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.MissingFunctionality
            });
            // Returns the same flag stored in IsInstalled, so a true result may come from the
            // Has90U6MRCSAR2441 fallback rather than from either add-in DLL.
            return isInstalled;
        }
    }
}
