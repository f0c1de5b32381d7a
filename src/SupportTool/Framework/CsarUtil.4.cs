/*
 * Checks a product's collected file list for specific patched components and records one result
 * entry per check in the product's Csars list. Each method matches files by name, with the
 * directory dropped and the name upper-cased so letter case does not matter. Each also requires an
 * exact, case-sensitive FileDescription, and some add a FileVersion or SHA256 test. It then
 * appends a new CsarInfo whose IsInstalled holds the combined match and returns that same bool.
 * Several checks also pass when another check passes, by calling it, and those calls append their
 * own entries first, so entries appear in call order and a number can appear more than once.
 */
using SupportToolLib.Models.v2;
using System;
using System.IO;
using System.Linq;
namespace SupportTool.Framework
{
    internal static partial class CsarUtil
    {
        /// <summary>
        /// Reports installed only when the library DLL and the resource DLL both carry their marked
        /// descriptions and at least one of the two add-in DLLs does too. The &amp;&amp; binds the
        /// first two tests to the parenthesised pair, so either add-in alone completes the match.
        /// </summary>
        internal static bool Has934CSAR2739(BaseProduct product)
        {
            // A full path or any letter case in FileName still matches, because only the name part
            // is kept and upper-cased. FileDescription is compared with ==, which is ordinal and
            // case-sensitive. Files must not be null, since Any throws on a null source, and an
            // empty list makes every test false.
            var result = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITELIB.DLL" && o.FileDescription == "daldaTia Integration Utility (CSAR-2739)") &&
                         product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WSADDINSRES.DLL" && o.FileDescription == "WSAddinsRes (CSAR-2739)") &&
                         (product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2007ADDINS.DLL" && o.FileDescription == "daldaTia Office 2007 Integration (CSAR-2739)") ||
                          product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2013ADDINS.DLL" && o.FileDescription == "daldaTia Office Integration (CSAR-2739)"));
            // The entry is appended whether or not the files matched, so calling the same check
            // twice on one product adds two entries.
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2739",
                Link = "https://docs.vendor.example/csar/2739",
                Summary = "CSAR-2739 for DeskSite and FileSite 9.3.4",
                Description = "Document checkin - Documents randomly fail to check in after selecting Close on the File menu in Microsoft Word 2010.",
                IsPublic = false,
                IsInstalled = result,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Checkin
            });
            // The returned bool is the same value stored in IsInstalled, so callers and readers of
            // Csars see one answer.
            return result;
        }
        /// <summary>
        /// Both DLLs must match name, description and an exact FileVersion string. The two expected
        /// versions differ, so a file with the right description but another version string makes
        /// the whole check false.
        /// </summary>
        internal static bool Has934CSAR2676(BaseProduct product)
        {
            var result = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "EMM.DLL" && o.FileDescription == "EMM for WorkSite (CSAR-2676)" && o.FileVersion == "9.3.4.18") &&
                         product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WSMAPIEX.DLL" && o.FileDescription == "WSMAPIEx (CSAR-2676)" && o.FileVersion == "9.3.4.19");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2676",
                Link = "https://docs.vendor.example/csar/2676",
                Summary = "CSAR-2676 for DeskSite and FileSite 9.3.4",
                Description = "Microsoft Outlook Cached Exchange Mode - Green check mark icons are randomly removed from filed emails located in the Outlook Sent Items folder.",
                IsPublic = false,
                IsInstalled = result,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });
            return result;
        }
        /// <summary>
        /// Installed if the marked EMM.DLL is found; otherwise it falls back to Has934CSAR2676.
        /// Because || short-circuits, that call runs only when the first test fails, and it then
        /// appends its own entry before this one. Example: no EMM match but both 2676 files present
        /// gives true, with the 2676 entry first and this entry second.
        /// </summary>
        internal static bool Has934CSAR2725(BaseProduct product)
        {
            var result = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "EMM.DLL" && o.FileDescription == "EMM for WorkSite (CSAR-2725)" && o.FileVersion == "9.3.4.18") ||
                         Has934CSAR2676(product);
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2725",
                Link = "https://docs.vendor.example/csar/2725",
                Summary = "CSAR-2725 for DeskSite and FileSite 9.3.4",
                Description = "Email Management (EM)<ul><li>Sending and filing an email allows the recipient to see the Filing Location even if they do not have access to that location.</li><li>Modifying the location of a linked folder clears the options for both \"Leave messages in Outlook after filing\" and \"File messages as private\".</li></ul>",
                IsPublic = false,
                IsInstalled = result,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Security
            });
            return result;
        }
        /// <summary>
        /// Requires all three of IMANEXT.DLL, IMANEXT2.DLL and IMANEXTOFFICE.DLL. The nested if has
        /// the same effect as joining the three tests with &amp;&amp;, and the third DLL is
        /// searched only when the first two match.
        /// </summary>
        internal static bool HasFS934CSAR2721(BaseProduct product)
        {
            bool result;
            // The IMANEXT2.DLL description has no space before the parenthesis and is compared
            // exactly, so the file's description must match it character for character.
            if (product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT.DLL" && o.FileDescription == "daldaTia COM Extension Library (CSAR-2721)") &&
                product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT2.DLL" && o.FileDescription == "daldaTia COM Extension Library(CSAR-2721)"))
            {
                result = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXTOFFICE.DLL" && o.FileDescription == "iManExtOffice (CSAR-2721)");
            }
            else
            {
                result = false;
            }
            // hasCSAR2721 only copies result; the entry and the return value use the same bool.
            var hasCSAR2721 = result;
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2721",
                Link = "https://docs.vendor.example/csar/2721",
                Summary = "CSAR-2721 for DeskSite and FileSite 9.3.4",
                Description = "Zero Byte Files<ul><li>The Save as PDF function from the daldaTia ribbon in Microsoft Word creates zero byte files in daldaTia Work.</li><li>DeskSite - User's attempt to save a document as a new document or a new version while Quick View is enabled fails with an error and creates a zero-byte file in daldaTia Work.</li><li>Adobe - Saving an existing PDF as a new version from Adobe results in the creation of a zero byte file in daldaTia Work.</li></ul>",
                IsPublic = false,
                IsInstalled = hasCSAR2721,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Checkin
            });
            return hasCSAR2721;
        }
        /// <summary>
        /// Shares its number with HasFS934CSAR2721 but also needs THINCLIENT.EXE, and it records a
        /// shorter description text. The two variants can therefore be told apart in Csars only by
        /// Description.
        /// </summary>
        internal static bool HasDS934CSAR2721(BaseProduct product)
        {
            var result = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT.DLL" && o.FileDescription == "daldaTia COM Extension Library (CSAR-2721)") &&
                product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT2.DLL" && o.FileDescription == "daldaTia COM Extension Library(CSAR-2721)") &&
                product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "THINCLIENT.EXE" && o.FileDescription == "daldaTia Work 9 (CSAR-2721)") &&
                product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXTOFFICE.DLL" && o.FileDescription == "iManExtOffice (CSAR-2721)");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2721",
                Link = "https://docs.vendor.example/csar/2721",
                Summary = "CSAR-2721 for DeskSite and FileSite 9.3.4",
                Description = "Zero Byte Files<ul><li>Save as PDF from Microsoft Word creates zero byte files</li><li>DeskSite - User's attempt to save a document as a new document or version while Quick View is enabled fails with error and creates a zero-byte file</li><li>Adobe - Saving an existing PDF as a new version from Adobe results in the creation of a zero byte file</li></ul>",
                IsPublic = false,
                IsInstalled = result,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Checkin
            });
            return result;
        }
        /// <summary>
        /// Three ways to be installed, tried in order: the marked EMM.DLL, then Has934CSAR2725,
        /// then Has934CSAR2676. Each fallback runs only when the ones before it return false, and
        /// each appends its own entry. If all fail, Has934CSAR2725 has already called
        /// Has934CSAR2676 once and the third operand calls it again, so two 2676 entries precede
        /// this one.
        /// </summary>
        internal static bool Has934CSAR2658(BaseProduct product)
        {
            // The null-conditional makes a null FileName compare unequal instead of throwing.
            var result = product.Files.Any(o => Path.GetFileName(o.FileName)?.ToUpperInvariant() == "EMM.DLL" && o.FileDescription == "EMM for WorkSite (CSAR-2658)") || Has934CSAR2725(product) || Has934CSAR2676(product);
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2658",
                Link = "https://docs.vendor.example/csar/2658",
                Summary = "CSAR-2658 for DeskSite and FileSite 9.3.4",
                Description = "Email Management (EM) - EM toolbar takes 10-15 seconds to load when a user first opens Microsoft Outlook.",
                IsPublic = false,
                IsInstalled = result,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Performance
            });
            return result;
        }
        /// <summary>
        /// The only check here that can return without appending any entry.
        /// </summary>
        internal static bool Has934CSAR2634(BaseProduct product)
        {
            // When both WorkSiteUtil checks return false, the method returns false before any file
            // is examined and adds no CsarInfo. Csars then has no entry for this number at all,
            // rather than one with IsInstalled false.
            if (!WorkSiteUtil.IsAcrobatInstalled() && !WorkSiteUtil.IsAcrobatReaderInstalled())
            {
                return false;
            }
            // Either plug-in file passes on its own, but only if name, description and SHA256 all
            // match. The digest is compared as an exact string, so the stored value must be in the
            // same letter case as the literal.
            var result = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANACROBAT10.API" && o.FileDescription == "iManAcrobat10.api" && o.SHA256 == "2BE57BD64096DFFDA73A30A3F018699871FA6B74353813EDA96BEE21CFDF7036") ||
                         product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANACROBATREADER10.API" && o.FileDescription == "iManAcrobatReader10.api" && o.SHA256 == "B60B76E6EB692DE96C6F71CA145A10DD9DF342BB37220E5F9C85A97548988A8B");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2634",
                Link = "https://docs.vendor.example/csar/2634",
                Summary = "CSAR-2634 for DeskSite and FileSite 9.3.4",
                Description = "Adobe - PDF file name that contains two periods is truncated after the second period when a user saves a local copy of the PDF.",
                IsPublic = false,
                IsInstalled = result,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });
            return result;
        }
        /// <summary>
        /// Installed if IMANEXT.DLL carries this number's description, or if either 2721 variant
        /// passes. HasDS934CSAR2721 runs only when the first test fails, and HasFS934CSAR2721 only
        /// when that also fails, so zero, one or two 2721 entries precede this one.
        /// </summary>
        internal static bool Has934CSAR2596(BaseProduct product)
        {
            var result = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT.DLL" && o.FileDescription == "daldaTia COM Extension Library (CSAR-2596)") ||
                         HasDS934CSAR2721(product) ||
                         HasFS934CSAR2721(product);
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2596",
                Link = "https://docs.vendor.example/csar/2596",
                Summary = "CSAR-2596 for DeskSite and FileSite 9.3.4",
                Description = "Microsoft Office - Users experience long delays when opening Office documents from DeskSite or FileSite when using Dynamic Data Exchange (DDE) or Windows Automation as method to open files.",
                IsPublic = false,
                IsInstalled = result,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Performance
            });
            return result;
        }
        internal static bool Has934CSAR2574(BaseProduct product)
        {
            // Here the expected description starts with the number followed by a comma and text,
            // instead of ending in a parenthesised number as most checks do.
            var result = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "DALDATIA.DLL" && o.FileDescription == "CSAR-2574, WorkSite object model implementation");
            // IsPublic is true here and in Has934CSAR2560; every other check in this file records
            // false.
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2574",
                Link = "https://docs.vendor.example/csar/2574",
                Summary = "CSAR-2574 for DeskSite and FileSite 9.3.4",
                Description = "<ul><li>Workspace Generator - Folder structures is not generating when creating a workspace with tabs.</li><li>Performance - DeskSite and FileSite time out after idle for several minutes.</li><li>Work Administrator Tools - Tools do not operate properly when utilizing daldaTia.dll from DeskSite or FileSite 9.3.3.</li><li>SDK - Refresh() method throws an exception if called after accessing CustomProperties Property in the SDK.</li></ul>",
                IsPublic = true,
                IsInstalled = result,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Performance
            });
            return result;
        }
        internal static bool Has934CSAR2560(BaseProduct product)
        {
            // Same fallback shape as Has934CSAR2596 but keyed on IMANEXT2.DLL. Running both
            // methods on one product evaluates the 2721 checks again and appends their entries a
            // second time.
            var result = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT2.DLL" && o.FileDescription == "daldaTia COM Extension Library (CSAR-2560)") || HasDS934CSAR2721(product) || HasFS934CSAR2721(product);
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2560",
                Link = "https://help.vendor.example/articles/360000172293",
                Summary = "CSAR-2560 for DeskSite and FileSite 9.3.4",
                Description = "Searching - Workspace searches fail with the following error when including search criteria in custom fields: 5, 6, 7, or 9: \"[NRTSearchParameters][Add]Search is not allowed for AttributeID XXXX\".",
                IsPublic = true,
                IsInstalled = result,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.MissingFunctionality
            });
            return result;
        }
        internal static bool Has934CSAR2557(BaseProduct product)
        {
            // A single file match decides the result. The summary names two product versions, but
            // the check itself reads no version field.
            var result = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IWOVEFS.DLL" && o.FileDescription == "iwovEFS (CSAR-2557)");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2557",
                Link = "https://docs.vendor.example/csar/2557",
                Summary = "CSAR-2557 for DeskSite and FileSite 9.3.3 - 9.3.4",
                Description = "Microsoft Outlook - Users experience slow performance when navigating Outlook and moving between folders. Outlook views load content slowly.",
                IsPublic = false,
                IsInstalled = result,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Performance
            });
            return result;
        }
        internal static bool Has933CSAR2695(BaseProduct product)
        {
            // Both DLLs must carry the identical description, including the v1.0 suffix; any other
            // suffix fails the exact comparison.
            var result = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT.DLL" && o.FileDescription == "daldaTia COM Extension Library (CSAR-2695 v1.0)") &&
                         product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT2.DLL" && o.FileDescription == "daldaTia COM Extension Library (CSAR-2695 v1.0)");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2695",
                Link = "https://docs.vendor.example/csar/2695",
                Summary = "CSAR-2695 for DeskSite and FileSite 9.3.3",
                Description = "Client-side email filing - Bulk email import process (Emailfiler.exe) crashes when filing emails.",
                IsPublic = false,
                IsInstalled = result,
                Status = HealthCheckStatus.Red,
                Category = HealthCheckCategory.Stability
            });
            return result;
        }
        internal static bool Has933CSAR2639(BaseProduct product)
        {
            // Besides the description, THINCLIENT.EXE must report exactly this FileVersion string.
            // A different build number or differently formatted version text makes the check
            // false.
            var result = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "THINCLIENT.EXE" && o.FileDescription == "daldaTia Work 9 (CSAR-2639)" && o.FileVersion == "9.3.3.40");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2639",
                Link = "https://docs.vendor.example/csar/2639",
                Summary = "CSAR-2639 for DeskSite 9.3.3",
                Description = "DeskSite with Email Management (EM) - Option to check for checked-out documents on startup and exit does not work.",
                IsPublic = false,
                IsInstalled = result,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });
            return result;
        }
        internal static bool Has933CSAR2581(BaseProduct product)
        {
            // Matched on NRL.EXE by name and description only. As in the other checks,
            // Path.GetFileName drops any directory, so a full path in FileName still matches.
            var result = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "NRL.EXE" && o.FileDescription == "File Extension Integration Module (CSAR-2581)");
            product.Csars.Add(new CsarInfo
            {
                Number = "CSAR-2581",
                Link = "https://docs.vendor.example/csar/2581",
                Summary = "CSAR-2581 for DeskSite and FileSite 9.3.3",
                Description = "DeskSite - Use is never prompted with the option to open the latest version of an NRL linked file.",
                IsPublic = false,
                IsInstalled = result,
                Status = HealthCheckStatus.Yellow,
                Category = HealthCheckCategory.UnexpectedBehavior
            });
            return result;
        }
    }
}
