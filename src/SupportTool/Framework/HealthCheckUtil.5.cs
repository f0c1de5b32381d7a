/*
 * Builds health-check records for the desktop add-in's Office integration and its settings: each
 * method fills a new HealthCheck with display text, a category, the setting name and
 * Green/Yellow/Red reference strings, and then a status is attached. Registry-based checks build
 * the key path from the Office major version or from the requested bitness. They pass the record
 * to CurrentUserUInt32ValueCheck or LocalMachineUInt32ValueCheck and return whatever that helper
 * gives back. The two load-behavior checks try three locations in a fixed order: the per-user
 * hive, then a ClickToRun mirror under the machine hive, then the plain machine key.
 * Configuration-file and option checks receive a value the caller has already read and set Status
 * themselves by comparing it with the reference strings.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using SupportToolLib;
using SupportToolLib.Models;
using SupportToolLib.Models.v2;

namespace SupportTool.Framework
{
    /// <summary>
    /// HealthCheckUtil class contains the various health check methods that are part of the health check process.
    /// </summary>
    internal static partial class HealthCheckUtil
    {
        /// <summary>
        /// CheckWork10PowerPointLoadBehavior.
        /// NOTE: A recommendation is being made that PowerPoint should be loading our agent.
        ///       The recommendation is based on the user usage of Excel and Word.  
        ///       For example: if they only usge Excel & Word, then we should not be checking 
        ///       to ensure the PowerPoint load behavior is set correctly.  
        ///       However, there was already 3 way communication
        ///       between Work Web, the Agent, and the Add-In loader. All three applications needed to
        ///       be up and running to set the prefrences.  This was the main design.  
        ///       In Version 10.2, the design was changed to allow Office Integration without the need
        ///       for Work Web.  This means the user could use Excel & Work and save preferences, so the
        ///      recommendation is to always have PowerPoint integration operational since
        ///      it might be required for Excel & Word Preferences in the future.
        /// </summary>
        /// <returns> SupportToolLib.Models.v2.HealthCheck </returns>
        internal static HealthCheck CheckWork10PowerPointLoadBehavior(Bitness bitness)
        {
            // Any bitness other than x86 selects the 64-bit view, and the view is used only for
            // the machine-hive lookups below; the per-user lookup is called without it.
            RegistryView registryView = (bitness == Bitness.x86) ? RegistryView.Registry32 : RegistryView.Registry64;
            // RegistryKey and CustomRegistryKey start out identical, and only CustomRegistryKey
            // may be rewritten below. RegistryKey therefore keeps the plain relative path, while
            // CustomRegistryKey ends up naming the location that was actually checked.
            // RegistryHive starts as HKLM and changes only when the per-user value exists.
            HealthCheck health = new HealthCheck
            {
                Summary = "Microsoft PowerPoint LoadBehavior option for add-ins",
                Description = "The LoadBehavior registry setting is a Microsoft configuration option that controls whether an application add-in loads on startup of Microsoft PowerPoint. We recommend setting LoadBehavior to a value of 3, so Microsoft PowerPoint automatically loads the daldaTia Work add-in on startup. Setting LoadBehavior to a value other than 3 might result in the daldaTia Work integration not loading and users losing functionality such as documents not automatically checking back in to daldaTia Work.",
                Type = HealthCheckType.Registry,
                TechNote = "42019-4850",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360021990473-healthcheck",
                Category = HealthCheckCategory.Checkin,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Microsoft\Office\PowerPoint\Addins\daldaTia.PowerPointVstoAddIn.15",
                CustomRegistryKey = @"SOFTWARE\Microsoft\Office\PowerPoint\Addins\daldaTia.PowerPointVstoAddIn.15",
                RegistryValue = "LoadBehavior",
                GreenValue = "3",
                YellowValue = "-1",
                RedValue = "-1"
            };

            // A per-user value takes precedence: when it exists under the current user's hive at
            // the same relative path, neither machine location is consulted and the record is
            // relabelled HKCU before being passed on. Moving this test after the machine tests
            // would let a machine-wide value hide a per-user override.
            if (RegKeyUtil.HKCUValueExists(health.CustomRegistryKey, health.RegistryValue))
            {
                health.RegistryHive = "HKCU";
                return CurrentUserUInt32ValueCheck(health);
            }

            // The second choice is the ClickToRun mirror, formed by putting the ClickToRun
            // REGISTRY\MACHINE prefix in front of the add-in key and testing for the value in the
            // selected view.
            if (RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\" + health.CustomRegistryKey, health.RegistryValue, registryView))
            {
                // The prefix is written into CustomRegistryKey only after the existence test
                // succeeds, so the final fallback below still receives the unprefixed key.
                health.CustomRegistryKey = @"SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\" + health.CustomRegistryKey;
                return LocalMachineUInt32ValueCheck(health, registryView);
            }

            // The plain machine key is passed on without its own existence test, and the helper's
            // result is returned as is, whether or not the value is present there.
            return LocalMachineUInt32ValueCheck(health, registryView);
        }

        /// <summary>
        /// Runs the same three-step lookup as the PowerPoint load-behavior check on this method's
        /// add-in key: per-user hive first, then the ClickToRun mirror in the chosen view, then the
        /// plain machine key.
        /// </summary>
        internal static HealthCheck CheckWork10EMLoadBehavior(Bitness bitness)
        {
            // Only x86 maps to the 32-bit view; every other Bitness reads the 64-bit view.
            RegistryView registryView = (bitness == Bitness.x86) ? RegistryView.Registry32 : RegistryView.Registry64;
            // As in the PowerPoint variant, RegistryKey stays the plain path, and
            // CustomRegistryKey and RegistryHive are rewritten to match where the value was found.
            HealthCheck health = new HealthCheck
            {
                Summary = "Microsoft Outlook LoadBehavior option for add-ins",
                Description = "The LoadBehavior registry setting is a Microsoft configuration option that controls whether an application add-in loads on startup of Microsoft Outlook. We recommend setting LoadBehavior to a value of 3, so Microsoft Outlook automatically loads the daldaTia Work add-in on startup. Setting LoadBehavior to a value other than 3 might result in the daldaTia Work integration not loading and users losing functionality such as documents not automatically checking back in to daldaTia Work.",
                Type = HealthCheckType.Registry,
                TechNote = "42019-4850",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360021990473-healthcheck",
                Category = HealthCheckCategory.Checkin,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Microsoft\Office\Outlook\Addins\daldaTia.Outlook.VstoAddIn.15",
                CustomRegistryKey = @"SOFTWARE\Microsoft\Office\Outlook\Addins\daldaTia.Outlook.VstoAddIn.15",
                RegistryValue = "LoadBehavior",
                GreenValue = "3",
                YellowValue = "-1",
                RedValue = "-1"
            };

            // If a per-user value exists, it decides the result and the machine hive is never
            // read.
            if (RegKeyUtil.HKCUValueExists(health.CustomRegistryKey, health.RegistryValue))
            {
                health.RegistryHive = "HKCU";
                return CurrentUserUInt32ValueCheck(health);
            }

            // The existence test uses the prefixed path, but the record still holds the unprefixed
            // one until the test passes.
            if (RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\" + health.CustomRegistryKey, health.RegistryValue, registryView))
            {
                // CustomRegistryKey now names the ClickToRun location, so the helper reads from
                // there.
                health.CustomRegistryKey = @"SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\" + health.CustomRegistryKey;
                return LocalMachineUInt32ValueCheck(health, registryView);
            }

            // This fallback is reached when neither earlier test found the value, and it reads the
            // plain machine key unconditionally.
            return LocalMachineUInt32ValueCheck(health, registryView);
        }

        /// <summary>
        /// Reads only the current user's hive, under a path that depends on the Office major
        /// version, so the result covers that user's Resiliency list for that one version. The
        /// value name checked is the add-in identifier itself rather than a fixed setting name.
        /// </summary>
        internal static HealthCheck CheckWork10WordDoNotDisable()
        {
            // The version text is joined with ".0" to form the key segment; for example, a version
            // of "16" gives Office\16.0\Word\Resiliency\DoNotDisableAddinList.
            string officeVersion = WorkSiteUtil.GetOfficeMajorVersion();
            // The record is built without CurrentValue or Status and is returned exactly as
            // CurrentUserUInt32ValueCheck gives it back.
            return CurrentUserUInt32ValueCheck(new HealthCheck
            {
                Summary = "Microsoft Word DoNotDisableAddinList option for add-ins",
                Description = "Microsoft Word disables third-party add-ins for a variety of reasons. If Word disables the daldaTia Work add-in, a user's document will fail to automatically check back in to daldaTia Work when the user closes the document or exits the application. The DoNotDisableAddinList registry setting prevents Word from disabling the daldaTia Work add-in. See technote 32017-3543 for configuration instructions.",
                Type = HealthCheckType.Registry,
                TechNote = "32017-3543",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/115006207107-healthcheck",
                Category = HealthCheckCategory.Checkin,
                RegistryHive = "HKCU",
                RegistryKey = @"SOFTWARE\Microsoft\Office\" + officeVersion + ".0\\Word\\Resiliency\\DoNotDisableAddinList",
                CustomRegistryKey = @"SOFTWARE\Microsoft\Office\" + officeVersion + ".0\\Word\\Resiliency\\DoNotDisableAddinList",
                RegistryValue = "daldaTia.WordVstoAddIn.15",
                GreenValue = "1",
                YellowValue = "0",
                RedValue = "-1"
            });
        }

        /// <summary>
        /// Works the same way as the Word check, using the Excel Resiliency key and the Excel
        /// add-in identifier as the value name.
        /// </summary>
        internal static HealthCheck CheckWork10ExcelDoNotDisable()
        {
            // The version is read on every call, so the key follows whatever major version
            // GetOfficeMajorVersion reports at that moment.
            string officeVersion = WorkSiteUtil.GetOfficeMajorVersion();
            return CurrentUserUInt32ValueCheck(new HealthCheck
            {
                Summary = "Microsoft Excel DoNotDisableAddinList option for add-ins",
                Description = "Microsoft Excel disables third-party add-ins for a variety of reasons. If Excel disables the daldaTia Work add-in, a user's document will fail to automatically check back in to daldaTia Work when the user closes the document or exits the application. The DoNotDisableAddinList registry setting prevents Excel from disabling the daldaTia Work add-in. See technote 32017-3543 for configuration instructions.",
                Type = HealthCheckType.Registry,
                TechNote = "32017-3543",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/115006207107-healthcheck",
                Category = HealthCheckCategory.Checkin,
                RegistryHive = "HKCU",
                RegistryKey = @"SOFTWARE\Microsoft\Office\" + officeVersion + ".0\\Excel\\Resiliency\\DoNotDisableAddinList",
                CustomRegistryKey = @"SOFTWARE\Microsoft\Office\" + officeVersion + ".0\\Excel\\Resiliency\\DoNotDisableAddinList",
                RegistryValue = "daldaTia.ExcelVstoAddIn.15",
                GreenValue = "1",
                YellowValue = "0",
                RedValue = "-1"
            });
        }

        /// <summary>
        /// Works the same way as the Word check, using the PowerPoint Resiliency key and the
        /// PowerPoint add-in identifier as the value name.
        /// </summary>
        internal static HealthCheck CheckWork10PowerPointDoNotDisable()
        {
            // The key segment is the version text followed by ".0", as in the other Resiliency
            // checks.
            string officeVersion = WorkSiteUtil.GetOfficeMajorVersion();
            return CurrentUserUInt32ValueCheck(new HealthCheck
            {
                Summary = "Microsoft PowerPoint DoNotDisableAddinList option for add-ins",
                Description = "Microsoft PowerPoint disables third-party add-ins for a variety of reasons. If PowerPoint disables the daldaTia Work add-in, a user's document will fail to automatically check back in to daldaTia Work when the user closes the document or exits the application. The DoNotDisableAddinList registry setting prevents PowerPoint from disabling the daldaTia Work add-in. See technote 32017-3543 for configuration instructions.",
                Type = HealthCheckType.Registry,
                TechNote = "32017-3543",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/115006207107-healthcheck",
                Category = HealthCheckCategory.Checkin,
                RegistryHive = "HKCU",
                RegistryKey = @"SOFTWARE\Microsoft\Office\" + officeVersion + ".0\\PowerPoint\\Resiliency\\DoNotDisableAddinList",
                CustomRegistryKey = @"SOFTWARE\Microsoft\Office\" + officeVersion + ".0\\PowerPoint\\Resiliency\\DoNotDisableAddinList",
                RegistryValue = "daldaTia.PowerPointVstoAddIn.15",
                GreenValue = "1",
                YellowValue = "0",
                RedValue = "-1"
            });
        }

        /// <summary>
        /// Works the same way as the other Resiliency checks, using the Outlook key and the Outlook
        /// add-in identifier. Its Category is still Checkin, even though its description speaks of
        /// email-management functionality.
        /// </summary>
        internal static HealthCheck CheckWork10EMDoNotDisable()
        {
            string officeVersion = WorkSiteUtil.GetOfficeMajorVersion();
            return CurrentUserUInt32ValueCheck(new HealthCheck
            {
                Summary = "Microsoft Outlook DoNotDisableAddinList option for add-ins",
                Description = "Microsoft Outlook disables third-party add-ins for a variety of reasons. If Outlook disables the daldaTia Work Email Management (EM) add-in, a user will experience limited EM functionality. The DoNotDisableAddinList registry setting prevents Outlook from disabling the daldaTia Work add-in. See technote 32017-3543 for configuration instructions.",
                Type = HealthCheckType.Registry,
                TechNote = "32017-3543",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/115006207107-healthcheck",
                Category = HealthCheckCategory.Checkin,
                RegistryHive = "HKCU",
                RegistryKey = @"SOFTWARE\Microsoft\Office\" + officeVersion + ".0\\Outlook\\Resiliency\\DoNotDisableAddinList",
                CustomRegistryKey = @"SOFTWARE\Microsoft\Office\" + officeVersion + ".0\\Outlook\\Resiliency\\DoNotDisableAddinList",
                RegistryValue = "daldaTia.Outlook.VstoAddIn.15",
                GreenValue = "1",
                YellowValue = "0",
                RedValue = "-1"
            });
        }


        /// <summary>
        /// value is a paint_cycle_count figure supplied by the caller. This method only rates it,
        /// and the numeric bands apply only while cached mode is reported as Disabled.
        /// </summary>
        internal static HealthCheck CheckWork10PaintCycleCount(int value)
        {
            // OutlookCachedMode returns text, and only the exact, case-sensitive string "Disabled"
            // switches on the numeric bands below.
            string isCachedMode = WorkSiteUtil.OutlookCachedMode();
            // Type is ConfigFile, so RegistryValue holds the configuration setting's name, not a
            // registry entry. The three reference strings also serve as the band limits parsed
            // below.
            HealthCheck health = new HealthCheck
            {
                Summary = "How to set the maximum time allowed for painting daldaTia Work linked folder icons on startup of Microsoft Outlook",
                Description = "In daldaTia Work 10 Desktop for Windows, Email Management (EM) paints, or loads, the icons for linked email filing folders during the Microsoft Outlook startup process. These icons found in the Microsoft Outlook tree indicate mailbox folders linked to daldaTia Work.<br /><br />If a mailbox contains a large number of linked folders, the Outlook startup process might be slow. This is especially the case when using Exchange Online mode, (Cached Exchange mode is quicker).<br /><br />EM has two settings available to control the painting behavior for a set duration of time: paint_cycle_count and paint_interval.",
                Type = HealthCheckType.ConfigFile,
                TechNote = "82019-4866",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360033924794-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryValue = "paint_cycle_count",
                GreenValue = "0",
                YellowValue = "3",
                RedValue = "4",
                CurrentValue = value.ToString()
            };

            // With cached mode "Disabled", a value of 0 or below is Green, 1 to 3 is Yellow, and 4
            // or more is Red; for example, 2 gives Yellow and 10 gives Red. Any other cached-mode
            // text, including null, reaches the final else and is Green whatever the value. The
            // limits are parsed from the string fields on each comparison, so editing GreenValue,
            // YellowValue or RedValue moves the bands, and non-numeric text there makes int.Parse
            // throw.
            if (isCachedMode == "Disabled" && value <= int.Parse(health.GreenValue))
                health.Status = HealthCheckStatus.Green;
            else if (isCachedMode == "Disabled" && value > int.Parse(health.GreenValue) && value <= int.Parse(health.YellowValue))
                health.Status = HealthCheckStatus.Yellow;
            else if (isCachedMode == "Disabled" && value >= int.Parse(health.RedValue))
                health.Status = HealthCheckStatus.Red;
            else
                health.Status = HealthCheckStatus.Green;

            return health;
        }

        /// <summary>
        /// Both 0 and 1 are rated Yellow, so GreenValue is used here only as a comparison constant
        /// and does not mean a green outcome. Any other integer, such as 2 or -1, is Green.
        /// </summary>
        internal static HealthCheck CheckWork10LoginOnStartup(int value)
        {
            // CurrentValue is the argument's decimal text, for example "1", and RegistryValue
            // carries the option's name.
            HealthCheck health = new HealthCheck
            {
                Summary = "Unexpected Microsoft Outlook behaviors due to LoginOnStartup setting",
                Description = "Depending on the value configured for the LoginOnStartup option available in Work Desktop for Windows, users might experience one of the following unexpected behaviors in Outlook: slowness when opening Outlook, or emails appear to not open in Outlook.",
                Type = HealthCheckType.NoRecommendation,
                TechNote = "82019-4873",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360035630354-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryValue = "LoginOnStartup",
                GreenValue = "0",
                YellowValue = "1",
                RedValue = "-1",
                CurrentValue = value.ToString()
            };

            if (value == int.Parse(health.GreenValue) || value == int.Parse(health.YellowValue))
                health.Status = HealthCheckStatus.Yellow;
            else
                health.Status = HealthCheckStatus.Green;

            return health;
        }

        /// <summary>
        /// value must not be null, because ToLower is called on it while the record is initialised;
        /// the lowercased text is what gets stored and compared. For example, "False" gives Green,
        /// "TRUE" gives Yellow, "other" gives Red, and "0" or an empty string reaches the final
        /// else and gives Green.
        /// </summary>
        internal static HealthCheck CheckWork10ProcessMappedFoldersOnStartup(string value)
        {
            // RedValue is the literal text "other", so only that exact lowercased string rates
            // Red; any other unrecognised text rates Green.
            HealthCheck health = new HealthCheck
            {
                Summary = "Process linked email filing folders on startup of Work Desktop for Windows",
                Description = "If users experience a delay on startup of Microsoft Outlook, we recommend setting ProcessMappedFolderOnStartup to a value of 0.",
                Type = HealthCheckType.ConfigFile,
                TechNote = "92019-4883",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360035630674-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryValue = "ProcessMappedFoldersOnStartup",
                GreenValue = "false",
                YellowValue = "true",
                RedValue = "other",
                CurrentValue = value.ToLower()
            };

            // The comparisons use the lowercased CurrentValue, so "True" rates as "true" does.
            if (health.CurrentValue == health.GreenValue)
                health.Status = HealthCheckStatus.Green;
            else if (health.CurrentValue == health.YellowValue)
                health.Status = HealthCheckStatus.Yellow;
            else if (health.CurrentValue == health.RedValue)
                health.Status = HealthCheckStatus.Red;
            else
                health.Status = HealthCheckStatus.Green;

            return health;
        }


        /// <summary>
        /// Status comes from exact matches: 1 is Green, 0 is Yellow and -1 is Red. Any other
        /// integer, such as 2 or -5, falls to the final else and is Yellow, so Red is reached only
        /// by -1.
        /// </summary>
        internal static HealthCheck CheckWork10DisableDefaultSuggestion(int value)
        {
            // The configuration file named in Description is only text; the integer to rate is
            // supplied by the caller.
            HealthCheck health = new HealthCheck
            {
                Summary = "daldaTia filing suggestions may impact Microsoft Outlook performance",
                Description = "If users experience performance issues while opening or selecting an email in Microsoft Outlook, we recommend setting the DisableDefaultSuggestion to a value of 1 in the Work Desktop for Windows imEMM.config configuration file.",
                Type = HealthCheckType.ConfigFile,
                TechNote = "92019-4880",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360036136773-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryValue = "DisableDefaultSuggestion",
                GreenValue = "1",
                YellowValue = "0",
                RedValue = "-1",
                CurrentValue = value.ToString()
            };

            if (value == int.Parse(health.GreenValue))
                health.Status = HealthCheckStatus.Green;
            else if (value == int.Parse(health.YellowValue))
                health.Status = HealthCheckStatus.Yellow;
            else if (value == int.Parse(health.RedValue))
                health.Status = HealthCheckStatus.Red;
            else
                health.Status = HealthCheckStatus.Yellow;

            return health;
        }

        /// <summary>
        /// Checks the per-user KeepUnsavedChanges value under the Word Options key for the current
        /// Office major version. Here RedValue is "0" and YellowValue "-1", the reverse of the
        /// Resiliency checks' layout.
        /// </summary>
        internal static HealthCheck CheckWork10WordAutoRecovery()
        {
            string officeVersion = WorkSiteUtil.GetOfficeMajorVersion();

            // The result is whatever CurrentUserUInt32ValueCheck returns for this record; no
            // Status is set here.
            return CurrentUserUInt32ValueCheck(new HealthCheck
            {
                Summary = "Microsoft Word's AutoRecover Feature in daldaTia Work Desktop for Windows",
                Description = "The AutoRecover feature available in Microsoft Word has an option to automatically keep the last version of an unsaved document even if a user chooses not save it: Keep the last AutoRecovered version if I close without saving. This is a fail-safe in case a user unintentionally chooses not to save a document.<br /><br />If the Keep the last AutoRecovered version if I close without saving option is enabled in Microsoft Word (option is enabled by default), and a user tries to close a modified daldaTia Work document without saving it, daldaTia Work Desktop for Windows checks if an auto recovered file exists and displays a message informing them that if they choose not to save, they can use the Microsoft AutoRecover feature to get a temporary copy of the file.",
                Type = HealthCheckType.Registry,
                TechNote = "82019-4865",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360033924714-healthcheck",
                Category = HealthCheckCategory.Checkin,
                RegistryHive = "HKCU",
                RegistryKey = @"SOFTWARE\Microsoft\Office\" + officeVersion + ".0\\Word\\Options",
                CustomRegistryKey = @"SOFTWARE\Microsoft\Office\" + officeVersion + ".0\\Word\\Options",
                RegistryValue = "KeepUnsavedChanges",
                GreenValue = "1",
                YellowValue = "-1",
                RedValue = "0"
            });
        }

        /// <summary>
        /// Works the same way as the Word AutoRecover check, against the Excel Options key.
        /// </summary>
        internal static HealthCheck CheckWork10ExcelAutoRecovery()
        {
            string officeVersion = WorkSiteUtil.GetOfficeMajorVersion();

            // The reference strings match the Word variant, so both are rated against the same
            // values.
            return CurrentUserUInt32ValueCheck(new HealthCheck
            {
                Summary = "Microsoft Excel's AutoRecover Feature in daldaTia Work Desktop for Windows",
                Description = "The AutoRecover feature available in Microsoft Excel has an option to automatically keep the last version of an unsaved document even if a user chooses not save it: Keep the last AutoRecovered version if I close without saving. This is a fail-safe in case a user unintentionally chooses not to save a document.<br /><br />If the Keep the last AutoRecovered version if I close without saving option is enabled in Microsoft Excel (option is enabled by default), and a user tries to close a modified daldaTia Work document without saving it, daldaTia Work Desktop for Windows checks if an auto recovered file exists and displays a message informing them that if they choose not to save, they can use the Microsoft AutoRecover feature to get a temporary copy of the file.",
                Type = HealthCheckType.Registry,
                TechNote = "82019-4865",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360033924714-healthcheck",
                Category = HealthCheckCategory.Checkin,
                RegistryHive = "HKCU",
                RegistryKey = @"SOFTWARE\Microsoft\Office\" + officeVersion + ".0\\Excel\\Options",
                CustomRegistryKey = @"SOFTWARE\Microsoft\Office\" + officeVersion + ".0\\Excel\\Options",
                RegistryValue = "KeepUnsavedChanges",
                GreenValue = "1",
                YellowValue = "-1",
                RedValue = "0"
            });
        }

        /// <summary>
        /// Works the same way as the Word AutoRecover check, against the PowerPoint Options key.
        /// The key is spelled "Powerpoint", and because Windows registry key names are
        /// case-insensitive it reaches the same key as "PowerPoint".
        /// </summary>
        internal static HealthCheck CheckWork10PowerPointAutoRecovery()
        {
            string officeVersion = WorkSiteUtil.GetOfficeMajorVersion();

            // The record's text and reference strings follow the Word and Excel variants; only the
            // key path and wording differ.
            return CurrentUserUInt32ValueCheck(new HealthCheck
            {
                Summary = "Microsoft Powerpoint's AutoRecover Feature in daldaTia Work Desktop for Windows",
                Description = "The AutoRecover feature available in Microsoft Powerpoint has an option to automatically keep the last version of an unsaved document even if a user chooses not save it: Keep the last AutoRecovered version if I close without saving. This is a fail-safe in case a user unintentionally chooses not to save a document.<br /><br />If the Keep the last AutoRecovered version if I close without saving option is enabled in Microsoft PowerPoint (option is enabled by default), and a user tries to close a modified daldaTia Work document without saving it, daldaTia Work Desktop for Windows checks if an auto recovered file exists and displays a message informing them that if they choose not to save, they can use the Microsoft AutoRecover feature to get a temporary copy of the file.",
                Type = HealthCheckType.Registry,
                TechNote = "82019-4865",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360033924714-healthcheck",
                Category = HealthCheckCategory.Checkin,
                RegistryHive = "HKCU",
                RegistryKey = @"SOFTWARE\Microsoft\Office\" + officeVersion + ".0\\Powerpoint\\Options",
                CustomRegistryKey = @"SOFTWARE\Microsoft\Office\" + officeVersion + ".0\\Powerpoint\\Options",
                RegistryValue = "KeepUnsavedChanges",
                GreenValue = "1",
                YellowValue = "-1",
                RedValue = "0"
            });
        }

        /// <summary>
        /// Red only when auto update is off and the menu option text is exactly "n"
        /// (case-sensitive). Every other combination is Green, including any value with auto update
        /// on, and "N", "y" or null with auto update off.
        /// </summary>
        internal static HealthCheck CheckHideAgentAutoUpdateMenu(bool isAutoUpdateEnabled, string hideAgentAutoUpdateMenu)
        {
            // CurrentValue keeps the menu option text unchanged. The auto-update flag is used in
            // the decision but is not recorded in the record.
            HealthCheck health = new HealthCheck
            {
                Summary = "Turning off daldaTia Work Auto Updates requires two configuration settings",
                Description = "To disable the Auto Updates feature in daldaTia Work Desktop for Windows, you must configure the required value for both of the following settings: the autoUpdateEnabled option in the UpdateManagerConfiguration.xml file, and the HideAgentAutoUpdateMenu option in the iwWorkOptions.xml file.",
                Type = HealthCheckType.ConfigFile,
                TechNote = "102019-4898",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360040450933-healthcheck",
                Category = HealthCheckCategory.MissingFunctionality,
                RegistryValue = "HideAgentAutoUpdateMenu",
                GreenValue = "y",
                YellowValue = "N/A",
                RedValue = "n",
                CurrentValue = hideAgentAutoUpdateMenu
            };

            if (isAutoUpdateEnabled == false && (health.CurrentValue == health.RedValue))
                health.Status = HealthCheckStatus.Red;
            else
                health.Status = HealthCheckStatus.Green;

            return health;
        }

        /// <summary>
        /// A true flag is Green and a false flag is Yellow; the RedValue "N/A" is never produced.
        /// </summary>
        internal static HealthCheck CheckIsAutoUpdateEnabled(bool isAutoUpdateEnabled)
        {
            // CurrentValue comes from bool.ToString, which gives "True" or "False" with a capital
            // letter.
            HealthCheck health = new HealthCheck
            {
                Summary = "daldaTia Work Auto Updates feature",
                Description = "daldaTia Work Desktop for Windows 10.2 and later includes the daldaTia Auto Updates feature, which automatically checks for and installs new versions of the application as they become available. We recommend using daldaTia Auto Updates to ensure that you always have the latest application enhancements including new features and resolutions for known issues.",
                Type = HealthCheckType.ConfigFile,
                TechNote = "102019-4898",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360040450933-healthcheck",
                Category = HealthCheckCategory.MissingFunctionality,
                RegistryValue = "autoUpdateEnabled",
                GreenValue = "true",
                YellowValue = "false",
                RedValue = "N/A",
                CurrentValue = isAutoUpdateEnabled.ToString()
            };

            // The status is decided from the bool itself, not by comparing CurrentValue with
            // GreenValue or YellowValue.
            if (isAutoUpdateEnabled == true)
                health.Status = HealthCheckStatus.Green;
            else
                health.Status = HealthCheckStatus.Yellow;

            return health;
        }


        /// <summary>
        /// Yellow when the browser list is null, empty or whitespace, or when it is exactly "edge"
        /// (case-sensitive, untrimmed). Any other non-blank text, for example "chrome,edge" or
        /// "Edge", is Green.
        /// </summary>
        internal static HealthCheck CheckiwAllowIWLCallsFromSpecifiedBrowsers(string browsers)
        {
            // GreenValue and RedValue are "N/A" placeholders; only YellowValue takes part in the
            // comparison below.
            HealthCheck health = new HealthCheck
            {
                Summary = "How to allow the daldaTia Work web application to communicate with Work Desktop for Windows",
                Description = "When using the daldaTia Work web application in conjunction with the daldaTia Work Desktop for Windows desktop application, the iwAllowIWLCallsFromSpecifiedBrowsers option allows the two applications to communicate—providing you with additional functionality.",
                Type = HealthCheckType.NoRecommendation,
                TechNote = "92019-4882",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360043214934-healthcheck",
                Category = HealthCheckCategory.UnexpectedBehavior,
                RegistryValue = "iwAllowIWLCallsFromSpecifiedBrowsers",
                GreenValue = "N/A",
                YellowValue = "edge",
                RedValue = "N/A",
                CurrentValue = browsers
            };

            if (string.IsNullOrWhiteSpace(browsers) || health.CurrentValue == health.YellowValue)
                health.Status = HealthCheckStatus.Yellow;
            else
                health.Status = HealthCheckStatus.Green;

            return health;
        }

        /// <summary>
        /// A true argument rates Red and false rates Green. The numeric reference strings are not
        /// compared, and CurrentValue records "True" or "False".
        /// </summary>
        internal static HealthCheck CheckWork10LogLevel(bool value)
        {
            HealthCheck health = new HealthCheck
            {
                Summary = "Verbose logging enabled with Work Desktop for Windows",
                Description = "We recommend turning off verbose logging after troubleshooting an issue in Work Desktop for Windows as it might impact performance when using the application, especially in virtual environments such as Citrix, while opening and closing documents. Turn off verbose logging by changing the <strong>level value</strong> setting in the Work Desktop for windows <strong>LogConfig.xml</strong> file from <strong>DEBUG</strong> to <strong>INFO</strong>.",
                Type = HealthCheckType.NoRecommendation,
                TechNote = "52017-3552",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/115007679247-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryValue = "LogLevel",
                GreenValue = "0",
                YellowValue = "1",
                RedValue = "-1",
                CurrentValue = value.ToString()
            };

            if (value == true)
                health.Status = HealthCheckStatus.Red;
            else
                health.Status = HealthCheckStatus.Green;

            return health;
        }

        /// <summary>
        /// Reads the machine hive only, in the view chosen by bitness; no per-user or ClickToRun
        /// lookup is tried here.
        /// </summary>
        internal static HealthCheck CheckWork10SecuredLocalHost(Bitness bitness)
        {
            RegistryView registryView = (bitness == Bitness.x86) ? RegistryView.Registry32 : RegistryView.Registry64;
            // Both trailing HealthCheckStatus arguments are Yellow. The HonorSrcPortRequest check
            // passes Green and Red in the same positions, so these arguments are per-check
            // settings for the helper.
            return LocalMachineUInt32ValueCheck(
                new HealthCheck
                {
                    Summary = "SecuredLocalHost Registry Setting",
                    Description = @"While using daldaTia Work Web in the Citrix environment, users may received the following error message:<br /><br />""Office Integration Error - daldaTia Work Office integration encountered an error.Please make sure your daldaTia Work Agent is running.""",
                    Type = HealthCheckType.Registry,
                    TechNote = "360049616813",
                    TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360049616813-healthcheck",
                    Category = HealthCheckCategory.MissingFunctionality,
                    RegistryHive = "HKLM",
                    RegistryKey = @"SOFTWARE\daldatia\work\10.0\client\agent",
                    CustomRegistryKey = @"SOFTWARE\daldatia\work\10.0\client\agent",
                    RegistryValue = "SecuredLocalHost",
                    GreenValue = "0",
                    YellowValue = "1",
                    RedValue = "-1"
                }, registryView, HealthCheckStatus.Yellow, HealthCheckStatus.Yellow);
        }

        /// <summary>
        /// Reads a terminal-services agent's key in the machine hive, in the view chosen by
        /// bitness. GreenValue is "2" and RedValue "0", with "-1" as YellowValue.
        /// </summary>
        internal static HealthCheck CheckWork10HonorSrcPortRequest(Bitness bitness)
        {
            RegistryView registryView = (bitness == Bitness.x86) ? RegistryView.Registry32 : RegistryView.Registry64;
            // The trailing statuses passed here are Green then Red, in contrast to the Yellow pair
            // used for SecuredLocalHost.
            return LocalMachineUInt32ValueCheck(
                new HealthCheck
                {
                    Summary = "HonorSrcPortRequest Registry Setting",
                    Description = @"In certain Citrix environments where Palo Alto Networks Terminal Services is used, users may experience issues when opening documents or selecting document edit from Web Client or Outlook Panel. In such instances daldaTia Agent internal loop-back connection is interrupted and all other daldaTia functionalities dependable on daldaTia Work Agent would not work.""",
                    Type = HealthCheckType.Registry,
                    TechNote = "360049616813",
                    TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360049616813-healthcheck",
                    Category = HealthCheckCategory.MissingFunctionality,
                    RegistryHive = "HKLM",
                    RegistryKey = @"SOFTWARE\Palo Alto Networks\TS Agent\Adv",
                    CustomRegistryKey = @"SOFTWARE\Palo Alto Networks\TS Agent\Adv",
                    RegistryValue = "HonorSrcPortRequest",
                    GreenValue = "2",
                    YellowValue = "-1",
                    RedValue = "0"
                }, registryView, HealthCheckStatus.Green, HealthCheckStatus.Red);
        }

        /// <summary>
        /// threshold arrives as text and is stored unchanged as CurrentValue; only its parsed
        /// integer decides the status.
        /// </summary>
        internal static HealthCheck CheckiwPurgeRecentAgeThreshold(string threshold)
        {
            HealthCheck health = new HealthCheck
            {
                Summary = "How to configure the number of days for purging the Recent folder in Work Desktop for Windows",
                Description = "When you open a file from daldaTia Work using the daldaTia Work Desktop for Windows\u00A0application,\u00A0a\u00A0copy\u00A0of\u00A0the\u00A0file\u00A0is\u00A0downloaded\u00A0to\u00A0the\u00A0%AppData%\\Roaming\\daldaTia\\Work\\Recent folder.<br /><br />The purge feature automatically removes file copies from the Recent folder that are older than a configurable number of days, which prevents unnecessarily increasing hard disk space usage and the risk of accidentally deleting files that were taken offline while performing a manual deletion process.<br /><br /><strong>NOTE:</strong><br />System or hidden files, such as, .ini, .prf, and .cmt are not purged.daldaTia files that are checked out, modified offline, or newly created offline are excluded.Purged files are moved to the local recycle bin instead of being permanently deleted.",
                Type = HealthCheckType.NoRecommendation,
                TechNote = "32020-4934",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360057482134-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryValue = "iwPurgeRecentAgeThreshold",
                GreenValue = "30",
                YellowValue = "180",
                RedValue = "365",
                CurrentValue = threshold
            };

            int value;
            // int.TryParse returns false for null, empty, non-numeric or out-of-range text such as
            // "30d" or "99999999999". Such input rates Yellow through the outer else.
            if (int.TryParse(threshold, out value))
            {
                // Up to 30 is Green (including 0 and negatives), 31 to 180 is Yellow, and anything
                // above 180 is Red. For example, 90 gives Yellow, and 200 and 365 both give Red,
                // because the equality test and the final else set the same status.
                if (value <= int.Parse(health.GreenValue))
                    health.Status = HealthCheckStatus.Green;
                else if (value > int.Parse(health.GreenValue) && value <= int.Parse(health.YellowValue))
                    health.Status = HealthCheckStatus.Yellow;
                else if (value == int.Parse(health.RedValue))
                    health.Status = HealthCheckStatus.Red;
                else
                    health.Status = HealthCheckStatus.Red;
            }
            else
                health.Status = HealthCheckStatus.Yellow;

            return health;
        }
    }
}
