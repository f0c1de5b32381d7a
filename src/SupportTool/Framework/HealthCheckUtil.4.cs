/*
 * Builds diagnostic health-check results for a desktop document-management client and its Office
 * integration, each method creating a fresh HealthCheck with display text, thresholds and a
 * status. Most methods fill in registry locations and hand the object to the shared registry
 * helpers LocalMachineUInt32ValueCheck, CurrentUserUInt32ValueCheck or
 * CurrentUserStringValueCheck, which read the value and grade it. The rest grade directly:
 * counting view files on disk, measuring a cache file, matching the Office build against a fixed
 * list, scanning a registry string, inspecting proxy settings, or pinging a local agent over
 * HTTPS. No state is shared between methods, so callers may run them in any order. Methods that
 * take a Bitness turn it into a RegistryView that controls only HKLM reads.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using SupportToolLib;

namespace SupportTool.Framework
{
    internal static partial class HealthCheckUtil
    {
        /// <summary>
        /// Grades an HKLM DWORD where 0 is green and 1 is yellow. The helper receives both the
        /// standard client key and an alternate key under a version-numbered path, and the registry
        /// view chosen from the caller's bitness.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckSaveIndividualFolderView(SupportToolLib.Models.v2.Bitness bitness)
        {
            // Only an enum member whose underlying value is 0 selects the 32-bit view; every other
            // value selects the 64-bit view. The same mapping is repeated in every bitness-aware
            // method below.
            var bitnessSelected = (int)bitness == 0 ? Microsoft.Win32.RegistryView.Registry32 : Microsoft.Win32.RegistryView.Registry64;
            // The check object is built inline and passed straight to the helper, so every field
            // the helper needs (hive text, keys, value name, colour strings) must be set here.
            return LocalMachineUInt32ValueCheck(new SupportToolLib.Models.v2.HealthCheck()
                {
                    Summary = "SaveIndividualFolderView",
                    Description =
                        "In some cases, FileSite automatically creates a new VDM  file for a custom view every time a user selects an daldaTia Work folder. This behavior is due to a reported defect: NT-65920. The extra  VDM files might eventually cause Microsoft Outlook performance problems such as graphical issues when the number of files exceeds 100. We recommend setting the SaveIndividualFolderView value  to 0 (zero).",
                    Type = SupportToolLib.Models.v2.HealthCheckType.Registry,
                    TechNote = "32019-4819",
                    TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360021648254-healthcheck",
                    Category = SupportToolLib.Models.v2.HealthCheckCategory.Performance,
                    RegistryHive = "HKLM",
                    RegistryKey = @"SOFTWARE\Interwoven\Worksite\Client\FileSite",
                    CustomRegistryKey = @"SOFTWARE\Interwoven\Worksite\8.0\FileSite",
                    RegistryValue = "SaveIndividualFolderView",
                    GreenValue = "0",
                    YellowValue = "1",
                    RedValue = "-1"
                }, bitnessSelected);
        }

        /// <summary>
        /// Uses the same key pair and 0/1 grading as the folder-view check, for the setting that
        /// expands the navigation tree at startup.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckExpandWorksiteTreeOnStartup(SupportToolLib.Models.v2.Bitness bitness)
        {
            // Maps the bitness to the 32-bit view for underlying value 0 and to the 64-bit view
            // otherwise, as in the other HKLM checks.
            var bitnessSelected = (int)bitness == 0 ? Microsoft.Win32.RegistryView.Registry32 : Microsoft.Win32.RegistryView.Registry64;
            return LocalMachineUInt32ValueCheck(new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "ExpandWorksiteTreeOnStartup",
                Description = "The ExpandWorksiteTreeOnStartup registry setting controls whether FileSite automatically expands its navigation tree when Microsoft Outlook starts. Expanding the FileSite navigation tree on startup might increase the time required to load Outlook and FileSite. We recommend setting ExpandWorksiteTreeOnStartup to a value of 0 (zero) to prevent the navigation tree from automatically expanding on startup.",
                Type = SupportToolLib.Models.v2.HealthCheckType.Registry,
                TechNote = "22019-4815",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360021647534-healthcheck",
                Category = SupportToolLib.Models.v2.HealthCheckCategory.Performance,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Interwoven\Worksite\Client\FileSite",
                CustomRegistryKey = @"SOFTWARE\Interwoven\Worksite\8.0\FileSite",
                RegistryValue = "ExpandWorksiteTreeOnStartup",
                GreenValue = "0",
                YellowValue = "1",
                RedValue = "-1"
            }, bitnessSelected);
        }

        /// <summary>
        /// Takes no bitness because the current-user helper is called with the check alone and no
        /// RegistryView. RegistryHive is "HKCU" to match the hive that helper reads.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckAlwaysUseClientSideFiling()
        {
            // Grading follows the same 0 green, 1 yellow strings as the neighbouring client-filing
            // checks.
            return CurrentUserUInt32ValueCheck(new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "AlwaysUseClientSideFiling",
                Description = "daldaTia Work provides configuration settings for FileSite and daldaTia Work Server that control whether FileSite or daldaTia Work Communications Server (WCSE) handles email filing operations using client-side filing or server-side filing respectively. The AlwaysUseClientSideFiling registry setting allows you to force the use of client-side filing even when server-side filing is enabled on Work Server. If AlwaysUseClientSideFiling is not set, or if it is set to a value of 0 (zero), client-side filing is disabled and the availability of server-side filing is controlled by the ServerSideFiling setting on Work Server. We recommend disabling client-side filing for FileSite and enabling server-side filing on Work Server to avoid using additional Microsoft Outlook and FileSite resources for email filing.",
                Type = SupportToolLib.Models.v2.HealthCheckType.Registry,
                TechNote = "12015-3145",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/208108668-healthcheck",
                Category = SupportToolLib.Models.v2.HealthCheckCategory.Performance,
                RegistryHive = "HKCU",
                RegistryKey = @"SOFTWARE\Interwoven\Worksite\Client\FileSite",
                CustomRegistryKey = @"SOFTWARE\Interwoven\Worksite\8.0\FileSite",
                RegistryValue = "AlwaysUseClientSideFiling",
                GreenValue = "0",
                YellowValue = "1",
                RedValue = "-1"
            });
        }

        /// <summary>
        /// Same HKLM key pair and 0/1 grading as the other client-side filing checks, applied to
        /// the bulk email filing setting.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckUseBulkEmailFileCmdAlways(SupportToolLib.Models.v2.Bitness bitness)
        {
            var bitnessSelected = (int)bitness == 0 ? Microsoft.Win32.RegistryView.Registry32 : Microsoft.Win32.RegistryView.Registry64;
            return LocalMachineUInt32ValueCheck(new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "UseBulkEmailFileCmdAlways",
                Description = "daldaTia Work provides configuration settings for FileSite and daldaTia Work Server that control whether FileSite or daldaTia Work Communications Server (WCSE) handles email filing operations using client-side filing or server-side filing respectively. FileSite also includes a bulk email filing feature that handles larger email filing jobs as a background process (EmailFiler.exe) on the user's machine to allow a user to continue working in Microsoft Outlook and FileSite while emails are imported into daldaTia Work. The UseBulkEmailFileCmdAlways registry setting controls whether FileSite uses the the bulk email filing feature, (BulkEmailFileCmd) when a user drags and drops a large number of emails to file them into daldaTia Work. This setting is enabled by default when you install FileSite without Email Management (EM). We recommend setting UseBulkEmailFileCmdAlways to a value of 0 (zero) to disable the bulk email filing feature in FileSite, and instead enable the server-side filing feature on Work Server.",
                Type = SupportToolLib.Models.v2.HealthCheckType.Registry,
                TechNote = "12015-3205",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/208108948-healthcheck",
                Category = SupportToolLib.Models.v2.HealthCheckCategory.Performance,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Interwoven\Worksite\Client\FileSite",
                CustomRegistryKey = @"SOFTWARE\Interwoven\Worksite\8.0\FileSite",
                RegistryValue = "UseBulkEmailFileCmdAlways",
                GreenValue = "0",
                YellowValue = "1",
                RedValue = "-1"
            }, bitnessSelected);
        }

        /// <summary>
        /// Grades the setting that chooses how emails are saved, under the same key pair as the
        /// other client checks.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckSaveAsUsingOOM(SupportToolLib.Models.v2.Bitness bitness)
        {
            var bitnessSelected = (int)bitness == 0 ? Microsoft.Win32.RegistryView.Registry32 : Microsoft.Win32.RegistryView.Registry64;
            // Green and yellow are swapped compared with the neighbouring checks: here 1 is the
            // recommended value and 0 is yellow.
            return LocalMachineUInt32ValueCheck(new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "SaveAsUsingOOM",
                Description = "FileSite integrates with Microsoft Outlook using common APIs, such as MAPI and the Outlook Object Model (OOM). It also uses Redemption.dll, a third-party COM library often used as an alternative method of Outlook integration. Redemption is used to access email file properties (MAPI) and to import and export emails into and out of daldaTia Work in the desired file format, for example: MSG file format.\n\nRedemption is also used by other Outlook add-ins, and this might result in conflicts occurring between add-ins using different versions of the Redemption.dll file. Starting with versions 8.5 SP3 Update 6 and 9.0 Update 4, FileSite uses OOM by default instead of Redemption when filing emails into daldaTia Work. The SaveAsUsingOOM registry setting controls whether FileSite uses Redemption or OOM to file emails into daldaTia Work. We recommend using the default configuration with SaveAsUsingOOM set to a value of 1.",
                Type = SupportToolLib.Models.v2.HealthCheckType.Registry,
                TechNote = "12015-3217",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/208109028-healthcheck",
                Category = SupportToolLib.Models.v2.HealthCheckCategory.UnexpectedBehavior,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Interwoven\Worksite\Client\FileSite",
                CustomRegistryKey = @"SOFTWARE\Interwoven\Worksite\8.0\FileSite",
                RegistryValue = "SaveAsUsingOOM",
                GreenValue = "1",
                YellowValue = "0",
                RedValue = "-1"
            }, bitnessSelected);
        }

        /// <summary>
        /// Counts *.vdm files directly in the roaming AppData "iOutlook" folder and grades the
        /// count against thresholds parsed from the check's own strings. For example, 75 files
        /// exceeds 50 but not 100, so the result is Yellow.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckVDMCount()
        {
            var check = new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "VDM file count",
                Description = "As a user navigates through FileSite, the application might create a .vdm view file for each folder clicked by the user. Microsoft Outlook gets a handle on each .vdm that controls views in FileSite. As the number of these files increases, Outlook might begin to exhibit slow performance and graphical issues such as white screens and black boxes. In some cases, the number of files is so high that Outlook crashes if left open for days. We recommend purging these files on a regular basis until a resolution is found.",
                Type = SupportToolLib.Models.v2.HealthCheckType.FileCount,
                TechNote = "NT-65920",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360021648254-healthcheck",
                Category = SupportToolLib.Models.v2.HealthCheckCategory.Stability,
                GreenValue = "50",
                YellowValue = "100",
                RedValue = ""
            };
            // Starting at 0 means a missing folder grades Green, and CurrentValue is then left
            // unset.
            var count = 0;
            // The existence test comes first because Directory.GetFiles throws
            // DirectoryNotFoundException on a missing folder.
            if (Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "iOutlook")))
            {
                // TopDirectoryOnly keeps files in subfolders, such as the Views\EN folder counted
                // by CheckVDMCount936, out of this total.
                count = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\iOutlook", "*.vdm",
                    SearchOption.TopDirectoryOnly).Length;
                check.CurrentValue = count.ToString();
            }
            // Thresholds come from GreenValue and YellowValue, so editing those strings changes
            // both the display and the grading. RedValue is empty and must not be parsed, since
            // int.Parse would throw on it; anything above yellow is red anyway.
            var green = int.Parse(check.GreenValue);
            var yellow = int.Parse(check.YellowValue);
            // Both bounds are inclusive: 50 files is Green, 51 to 100 is Yellow, and 101 or more
            // is Red.
            if (count <= green)
            {
                check.Status = SupportToolLib.Models.v2.HealthCheckStatus.Green;
            }
            else if (count <= yellow)
            {
                check.Status = SupportToolLib.Models.v2.HealthCheckStatus.Yellow;
            }
            else
            {
                check.Status = SupportToolLib.Models.v2.HealthCheckStatus.Red;
            }
            return check;
        }

        /// <summary>
        /// Same counting and grading as CheckVDMCount, but over AppData\iOutlook\Views\EN. The
        /// Summary and thresholds are identical to that check; only the folder differs.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckVDMCount936()
        {
            var check = new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "VDM file count",
                Description = "As a user navigates through FileSite, the application might create a .vdm view file for each folder clicked by the user. Microsoft Outlook gets a handle on each .vdm that controls views in FileSite. As the number of these files increases, Outlook might begin to exhibit slow performance and graphical issues such as white screens and black boxes. In some cases, the number of files is so high that Outlook crashes if left open for days. We recommend purging these files on a regular basis until a resolution is found.",
                Type = SupportToolLib.Models.v2.HealthCheckType.FileCount,
                TechNote = "NT-65920",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360021648254-healthcheck",
                Category = SupportToolLib.Models.v2.HealthCheckCategory.Stability,
                GreenValue = "50",
                YellowValue = "100",
                RedValue = ""
            };
            var count = 0;
            // As in the other count, a missing folder keeps count at 0, so the result is Green
            // with no CurrentValue.
            if (Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"iOutlook\Views\EN")))
            {
                count = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\iOutlook\Views\EN", "*.vdm",
                    SearchOption.TopDirectoryOnly).Length;
                check.CurrentValue = count.ToString();
            }
            // Parses the same 50/100 thresholds from the strings. The empty RedValue is never
            // parsed.
            var green = int.Parse(check.GreenValue);
            var yellow = int.Parse(check.YellowValue);
            if (count <= green)
            {
                check.Status = SupportToolLib.Models.v2.HealthCheckStatus.Green;
            }
            else if (count <= yellow)
            {
                check.Status = SupportToolLib.Models.v2.HealthCheckStatus.Yellow;
            }
            else
            {
                check.Status = SupportToolLib.Models.v2.HealthCheckStatus.Red;
            }
            return check;
        }

        /// <summary>
        /// Reports the installed Office build and grades it Red only when it exactly matches one of
        /// the listed builds. Every other value grades Green, so the check never yields Yellow.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckOutlookBuilds()
        {
            var check = new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "Microsoft Office versions and builds",
                Description = "Users might experience issues with daldaTia Work desktop applications following a Microsoft Office upgrade. In some cases, new versions and builds of Microsoft Office introduce issues that impact Office add-ins including FileSite, Email Management, and daldaTia Work Office integration. Refer to the related technote article for Office version recommendations and warnings that are based on known issues reported by Microsoft and by daldaTia Work customers.",
                Type = SupportToolLib.Models.v2.HealthCheckType.NoRecommendation,
                TechNote = "42019-4854",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360021791354-healthcheck",
                Category = SupportToolLib.Models.v2.HealthCheckCategory.UnexpectedBehavior,
                RegistryValue = "Office version",
                GreenValue = "",
                YellowValue = "",
                RedValue = ""
            };
            // Entries are compared as whole strings with LINQ Contains and the default string
            // equality, which is ordinal and case-sensitive. A build written with a different
            // number of components will not match and grades Green.
            var badVersions = new string[]
            {
                "16.0.8730.2175",
                "16.0.9029.2167",
                "16.0.9126.2116",
                "16.0.9126.2275",
                "16.0.9226.2156",
                "16.0.9330.2124",
                "16.0.10228.20134",
                "16.0.10325.20118",
                "16.0.10730.20088",
                "16.0.10730.20102",
                "16.0.10827.20150",
                "16.0.11001.20108",
                "14.0.6029.1000",
                "14.0.4763.1000"
            };
            // The build string is stored as CurrentValue before grading, so it is reported
            // whatever the status turns out to be.
            check.CurrentValue = WorkSiteUtil.GetOfficeVersion();
            if (badVersions.Contains(check.CurrentValue))
            {
                check.Status = SupportToolLib.Models.v2.HealthCheckStatus.Red;
            }
            else
            {               
                check.Status = SupportToolLib.Models.v2.HealthCheckStatus.Green;
            }
            return check;
        }

        /// <summary>
        /// Grades the size of the Outlook forms cache file in local AppData. Sizes below the
        /// GreenValue byte threshold are Red, and a missing folder or file is Yellow.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckFRMCacheSize()
        {
            var check = new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "Unexpected Microsoft Outlook FRMCACHE.DAT file size",
                Description = "Microsoft Outlook stores information for custom views, such as FileSite folder views, in a file named FRMCACHE.DAT. The FRMCACHE.DAT file on this machine is a smaller size than expected, and this can indicate an issue with FileSite folder views.<br /><br />Symptoms of issues with FileSite folder views include: the document icon column loads generic white rectangle icons in place of the expected document type icons such as Microsoft Word and Excel; and, document metadata columns fail to load for information such as document number and document name.",
                Type = SupportToolLib.Models.v2.HealthCheckType.FileCount,
                TechNote = "92019-4884",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360037861553-healthcheck",
                Category = SupportToolLib.Models.v2.HealthCheckCategory.UnexpectedBehavior,
                GreenValue = "13631488",
                YellowValue = "N/A",
                RedValue = "0"
            };
            // A missing FORMS folder skips the size check entirely. Status becomes Yellow,
            // CurrentValue stays unset and GreenValue keeps its raw digits.
            if (Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft", "FORMS")))
            {
                if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft", "FORMS", "frmcache.dat")))
                {
                    FileInfo frmCacheFile = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft", "FORMS", "frmcache.dat"));
                    // N0 formatting inserts group separators for the current culture, for example
                    // "13,631,488 bytes" under en-US.
                    check.CurrentValue = frmCacheFile.Length.ToString("N0") + " bytes";
                    // The comparison is strictly less-than, so a file of exactly the threshold
                    // size grades Green. GreenValue still holds plain digits at this point, which
                    // is why the parse succeeds.
                    if (frmCacheFile.Length < long.Parse(check.GreenValue))
                    {
                        check.Status = SupportToolLib.Models.v2.HealthCheckStatus.Red;
                        // Replaces the numeric threshold with display text such as ">= 13,631,488
                        // bytes". After this line, long.Parse on GreenValue would throw, so any
                        // further numeric use must happen before it. Only the Red path rewrites
                        // GreenValue; on Green it keeps the raw digit string.
                        check.GreenValue = ">= " + long.Parse(check.GreenValue).ToString("N0") + " bytes";
                    }
                    else
                    {
                        check.Status = SupportToolLib.Models.v2.HealthCheckStatus.Green;
                    }
                }
                else
                {
                    // The folder exists but holds no frmcache.dat, so the result is Yellow,
                    // matching the "N/A" YellowValue text.
                    check.Status = SupportToolLib.Models.v2.HealthCheckStatus.Yellow;
                }
            }
            else
            {
                check.Status = SupportToolLib.Models.v2.HealthCheckStatus.Yellow;
            }
            return check;
        }

        /// <summary>
        /// Looks for the S/MIME message class inside the MessageClasses string value under HKLM. It
        /// grades Red when that class is present and Green otherwise, including when the value is
        /// missing.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckSMIMEInMessageClass(SupportToolLib.Models.v2.Bitness bitness)
        {
            var bitnessSelected = (int)bitness == 0 ? Microsoft.Win32.RegistryView.Registry32 : Microsoft.Win32.RegistryView.Registry64;
            var check = new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "Changes to S/MIME and MessageClasses registry configuration",
                Description = "In FileSite 9.3.6.725 and DeskSite 9.3.6.737, several enhancements were introduced to properly manage S/MIME emails during the filing process. This requires the removal of previously used S/MIME message class registry values.",
                Type = SupportToolLib.Models.v2.HealthCheckType.RegistryNoRecommendation,
                TechNote = "112019-4901",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360041786113-healthcheck",
                Category = SupportToolLib.Models.v2.HealthCheckCategory.Security,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Interwoven\WorkSite\Client\FileSite",
                CustomRegistryKey = @"SOFTWARE\Interwoven\WorkSite\8.0\FileSite",
                RegistryValue = "MessageClasses",
                GreenValue = "0",
                YellowValue = "0",
                RedValue = "ipm.note.smime"
            };
            // Marks the result as read from the 32-bit view. The flag is set only here and is not
            // assigned for the 64-bit view.
            if (bitnessSelected == Microsoft.Win32.RegistryView.Registry32)
            {
                check.IsHKLM32bit = true;
            }
            // The alternate, version-numbered key is preferred. The standard key is used only
            // under the fallback condition below.
            var regKeyToUse = check.CustomRegistryKey;
            // Taken together, this condition is true when the alternate key is missing, or present
            // but without a MessageClasses value.
            if (!RegKeyUtil.HKLMExists(check.CustomRegistryKey, bitnessSelected) || (RegKeyUtil.HKLMExists(check.CustomRegistryKey, bitnessSelected) && !RegKeyUtil.HKLMValueExists(regKeyToUse, check.RegistryValue, bitnessSelected)))
            {
                // The fallback happens only if the standard key exists. Otherwise regKeyToUse
                // stays on the alternate key, the value test below fails, and the check grades
                // Green.
                if (RegKeyUtil.HKLMExists(check.RegistryKey, bitnessSelected))
                {
                    regKeyToUse = check.RegistryKey;
                }
            }
            if (RegKeyUtil.HKLMValueExists(regKeyToUse, check.RegistryValue, bitnessSelected))
            {
                // Lower-casing makes the substring test case-insensitive. For example,
                // "IPM.Note;IPM.Note.SMIME" becomes "ipm.note;ipm.note.smime", which contains the
                // red marker.
                check.CurrentValue = RegKeyUtil.GetLocalMachineString(regKeyToUse, check.RegistryValue, bitnessSelected).ToLower();
                // This is a substring match, so any longer class name that begins with the marker,
                // such as "ipm.note.smime.multipartsigned", also grades Red.
                if (check.CurrentValue.Contains(check.RedValue))
                {
                    check.Status = SupportToolLib.Models.v2.HealthCheckStatus.Red;
                }
                else
                {
                    check.Status = SupportToolLib.Models.v2.HealthCheckStatus.Green;
                }
            }
            else
            {
                // With no MessageClasses value at the chosen key, the result is Green and
                // CurrentValue is left unset.
                check.Status = SupportToolLib.Models.v2.HealthCheckStatus.Green;
            }
            return check;
        }

        /// <summary>
        /// Grades the Office graphics DWORD that turns off hardware acceleration, where 1 is green,
        /// in the key for the installed Office major version.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckDisableHardwareAcceleration()
        {
            // The major version is interpolated into the key path. For example, 16 gives
            // SOFTWARE\Microsoft\Office\16.0\Common\Graphics, so the value is read from the
            // installed Office's own key.
            var officeMajorVersion = WorkSiteUtil.GetOfficeMajorVersion();
            // The second argument passes Yellow to the helper, which the other current-user checks
            // in this file do not do.
            return CurrentUserUInt32ValueCheck(new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "daldaTia Work desktop application graphical problems and missing functionality in Microsoft Outlook",
                Description = "When you experience graphical or functionality issues with DeskSite, FileSite, or daldaTia Work Desktop for Windows in Outlook, such as not being able to insert daldaTia attachments, the Work Panel being blank, or some buttons in the Email Management toolbar not working as expected, we recommend using the Microsoft option: Disable Hardware Graphics Acceleration.",
                Type = SupportToolLib.Models.v2.HealthCheckType.Registry,
                TechNote = "112019-4907",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360043213634-healthcheck",
                Category = SupportToolLib.Models.v2.HealthCheckCategory.MissingFunctionality,
                RegistryHive = "HKCU",
                RegistryKey = $"SOFTWARE\\Microsoft\\Office\\{officeMajorVersion}.0\\Common\\Graphics",
                CustomRegistryKey = $"SOFTWARE\\Microsoft\\Office\\{officeMajorVersion}.0\\Common\\Graphics",
                RegistryValue = "DisableHardwareAcceleration",
                GreenValue = "1",
                YellowValue = "0",
                RedValue = "-1"
            }, SupportToolLib.Models.v2.HealthCheckStatus.Yellow);
        }

        /// <summary>
        /// Grades the login setting that turns the Chromium browser control on or off, where 0 is
        /// green. A per-user value wins over the machine value.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckEnableChromiumBrowser(SupportToolLib.Models.v2.Bitness bitness)
        {
            var bitnessSelected = (int)bitness == 0 ? Microsoft.Win32.RegistryView.Registry32 : Microsoft.Win32.RegistryView.Registry64;
            var check = new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "Office applications unresponsive during SAML authentication process",
                Description = "If users tried to connect to an daldaTia Work Server using SAML login, Microsoft Outlook became unresponsive. The users had to kill the Singleton process and try several times before they could sign in. Customers who are impacted by this issue should make the following change: To bypass potential Chromium browser hanging issue, set the following reg key to use IE browser control for login form, that is, the control used by 10.1.3 login form.\n[HKCU\\software\\daldatia\\work\\10.0\\client\\login]\n\"EnableChromiumBrowser\"=DWORD:0\n\nor\n\n[HKLM\\software\\daldatia\\work\\10.0\\client\\login]\n\"EnableChromiumBrowser\"=DWORD:0\nThe default value is 1, that is, enabled",
                Type = SupportToolLib.Models.v2.HealthCheckType.Registry,
                TechNote = "42019-4845",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360021790674-healthcheck",
                Category = SupportToolLib.Models.v2.HealthCheckCategory.Login,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\daldaTia\Work\10.0\Client\Login",
                CustomRegistryKey = @"SOFTWARE\daldaTia\Work\10.0\Client\Login",
                RegistryValue = "EnableChromiumBrowser",
                GreenValue = "0",
                YellowValue = "1",
                RedValue = "-1"
            };
            // A per-user value at the same key path takes precedence. Bitness only matters when
            // the HKLM path is taken.
            if (RegKeyUtil.HKCUValueExists(check.CustomRegistryKey, check.RegistryValue))
            {
                // Switching RegistryHive makes the result name the hive that was actually read,
                // because the same object is passed to the helper.
                check.RegistryHive = "HKCU";
                return CurrentUserUInt32ValueCheck(check);
            }
            // Falls back to HKLM through the selected view. The helper then grades whatever it
            // finds there, including an absent value.
            return LocalMachineUInt32ValueCheck(check, bitnessSelected);
        }

        /// <summary>
        /// Reads RenderForMonitorDpi through the string helper, with 0 as green. The key is fixed
        /// at Office 16.0 rather than taken from the installed major version.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckRenderForMonitorDPI()
        {
            return CurrentUserStringValueCheck(new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "EM Toolbar is unresponsive",
                Description = "The Save Attachments and Actions drop-down buttons are unresponsive on the daldaTia E-Mail Management toolbar after Microsoft update 1808 has been applied. The Microsoft registry setting \"RenderForMonitorDpi\"=0 can be used as a workaround to resolve.",
                Type = SupportToolLib.Models.v2.HealthCheckType.Registry,
                TechNote = "42019-4849",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360021989973-healthcheck",
                Category = SupportToolLib.Models.v2.HealthCheckCategory.UnexpectedBehavior,
                RegistryHive = "HKCU",
                RegistryKey = @"SOFTWARE\Microsoft\Office\16.0\Outlook\Options",
                CustomRegistryKey = @"SOFTWARE\Microsoft\Office\16.0\Outlook\Options",
                RegistryValue = "RenderForMonitorDpi",
                GreenValue = "0",
                YellowValue = "1",
                RedValue = "-1"
            });
        }

        /// <summary>
        /// Grades the per-user proxy settings. Green means no proxy or a disabled one. Red means an
        /// enabled proxy whose ProxyOverride list leaves out the local agent's address, or an
        /// unexpected ProxyEnable value.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckBrowserProxy()
        {
            var check = new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "Ensure all Work Agent functionality is available when using Internet Proxy",
                Description = "When using Internet Proxy, some context menu items are missing due to https://my.agentlocal.example:17870 not being trusted / whitelisted.",
                Type = SupportToolLib.Models.v2.HealthCheckType.NoValue,
                TechNote = "42019-4853",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360021989913-healthcheck",
                Category = SupportToolLib.Models.v2.HealthCheckCategory.UnexpectedBehavior,
                RegistryHive = "HKCU",
                RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings",
                CustomRegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings",
                RegistryValue = "ProxyEnable",
                GreenValue = "0",
                YellowValue = "1",
                RedValue = "-1"
            };
            // Only CustomRegistryKey is read. RegistryKey holds the same path and is not
            // consulted.
            string registryKey = check.CustomRegistryKey;
            if (RegKeyUtil.HKCUValueExists(registryKey, check.RegistryValue))
            {
                check.CurrentValue = RegKeyUtil.GetCurrentUserUInt32(registryKey, check.RegistryValue).ToString();
                // The DWORD is compared as text, so 0 becomes "0" and matches GreenValue, and 1
                // matches YellowValue.
                if (check.CurrentValue == check.GreenValue)
                {
                    check.Status = SupportToolLib.Models.v2.HealthCheckStatus.Green;
                }
                else if (check.CurrentValue == check.YellowValue)
                {
                    // With the proxy enabled, Red is set only when ProxyOverride exists and its
                    // lower-cased text lacks the agent host and port. If ProxyOverride is absent,
                    // or includes the agent, this branch assigns no Status.
                    if (RegKeyUtil.HKCUValueExists(registryKey, "ProxyOverride"))
                    {
                        if (!RegKeyUtil.GetCurrentUserString(registryKey, "ProxyOverride").ToLower().Contains("my.agentlocal.example:17870"))
                        {
                            check.Status = SupportToolLib.Models.v2.HealthCheckStatus.Red;
                        }
                    }
                }
                else
                {
                    // Any ProxyEnable value other than 0 or 1 grades Red.
                    check.Status = SupportToolLib.Models.v2.HealthCheckStatus.Red;
                }
            }
            else
            {
                // With no ProxyEnable value at all, no proxy is configured, so the result is Green
                // with CurrentValue unset.
                check.Status = SupportToolLib.Models.v2.HealthCheckStatus.Green;
            }
            return check;
        }

        /// <summary>
        /// Checks that the local agent's loopback HTTPS ping endpoint answers with status 200. A
        /// 200 response grades Green; any other outcome, including an exception, grades Red.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckMyiManLocal()
        {
            var check = new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "Communication problems between Work Web & Work Agent",
                Description = "If the user cannot access the loopback address they will experience problems such as: Cannot open documents from Work Web Missing context menu items such as \"Open in protected view\", \"Take Offline\", \"Print\" \"Share both\" action results in displaying the Web HTML5 dialog instead of the Outlook new mail message window.",
                Type = SupportToolLib.Models.v2.HealthCheckType.NoValue,
                TechNote = "42019-4853",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360021989913-healthcheck",
                Category = SupportToolLib.Models.v2.HealthCheckCategory.MissingFunctionality,
                GreenValue = "200",
                YellowValue = "1",
                RedValue = "-1"
            };
            // Every failure (name resolution, refused connection, timeout, certificate rejection)
            // is caught below and graded Red rather than propagated to the caller.
            try
            {
                var request = WebRequest.Create("https://my.agentlocal.example:17870/ping") as HttpWebRequest;
                request.Method = "GET";
                // Bounds the wait in GetResponse to 4000 ms, so an unresponsive agent delays the
                // check by about four seconds at most before it grades Red.
                request.Timeout = 4000;
                var response = request.GetResponse() as System.Net.HttpWebResponse;
                // HttpWebRequest.GetResponse throws WebException for error status codes, so this
                // else branch is reached only by non-error codes other than 200, such as 204.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    check.Status = SupportToolLib.Models.v2.HealthCheckStatus.Green;
                }
                else
                {
                    check.Status = SupportToolLib.Models.v2.HealthCheckStatus.Red;
                }
            }
            catch (Exception)
            {
                // CurrentValue is never set by this check. GreenValue "200" is only descriptive
                // text and is not compared.
                check.Status = SupportToolLib.Models.v2.HealthCheckStatus.Red;
            }
            return check;
        }

        /// <summary>
        /// Looks up the Word add-in's LoadBehavior in three places in order: HKCU, the Click-to-Run
        /// machine mirror under HKLM, then plain HKLM. 3 is green.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckWork10WordLoadBehavior(SupportToolLib.Models.v2.Bitness bitness)
        {
            var bitnessSelected = (int)bitness == 0 ? Microsoft.Win32.RegistryView.Registry32 : Microsoft.Win32.RegistryView.Registry64;
            var check = new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "Microsoft Word LoadBehavior option for add-ins",
                Description = "The LoadBehavior registry setting is a Microsoft configuration option that controls whether an application add-in loads on startup of Microsoft Word. We recommend setting LoadBehavior to a value of 3, so Microsoft Word automatically loads the daldaTia Work add-in on startup. Setting LoadBehavior to a value other than 3 might result in the daldaTia Work integration not loading and users losing functionality such as documents not automatically checking back in to daldaTia Work.",
                Type = SupportToolLib.Models.v2.HealthCheckType.Registry,
                TechNote = "42019-4850",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360021990473-healthcheck",
                Category = SupportToolLib.Models.v2.HealthCheckCategory.Checkin,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Microsoft\Office\Word\Addins\daldaTia.WordVstoAddIn.15",
                CustomRegistryKey = @"SOFTWARE\Microsoft\Office\Word\Addins\daldaTia.WordVstoAddIn.15",
                RegistryValue = "LoadBehavior",
                GreenValue = "3",
                YellowValue = "-1",
                RedValue = "-1"
            };
            // A per-user value at the same add-in path wins, and the hive is switched to HKCU so
            // the result shows where it was read.
            if (RegKeyUtil.HKCUValueExists(check.CustomRegistryKey, check.RegistryValue))
            {
                check.RegistryHive = "HKCU";
                return CurrentUserUInt32ValueCheck(check);
            }
            else if (RegKeyUtil.HKLMValueExists("SOFTWARE\\Microsoft\\Office\\ClickToRun\\REGISTRY\\MACHINE\\" + check.CustomRegistryKey, check.RegistryValue, bitnessSelected))
            {
                // CustomRegistryKey is rewritten before the call so the helper reads the
                // Click-to-Run path. RegistryKey keeps the plain path.
                check.CustomRegistryKey = "SOFTWARE\\Microsoft\\Office\\ClickToRun\\REGISTRY\\MACHINE\\" + check.CustomRegistryKey;
                return LocalMachineUInt32ValueCheck(check, bitnessSelected);
            }
            // Reached when the value is in neither HKCU nor the Click-to-Run mirror. The plain
            // HKLM path is still handed to the helper, which decides how an absent value grades.
            return LocalMachineUInt32ValueCheck(check, bitnessSelected);
        }

        /// <summary>
        /// Mirrors the Word LoadBehavior check for the Excel add-in, with the same three-step
        /// lookup order and grading. Changes to one method usually belong in both.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckWork10ExcelLoadBehavior(SupportToolLib.Models.v2.Bitness bitness)
        {
            var bitnessSelected = (int)bitness == 0 ? Microsoft.Win32.RegistryView.Registry32 : Microsoft.Win32.RegistryView.Registry64;
            var check = new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "Microsoft Excel LoadBehavior option for add-ins",
                Description = "The LoadBehavior registry setting is a Microsoft configuration option that controls whether an application add-in loads on startup of Microsoft Excel. We recommend setting LoadBehavior to a value of 3, so Microsoft Excel automatically loads the daldaTia Work add-in on startup. Setting LoadBehavior to a value other than 3 might result in the daldaTia Work integration not loading and users losing functionality such as documents not automatically checking back in to daldaTia Work.",
                Type = SupportToolLib.Models.v2.HealthCheckType.Registry,
                TechNote = "42019-4850",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360021990473-healthcheck",
                Category = SupportToolLib.Models.v2.HealthCheckCategory.Checkin,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Microsoft\Office\Excel\Addins\daldaTia.ExcelVstoAddIn.15",
                CustomRegistryKey = @"SOFTWARE\Microsoft\Office\Excel\Addins\daldaTia.ExcelVstoAddIn.15",
                RegistryValue = "LoadBehavior",
                GreenValue = "3",
                YellowValue = "-1",
                RedValue = "-1"
            };
            // The per-user value takes precedence, and the hive label is updated to HKCU to match.
            if (RegKeyUtil.HKCUValueExists(check.CustomRegistryKey, check.RegistryValue))
            {
                check.RegistryHive = "HKCU";
                return CurrentUserUInt32ValueCheck(check);
            }
            else if (RegKeyUtil.HKLMValueExists("SOFTWARE\\Microsoft\\Office\\ClickToRun\\REGISTRY\\MACHINE\\" + check.CustomRegistryKey, check.RegistryValue, bitnessSelected))
            {
                // Prefixes the add-in path with the Click-to-Run machine mirror so the helper
                // reads the value where it was found.
                check.CustomRegistryKey = "SOFTWARE\\Microsoft\\Office\\ClickToRun\\REGISTRY\\MACHINE\\" + check.CustomRegistryKey;
                return LocalMachineUInt32ValueCheck(check, bitnessSelected);
            }
            return LocalMachineUInt32ValueCheck(check, bitnessSelected);
        }
    }
}
