/*
 * Builds health-check results for settings and environment facts of a desktop mail-filing client.
 * Each method fills a fresh HealthCheck with display text, a hive, two candidate key paths (a
 * Client path and an 8.0 path), a value name and green/yellow/red reference values. Most methods
 * then pass that object to a shared comparison helper of this partial class (current-user or
 * local-machine, exact-value or range, integer or string) and return what it gives back. Methods
 * taking a Bitness turn it into a RegistryView so local-machine reads target the 32-bit or 64-bit
 * registry view. The cached-mode, Office bitness and inbox-filer checks, and the gates in the
 * sent-items and SavetoSaveAs checks, set Status themselves; no state is shared between calls.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using SupportToolLib;
using SupportToolLib.Models.v2;

namespace SupportTool.Framework
{
    internal static partial class HealthCheckUtil
    {
        /// <summary>
        /// Rates the delay setting for the sent-items filer, but only when WorkSiteUtil reports a
        /// cached mode; otherwise it returns Green at once. When the setting is present, the
        /// per-user copy under the 8.0 key path takes precedence over the machine-wide range check.
        /// The result's hive label is switched to HKCU in that case.
        /// </summary>
        internal static HealthCheck CheckUnSyncedSentItemsInterval(Bitness bitness)
        {
            // Only Bitness.x86 selects the 32-bit view; every other Bitness value falls through to
            // the 64-bit view.
            RegistryView registryView = bitness == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;

            // Type is RegistryRange and the reference values are numeric strings. They are handed
            // to the range helpers below unchanged, so a maintainer changing 0 or 15 changes where
            // the Green and Yellow bands fall.
            HealthCheck healthCheck = new HealthCheck()
            {
                Summary = "daldaTia Work Filed icon missing from Sent Items messages when using Cached Exchange Mode",
                Description = "When running Microsoft Outlook in Cached Exchange Mode, the daldaTia Work Sent Filer process might apply the Filed icon (a green icon with a check mark) to a Sent Items email filed into daldaTia Work before the cached copy of the email is synchronized with the online copy in Microsoft Exchange. As a result, the Filed icon is removed from the email message in Sent Items once Microsoft Outlook synchronizes with Exchange.<br /><br />daldaTia Work offers a registry setting that delays the Sent Filer process to allow time for Outlook to synchronize with Exchange before applying the" +
            " Filed icon.",
                Type = HealthCheckType.RegistryRange,
                TechNote = "92019-4886",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360037351654-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKLM",
                RegistryKey = "SOFTWARE\\Interwoven\\WorkSite\\Client\\EMM\\Config",
                CustomRegistryKey = "SOFTWARE\\Interwoven\\WorkSite\\8.0\\EMM\\Config",
                RegistryValue = "UnSyncedSentItemsInterval",
                GreenValue = "0",
                YellowValue = "15",
                RedValue = "-1"
            };

            // The mode comes back as a string and is compared with exact, case-sensitive literals.
            // Any other string, including one differing only in case, counts as cached mode and
            // goes on to the registry checks.
            var mode = WorkSiteUtil.OutlookCachedMode();
            if (mode == "Unknown" || mode == "Disabled") // NOT cached mode
            {
                // Returning here skips every registry read, so CurrentValue stays unset on the
                // returned object and the hive still reads HKLM.
                healthCheck.Status = HealthCheckStatus.Green;
                return healthCheck;
            }

            // Only the 8.0 key path is probed in the current-user hive; a value under the Client
            // path in HKCU does not trigger the per-user branch.
            if (RegKeyUtil.HKCUValueExists(healthCheck.CustomRegistryKey, healthCheck.RegistryValue))
            {
                // The hive label is rewritten before the helper runs so the reported result names
                // the hive that was actually consulted.
                healthCheck.RegistryHive = "HKCU";
                return CurrentUserUInt32RangeCheck(healthCheck);
            }
            else
            {
                // This is the only place in the method that uses registryView, since current-user
                // reads here take no view.
                return LocalMachineUInt32RangeCheck(healthCheck, registryView);
            }
        }

        /// <summary>
        /// Only rates SavetoSaveAs when the machine has EnableMCC explicitly set to "n", in any
        /// letter case. Any other EnableMCC state returns Green without reading SavetoSaveAs.
        /// Examples: EnableMCC absent gives Green; EnableMCC "Y" gives Green; EnableMCC "N" runs
        /// the string comparison.
        /// </summary>
        internal static HealthCheck CheckSavetoSaveAs(Bitness bitness)
        {
            RegistryView registryView = bitness == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;

            // YellowValue "N/A" marks that this check has no middle band; only the "y" and "n"
            // values matter to the comparison helper.
            HealthCheck healthCheck = new HealthCheck()
            {
                Summary = "Enhancing document save options in Microsoft Office for non-Matter Centric environments",
                Description = "Office applications in a non-Matter Centric environment do not open the Save As Options dialog when using the Ctrl+S keyboard shortcut or when selecting the Save button on the Quick Access toolbar in an daldaTia Work integrated application such as Microsoft Word. The SavetoSaveAs registry setting can be used as a workaround in this scenario.",
                Type = HealthCheckType.Registry,
                TechNote = "122019-4891",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360039958474-healthcheck",
                Category = HealthCheckCategory.UnexpectedBehavior,
                RegistryHive = "HKLM",
                RegistryKey = "SOFTWARE\\Interwoven\\WorkSite\\Client\\Integration\\Options",
                CustomRegistryKey = "SOFTWARE\\Interwoven\\WorkSite\\8.0\\Integration\\Options",
                RegistryValue = "SavetoSaveAs",
                GreenValue = "y",
                YellowValue = "N/A",
                RedValue = "n"
            };

            // The existence test comes first and && short-circuits, so GetLocalMachineString and
            // ToLower only run when the value exists. Both reads use the same registryView as the
            // final comparison.
            if (RegKeyUtil.HKLMValueExists("SOFTWARE\\Interwoven\\WorkSite\\Client\\Common\\Options", "EnableMCC", registryView) &&
                RegKeyUtil.GetLocalMachineString("SOFTWARE\\Interwoven\\WorkSite\\Client\\Common\\Options", "EnableMCC", registryView).ToLower() == "n")
            {
                // Both extra status arguments are Red, so whatever the helper uses those slots for
                // resolves to Red rather than Yellow.
                return LocalMachineStringValueCheck(healthCheck, registryView, HealthCheckStatus.Red, HealthCheckStatus.Red);
            }
            else
            {
                // In this branch no SavetoSaveAs value is read, so CurrentValue is left unset.
                healthCheck.Status = HealthCheckStatus.Green;
                return healthCheck;
            }
        }

        /// <summary>
        /// Rates DisableDefaultSuggestion per user with the older recommendation: 2 is Green, 1
        /// Yellow, 0 Red. It shares the value name and both key paths with
        /// CheckDisableDefaultSuggestions935. Only the reference values and the closing sentence of
        /// the description differ between the two methods.
        /// </summary>
        internal static HealthCheck CheckDisableDefaultSuggestions()
        {
            var healthCheck = new HealthCheck()
            {
                Summary = "DisableDefaultSuggestion",
                Description = "When selecting an email in Microsoft Outlook, daldaTia Work Email Management (EM) automatically suggests a folder location to file the email in daldaTia Work based on the user's past filing behavior. Prior to version 9.3.5, enabling filing suggestions with the DisableDefaultSuggestion setting (set to value: 0) could cause performance issues in Outlook navigation due to EM establishing a new connection to a local database anytime the user selects an email. EM uses the local database to store email filing location history for use with this feature. The performance issue may have more of an impact on Outlook if the" +
                " database file is not stored locally but is instead stored on a network drive. We recommend setting DisableDefaultSuggestion to a value of 2 to suggest a location only if the user clicks in the EM toolbar to indicate they are interested in filing a selected email. The default behavior looks for a suggestion on each selection.",
                Type = HealthCheckType.Registry,
                TechNote = "12015-3147",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/208108688-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKCU",
                RegistryKey = "SOFTWARE\\Interwoven\\WorkSite\\Client\\EMM\\Config",
                CustomRegistryKey = "SOFTWARE\\Interwoven\\WorkSite\\8.0\\EMM\\Config",
                RegistryValue = "DisableDefaultSuggestion",
                GreenValue = "2",
                YellowValue = "1",
                RedValue = "0"
            };

            // No extra status argument is passed, so the helper's default applies, unlike
            // CheckMaxPaintRunCycle.
            return CurrentUserUInt32ValueCheck(healthCheck);
        }

        /// <summary>
        /// Variant of CheckDisableDefaultSuggestions for 9.3.5 and later. The bands are reordered
        /// so 0 is Green, 2 Yellow and 1 Red. The same stored value can therefore rate Green under
        /// one method and Red under the other, and the caller decides which rule applies.
        /// </summary>
        internal static HealthCheck CheckDisableDefaultSuggestions935()
        {
            var healthCheck = new HealthCheck()
            {
                Summary = "DisableDefaultSuggestion",
                Description = "When selecting an email in Microsoft Outlook, daldaTia Work Email Management (EM) automatically suggests a folder location to file the email in daldaTia Work based on the user's past filing behavior. Prior to version 9.3.5, enabling filing suggestions with the DisableDefaultSuggestion setting (set to value: 0) could cause performance issues in Outlook navigation due to EM establishing a new connection to a local database anytime the user selects an email. EM uses the local database to store email filing location history for use with this feature. The performance issue may have more of an impact on Outlook if the" +
                " database file is not stored locally but is instead stored on a network drive. We recommend setting DisableDefaultSuggestion to a value of 0 (zero) in version 9.3.5 and later.",
                Type = HealthCheckType.Registry,
                TechNote = "12015-3147",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/208108688-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKCU",
                RegistryKey = "SOFTWARE\\Interwoven\\WorkSite\\Client\\EMM\\Config",
                CustomRegistryKey = "SOFTWARE\\Interwoven\\WorkSite\\8.0\\EMM\\Config",
                RegistryValue = "DisableDefaultSuggestion",
                GreenValue = "0",
                YellowValue = "2",
                RedValue = "1"
            };

            return CurrentUserUInt32ValueCheck(healthCheck);
        }

        /// <summary>
        /// Rates the machine-wide CacheHistory day count against range thresholds 30 and 60 through
        /// LocalMachineUInt32RangeCheck. The selected registry view decides which copy of the value
        /// the helper reads.
        /// </summary>
        internal static HealthCheck CheckCacheHistory(Bitness bitness)
        {
            RegistryView registryView = bitness == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;

            // Although Type says Registry rather than RegistryRange, the method still calls the
            // range helper below. It is the helper called, not Type, that decides how the
            // reference values are compared.
            var healthCheck = new HealthCheck()
            {
                Summary = "CacheHistory",
                Description = "daldaTia Work Email Management (EM) stores a user's daldaTia Work email filing location history in a database file, (a SQL Compact database file), saved on the same machine running your daldaTia Work desktop application. The CacheHistory registry setting controls the number of days the application stores an email filing location. Any filing location history older than the configured maximum number of days is deleted. We recommend setting CacheHistory to a maximum value  of 30 to only keep the last 30 days of email filing locations and to avoid performance issues when EM needs to query this database. Reported symptoms of the databas" +
                "e being too large include: 1) a delay when clicking Send before the Send and File dialog opens, and 2) white screens appearing in Outlook when clicking Send. Outlook performance degredation is typically experienced when the local database file exceeds 2 MB in size.",
                Type = HealthCheckType.Registry,
                TechNote = "122014-3008",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/208107718-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKLM",
                RegistryKey = "SOFTWARE\\Interwoven\\WorkSite\\Client\\iwovEFS",
                CustomRegistryKey = "SOFTWARE\\Interwoven\\WorkSite\\8.0\\iwovEFS",
                RegistryValue = "CacheHistory",
                GreenValue = "30",
                YellowValue = "60",
                RedValue = "-1"
            };

            // The helper receives the view, so on a 64-bit machine a 32-bit client's settings are
            // read from the 32-bit view when Bitness.x86 is passed.
            return LocalMachineUInt32RangeCheck(healthCheck, registryView);
        }

        /// <summary>
        /// Rates the machine-wide CacheRows entry count against range thresholds 500 and 1000,
        /// following the same construction and helper call as CheckCacheHistory.
        /// </summary>
        internal static HealthCheck CheckCacheRows(Bitness bitness)
        {
            RegistryView registryView = bitness == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;

            var healthCheck = new HealthCheck()
            {
                Summary = "CacheRows",
                Description = "daldaTia Work Email Management (EM) stores a user's daldaTia Work email filing location history in a database file, (a SQL Compact database file), saved on the same machine running your daldaTia Work desktop application. The CacheRows registry setting controls the maximum number of email filing location entries stored in the local database file.  We recommend setting CacheRows to a maximum value of 500 to only save the last 500 email filing location entries  to avoid performance issues when the Email Management client needs to query this database. Reported symptoms of the database being too large include: a del" +
                "ay when clicking Send before the Send and File dialog opens, and white screens in Outlook when clicking Send. Performance degredation is typically seen when the local database file exceeds 2 MB in size.",
                Type = HealthCheckType.Registry,
                TechNote = "122014-3008",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/208107718-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKLM",
                RegistryKey = "SOFTWARE\\Interwoven\\WorkSite\\Client\\iwovEFS",
                CustomRegistryKey = "SOFTWARE\\Interwoven\\WorkSite\\8.0\\iwovEFS",
                RegistryValue = "CacheRows",
                GreenValue = "500",
                YellowValue = "1000",
                RedValue = "-1"
            };

            // Same local-machine range helper and view handling as CheckCacheHistory, so both
            // cache settings are judged by one rule.
            return LocalMachineUInt32RangeCheck(healthCheck, registryView);
        }

        /// <summary>
        /// Rates DisableInboxFiler per user and reads the value itself instead of using a helper.
        /// It first picks which key path to read, then compares the lowercased string. For "false"
        /// it also consults two subject-label values. A missing DisableInboxFiler value counts as
        /// Green.
        /// </summary>
        internal static HealthCheck CheckDisableInboxFiler()
        {
            // Key paths here spell "Worksite" rather than "WorkSite"; registry key names are
            // case-insensitive, so both spellings open the same key.
            var healthCheck = new HealthCheck()
            {
                Summary = "DisableInboxFiler",
                Description = "The Inbox Filer feature automatically files  emails that contain daldaTia Work luggage tags in the Subject field—filing the emails from Microsoft Outlook into daldaTia Work. The DisableInboxFiler registry setting controls whether the Inbox Filer feature is turned on or off. We recommend setting DisableInboxFiler to TRUE for your daldaTia Work desktop application and running the Mailbox Sync service on your daldaTia Work Communications Server (WCSE) instead. Leveraging WCSE significantly reduces the load on your daldaTia Work desktop application. Symptoms reported with Inbox Filer enabled inc" +
                "lude: slow performance  when typing an email, slow performance when opening Outlook, and a brief white screen glitch when emails arrive in your Inbox. If you enable Inbox Filer, please inform your users that this feature automatically files emails in the background if the subject of an email in the Inbox contains a luggage tag.",
                Type = HealthCheckType.Registry,
                TechNote = "12015-3151",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/208808017-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKCU",
                RegistryKey = "SOFTWARE\\Interwoven\\Worksite\\Client\\EMM\\Config",
                CustomRegistryKey = "SOFTWARE\\Interwoven\\Worksite\\8.0\\EMM\\Config",
                RegistryValue = "DisableInboxFiler",
                GreenValue = "true",
                YellowValue = "N/A",
                RedValue = "false"
            };

            // The 8.0 key path is the default choice; the Client path is used only as a fallback
            // when the 8.0 path cannot supply the value.
            string registryKey = healthCheck.CustomRegistryKey;
            // The condition reduces to "8.0 key missing, or 8.0 key present without the value".
            // Example: the 8.0 key exists but holds only other values, and the Client key exists,
            // so registryKey becomes the Client path.
            if (!RegKeyUtil.HKCUExists(healthCheck.CustomRegistryKey) || (RegKeyUtil.HKCUExists(healthCheck.CustomRegistryKey) && !RegKeyUtil.HKCUValueExists(registryKey, healthCheck.RegistryValue)))
            {
                // If the Client key is also absent, registryKey stays on the 8.0 path, the
                // existence test below fails and the result is Green.
                if (RegKeyUtil.HKCUExists(healthCheck.RegistryKey))
                {
                    registryKey = healthCheck.RegistryKey;
                }
            }

            // Every later read in this method, including the two subject-label values, uses the
            // key chosen above, so all three values come from the same path.
            if (RegKeyUtil.HKCUValueExists(registryKey, healthCheck.RegistryValue))
            {
                // The value is lowercased before comparing, so "TRUE" and "True" both match
                // GreenValue "true". CurrentValue keeps the lowercased form for display.
                healthCheck.CurrentValue = RegKeyUtil.GetCurrentUserString(registryKey, healthCheck.RegistryValue).ToLower();
                if (healthCheck.CurrentValue == healthCheck.GreenValue)
                {
                    healthCheck.Status = HealthCheckStatus.Green;
                }
                else if (healthCheck.CurrentValue == healthCheck.YellowValue)
                {
                    // The lowercased current value is compared with YellowValue exactly as stored.
                    healthCheck.Status = HealthCheckStatus.Yellow;
                }
                else if (healthCheck.CurrentValue == healthCheck.RedValue)
                {
                    // The "false" case is not Red by itself; the outcome depends on the two
                    // subject-label settings read from the same key.
                    int includeSubjectLabel;
                    if (RegKeyUtil.HKCUValueExists(registryKey, "IncludeSubjectLabel"))
                    {
                        // The value is read as a 32-bit unsigned integer but stored in an int, and
                        // only equality with 1 is tested below.
                        includeSubjectLabel = RegKeyUtil.GetCurrentUserUInt32(registryKey, "IncludeSubjectLabel");
                    }
                    else
                    {
                        // A missing IncludeSubjectLabel counts as 1, so on its own it does not
                        // turn the result Red.
                        includeSubjectLabel = 1;
                    }

                    int includeSubjectLabelOnBrowse;
                    if (RegKeyUtil.HKCUValueExists(registryKey, "IncludeSubjectLabelOnBrowse"))
                    {
                        includeSubjectLabelOnBrowse = RegKeyUtil.GetCurrentUserUInt32(registryKey, "IncludeSubjectLabelOnBrowse");
                    }
                    else
                    {
                        // Same default of 1 as IncludeSubjectLabel when the value is absent.
                        includeSubjectLabelOnBrowse = 1;
                    }

                    // Both labels must equal 1 for Green. Example: DisableInboxFiler "false",
                    // IncludeSubjectLabel absent (1) and IncludeSubjectLabelOnBrowse 0 gives Red;
                    // both absent gives Green.
                    if (includeSubjectLabel == 1 && includeSubjectLabelOnBrowse == 1)
                    {
                        healthCheck.Status = HealthCheckStatus.Green;
                    }
                    else
                    {
                        healthCheck.Status = HealthCheckStatus.Red;
                    }

                }
                else
                {
                    // Any string other than the three reference values, such as "yes" or "0", is
                    // rated Red.
                    healthCheck.Status = HealthCheckStatus.Red;
                }
            }
            else
            {
                // With no value found under the chosen key, the check passes and CurrentValue
                // stays unset.
                healthCheck.Status = HealthCheckStatus.Green;
            }

            return healthCheck;
        }

        /// <summary>
        /// Rates DisableSentFiler per user with the shared string helper. It uses the same keys and
        /// the same "true"/"false" reference values as CheckDisableInboxFiler, but with none of
        /// that method's fallback or subject-label logic.
        /// </summary>
        internal static HealthCheck CheckDisableSentFiler()
        {
            var healthCheck = new HealthCheck()
            {
                Summary = "DisableSentFiler",
                Description = "The Sent Filer feature applies an email filed icon, (a green circle with a check mark), to emails in a user's Sent Items folder that were sent using the Send and File feature in daldaTia Work Email Management (EM). Sent Filer does not file emails. The DisableSentFiler registry setting controls whether EM applies the email filed icon to emails sent using Send and File. We recommend setting DisableSentFiler to TRUE for your daldaTia Work desktop application and running the Sent Filer service on your daldaTia Work Communications Server, (WCSE) instead. Leveraging WCSE significantly reduces the load on your daldaTia" +
                " Work desktop application. Symptoms reported with Sent Filer enabled include: slow performance  when typing an email and when clicking Send on an email, and slow performance when opening Outlook.",
                Type = HealthCheckType.Registry,
                TechNote = "12015-3151",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/208808017-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKCU",
                RegistryKey = "SOFTWARE\\Interwoven\\Worksite\\Client\\EMM\\Config",
                CustomRegistryKey = "SOFTWARE\\Interwoven\\Worksite\\8.0\\EMM\\Config",
                RegistryValue = "DisableSentFiler",
                GreenValue = "true",
                YellowValue = "N/A",
                RedValue = "false"
            };

            return CurrentUserStringValueCheck(healthCheck);
        }

        /// <summary>
        /// Rates MaxPaintRunCycle per user as an exact integer value, with 0 Green and 2 Yellow.
        /// </summary>
        internal static HealthCheck CheckMaxPaintRunCycle()
        {
            var healthCheck = new HealthCheck()
            {
                Summary = "MaxPaintRunCycle",
                Description = "During the Microsoft Outlook startup process, daldaTia Work Email Management (EM) loads  icons in the Outlook navigation tree to indicate folders linked to daldaTia Work for email filing. If a user's mailbox contains a large number of linked folders, the startup process might be slower. The MaxPaintRunCycle registry setting  controls the user interface load behavior to avoid additional delay when Outlook starts. This is especially useful when using online mode (not Cached Exchange mode) with Outlook, because online mode sometimes requires " +
                " more time to open Outlook. With Outlook 2013 and later, Microsoft no longer uses  icons in the default Mail view. Since the Mail view does not require the icons, we recommend setting MaxPaintRunCycle to a value of 0 (zero).",
                Type = HealthCheckType.Registry,
                TechNote = "42019-4851",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360021791454-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKCU",
                RegistryKey = "SOFTWARE\\Interwoven\\WorkSite\\Client\\EMM\\Config",
                CustomRegistryKey = "SOFTWARE\\Interwoven\\WorkSite\\8.0\\EMM\\Config",
                RegistryValue = "MaxPaintRunCycle",
                GreenValue = "0",
                YellowValue = "2",
                RedValue = "-1"
            };

            // Unlike the other current-user integer checks here, Yellow is passed as an extra
            // status argument, so whatever outcome the helper assigns to that slot becomes Yellow
            // instead of its default.
            return CurrentUserUInt32ValueCheck(healthCheck, HealthCheckStatus.Yellow);
        }

        /// <summary>
        /// Rates the machine-wide filing Threshold count against range thresholds 10 and 20 through
        /// the local-machine range helper and the selected view.
        /// </summary>
        internal static HealthCheck CheckThreshold(Bitness bitness)
        {
            RegistryView registryView = bitness == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;

            var healthCheck = new HealthCheck()
            {
                Summary = "Threshold",
                Description = "When a user files a number of emails at one time from Microsoft Outlook into daldaTia Work, the Threshold registry setting determines how the daldaTia Work desktop application handles the filing action. If a user files a number of emails that matches or exceeds the Threshold value, the daldaTia Work desktop application queues the email filing job for daldaTia Work Communications Server (WCSE), and WCSE performs the email filing operation using the server-side filing process. If a user files a number of emails that is lower than the Threshold value, the daldaTia Work desktop application fil" +
                "es the emails from Outlook into daldaTia Work. While the desktop application performs the email filing operation, it displays a progress bar and the user must wait until the process completes before they can continue using Outlook. We recommend setting the Threshold value to 10 or lower, so that WCSE handles larger email filing operations instead of the desktop application.",
                Type = HealthCheckType.RegistryRange,
                TechNote = "12015-3148",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/208108698-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKLM",
                RegistryKey = "SOFTWARE\\Interwoven\\Worksite\\Client\\FileSite",
                CustomRegistryKey = "SOFTWARE\\Interwoven\\Worksite\\8.0\\FileSite",
                RegistryValue = "Threshold",
                GreenValue = "10",
                YellowValue = "20",
                RedValue = "-1"
            };

            return LocalMachineUInt32RangeCheck(healthCheck, registryView);
        }

        /// <summary>
        /// Rates ShowEMToolbarOnReadEMail per user as an exact integer, with 0 Green and 1 Yellow.
        /// The object is filled with property assignments rather than an initializer; the effect is
        /// the same.
        /// </summary>
        internal static HealthCheck CheckShowEMToolbarOnReadEMail()
        {
            var healthCheck = new HealthCheck();
            healthCheck.Summary = "ShowEMToolbarOnReadEMail";
            // Line breaks in this description use Environment.NewLine, while other descriptions in
            // this file embed "<br />". A display surface may render them differently.
            healthCheck.Description = "The daldaTia Work Email Management (EM) toolbar appears under the Microsoft Outlook ribbon bar in three places:" +
                System.Environment.NewLine + System.Environment.NewLine + "Mail view" +
                System.Environment.NewLine + "New message window" +
                System.Environment.NewLine + "Opened message window" +
                System.Environment.NewLine + System.Environment.NewLine +
                "The ShowEMToolbarOnReadEMail registry setting controls whether the EM toolbar loads in new message and opened message windows in Outlook. We recommend setting ShowEMToolbarOnReadEmail to 0 (zero) if you experience slower Outlook performance when opening, viewing, or composing email messages. Hiding the EM toolbar in Outlook helps determine if there are any potential conflicts with the commands and actions loaded by the toolbar.";
            healthCheck.Type = HealthCheckType.Registry;
            healthCheck.TechNote = "12015-3218";
            healthCheck.TechNoteLink = "https://help.vendor.example/hc/en-us/articles/208109038-healthcheck";
            healthCheck.Category = HealthCheckCategory.Performance;
            healthCheck.RegistryHive = "HKCU";
            // This check reads the FilingToolbar key rather than the Config key used by the other
            // per-user checks.
            healthCheck.RegistryKey = "SOFTWARE\\Interwoven\\WorkSite\\Client\\EMM\\FilingToolbar";
            healthCheck.CustomRegistryKey = "SOFTWARE\\Interwoven\\WorkSite\\8.0\\EMM\\FilingToolbar";
            healthCheck.RegistryValue = "ShowEMToolbarOnReadEMail";
            healthCheck.GreenValue = "0";
            healthCheck.YellowValue = "1";
            healthCheck.RedValue = "-1";

            return CurrentUserUInt32ValueCheck(healthCheck);
        }

        /// <summary>
        /// Rates the machine-wide SearchInterval against range thresholds 2 and 4. It uses the
        /// FilingToolbar key paths and the selected registry view.
        /// </summary>
        internal static HealthCheck CheckSearchInterval(Bitness bitness)
        {
            RegistryView registryView = bitness == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;

            // Type is Registry, yet the range helper is called; the helper called decides how
            // GreenValue and YellowValue are used.
            var healthCheck = new HealthCheck()
            {
                Summary = "SearchInterval",
                Description = "The Suggested Locations Search field on the daldaTia Work Email Management (EM) toolbar allows users to search for workspaces in which they want to file emails. After a user enters text in the Suggested Locations Search field, the desktop application automatically starts a full-text search for matching workspaces. The SearchInterval registry setting allows you to set the amount of time the application waits (in seconds) to execute a search after a user stops typing in the field. We recommend setting SearchInterval to a value of 0 (zero). With SearchInterval set to 0," +
                " the the application waits for the user to press the Enter key to start the search. This value can result in a considerable performance improvement, since it prevents the application from always starting searches automatically.",
                Type = HealthCheckType.Registry,
                TechNote = "12015-3176",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/208808187-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKLM",
                RegistryKey = "SOFTWARE\\Interwoven\\Worksite\\Client\\EMM\\FilingToolbar",
                CustomRegistryKey = "SOFTWARE\\Interwoven\\WorkSite\\8.0\\EMM\\FilingToolbar",
                RegistryValue = "SearchInterval",
                GreenValue = "2",
                YellowValue = "4",
                RedValue = "-1"
            };

            return LocalMachineUInt32RangeCheck(healthCheck, registryView);
        }

        /// <summary>
        /// Reports the cached-mode string from WorkSiteUtil as CurrentValue. Exactly "Unknown" or
        /// "Disabled" gives Yellow, and any other string gives Green. No registry fields are set,
        /// so nothing here names a hive or key.
        /// </summary>
        internal static HealthCheck CheckOutlookCacheMode()
        {
            // Type is FileCount, the same as CheckOutlookBitness, even though neither method
            // counts files.
            var healthCheck = new HealthCheck()
            {
                Summary = "Outlook Mode",
                Description = "Microsoft Outlook Cached Exchange Mode relies on locally cached mailbox data and requires fewer active connections to Microsoft Exchange Server. Since Outlook connects to Exchange Server less frequently, the number of network connections used by Outlook decreases. If you experience slow performance in Outlook and your Exchange Server connection uses Online Mode (Cached Exchange Mode disabled), we recommend testing Outlook with Use Cached Exchange Mode enabled in your Outlook account settings. If you see an improvement in Microsoft Outlook performance with Cached Exchange Mode enabled, this may indicate possi" +
                "ble Microsoft Exchange or network connection issues.",
                Type = HealthCheckType.FileCount,
                TechNote = "42016-3439",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/208107718-healthcheck",
                Category = HealthCheckCategory.Performance,
                GreenValue = "Enabled",
                YellowValue = "",
                RedValue = ""
            };

            // This uses the same two literals that gate CheckUnSyncedSentItemsInterval. If
            // WorkSiteUtil ever returns a new mode string, both methods treat it as cached.
            healthCheck.CurrentValue = WorkSiteUtil.OutlookCachedMode();
            if (healthCheck.CurrentValue == "Unknown" || healthCheck.CurrentValue == "Disabled")
            {
                healthCheck.Status = HealthCheckStatus.Yellow;
            }
            else
            {
                healthCheck.Status = HealthCheckStatus.Green;
            }

            return healthCheck;
        }

        /// <summary>
        /// Classifies the installed Office bitness from WorkSiteUtil.GetOfficeBitness: only the
        /// exact string "x64" gives "64-bit" and Green. Every other result, including a differently
        /// cased or empty one, is reported as "32-bit" and Yellow. Red is never assigned.
        /// </summary>
        internal static HealthCheck CheckOutlookBitness()
        {
            var healthCheck = new HealthCheck()
            {
                Summary = "Microsoft Office bit level",
                Description = "Due to the virtual memory limitations found in 32-bit versions of Microsoft Office, users running 32-bit Microsoft Office applications might experience graphical and stability issues. Microsoft recommends upgrading to a 64-bit version to avoid these issues.",
                Type = HealthCheckType.FileCount,
                TechNote = "42016-3439",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/115002668853-healthcheck",
                Category = HealthCheckCategory.Performance,
                GreenValue = "64-bit",
                YellowValue = "32-bit",
                RedValue = ""
            };

            string result = WorkSiteUtil.GetOfficeBitness();
            // CurrentValue is normalised to the display labels before comparing, so the status
            // test below compares against GreenValue rather than the raw result.
            healthCheck.CurrentValue = result == "x64" ? "64-bit" : "32-bit";
            if (healthCheck.CurrentValue == healthCheck.GreenValue)
            {
                healthCheck.Status = HealthCheckStatus.Green;
            }
            else
            {
                healthCheck.Status = HealthCheckStatus.Yellow;
            }

            return healthCheck;
        }

        /// <summary>
        /// Rates the machine-wide "Refresh Folders From Integrations" value as an exact integer,
        /// with 2 Green and 0 Yellow. The value name contains spaces and is passed as-is.
        /// </summary>
        internal static HealthCheck CheckRefreshFoldersFromIntegrations(Bitness bitness)
        {
            RegistryView registryView = bitness == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;

            var healthCheck = new HealthCheck()
            {
                Summary = "Refresh Folders From Integrations",
                Description = "Following a document checkin from an integrated application such as Microsoft Word, FileSite automatically refreshes its user interface to refresh the document status. In cases where the checked-in document resides in a folder containing a large number of items, or if a user has a large number of daldaTia Work folders in the FileSite navigation tree, the user may experience a delay in the document status refresh. In such cases, Microsoft Outlook might appear to hang or be unresponsive during the check-in process. We recom" +
                "mend setting Refresh Folders From Integrations to a value of 2, so FileSite only refreshes the Document Worklist and the currently selected folder.",
                Type = HealthCheckType.Registry,
                TechNote = "12015-3200",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/208108908-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKLM",
                RegistryKey = "SOFTWARE\\Interwoven\\Worksite\\Client\\FileSite",
                CustomRegistryKey = "SOFTWARE\\Interwoven\\Worksite\\8.0\\FileSite",
                RegistryValue = "Refresh Folders From Integrations",
                GreenValue = "2",
                YellowValue = "0",
                RedValue = "-1"
            };

            // Exact-value helper with the selected view; unlike the range checks, values such as 1
            // or 3 are compared by equality against the reference values only.
            return LocalMachineUInt32ValueCheck(healthCheck, registryView);
        }

        /// <summary>
        /// Rates the machine-wide "Refresh Current Folder Only" value as an exact integer, with 1
        /// Green and 0 Yellow, read through the selected registry view.
        /// </summary>
        internal static HealthCheck CheckRefreshCurrentFolderOnly(Bitness bitness)
        {
            RegistryView registryView = bitness == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;

            var healthCheck = new HealthCheck()
            {
                Summary = "Controls what containers are refreshed when performing folder operations.",
                Description = "By Default, when a WorkSite folder is moved from within FileSite, FileSite checks for other instances of the folder in the folder hierarchy to refresh the folder tree. This can add to the overhead time required to move a folder. To speed up folder move operations, an optimization has been provided in FileSite, which causes only the selected instance of the moved folder to be refreshed in the Outlook interface. If this option is enabled, the user may need to manually refresh other expanded folders in the Outlook folder" +
                " tree for the results of the move operation to be apparent.",
                Type = HealthCheckType.Registry,
                TechNote = "12015-3199",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/208108898-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKLM",
                RegistryKey = "SOFTWARE\\Interwoven\\Worksite\\Client\\FileSite",
                CustomRegistryKey = "SOFTWARE\\Interwoven\\Worksite\\8.0\\FileSite",
                RegistryValue = "Refresh Current Folder Only",
                GreenValue = "1",
                YellowValue = "0",
                RedValue = "-1"
            };

            // Same local-machine exact-value helper and view handling as the other FileSite
            // refresh checks.
            return LocalMachineUInt32ValueCheck(healthCheck, registryView);
        }

        /// <summary>
        /// Rates RefreshAllFolderContentsAfterDragandDrop on the machine as an exact integer. Here
        /// 0 is Green and 1 Yellow, the reverse of CheckRefreshCurrentFolderOnly.
        /// </summary>
        internal static HealthCheck CheckRefreshAllFolderContentsAfterDragandDrop(Bitness bitness)
        {
            RegistryView registryView = bitness == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;

            var healthCheck = new HealthCheck()
            {
                Summary = "Controls what content is refreshed when performing a folder drag and drop.",
                Description = "By default FileSite refreshes all folder contents after a drag and drop of e-mails to a folder. This can cause additional overhead when folders with a large number of documents are selected for the drag and drop. By using this registry setting FileSite can be configured to update only newly imported content to the folder on drag and drop without refreshing the entire folder contents.",
                Type = HealthCheckType.Registry,
                TechNote = "12015-3198",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/208108888-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKLM",
                RegistryKey = "SOFTWARE\\Interwoven\\Worksite\\Client\\FileSite",
                CustomRegistryKey = "SOFTWARE\\Interwoven\\Worksite\\8.0\\FileSite",
                RegistryValue = "RefreshAllFolderContentsAfterDragandDrop",
                GreenValue = "0",
                YellowValue = "1",
                RedValue = "-1"
            };

            // Same local-machine exact-value helper as the neighbouring FileSite checks, so only
            // the reference values separate their outcomes.
            return LocalMachineUInt32ValueCheck(healthCheck, registryView);
        }

        /// <summary>
        /// Rates the machine-wide EnableCustomOpen value as an exact integer, with 0 Green and 1
        /// Yellow. This method files the result under UnexpectedBehavior instead of Performance.
        /// </summary>
        internal static HealthCheck CheckEnableCustomOpen(Bitness bitness)
        {
            RegistryView registryView = bitness == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;

            var healthCheck = new HealthCheck()
            {
                Summary = "EnableCustomOpen",
                Description = "The EnableCustomOpen registry setting is only intended for use with FileSite versions 8.5 SP3 Update 4 - 9.0 Update 4. EnableCustomOpen controls whether FileSite uses Outlook Simple Mapi to open emails filed in daldaTia Work. When running 8.5 SP3 Update 4, 9.0 Update 4, or any versions in between, we recommend setting the value to 1 to resolve a defect that affected these versions of the application. When running any other version of FileSite, delete this registry setting as it causes problems in Microsoft Outlook such as" +
                " failing to validate external email addresses.",
                Type = HealthCheckType.Registry,
                TechNote = "12015-3192",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/208808287-healthcheck",
                Category = HealthCheckCategory.UnexpectedBehavior,
                RegistryHive = "HKLM",
                RegistryKey = "SOFTWARE\\Interwoven\\Worksite\\Client\\FileSite",
                CustomRegistryKey = "SOFTWARE\\Interwoven\\Worksite\\8.0\\FileSite",
                RegistryValue = "EnableCustomOpen",
                GreenValue = "0",
                YellowValue = "1",
                RedValue = "-1"
            };

            // The same value rates alike whatever client build is installed, because no version
            // input reaches this method; only the registry view varies.
            return LocalMachineUInt32ValueCheck(healthCheck, registryView);
        }
    }
}
