/*
 * Runs a set of registry health checks and returns one HealthCheck per setting. Each check fills
 * in the expected green, yellow and red values and the key to look at. It then works out which
 * hive and key actually hold the setting: a per-user override, a policy key, a redirected machine
 * path or a fallback key. Most checks adjust RegistryHive and CustomRegistryKey first and then
 * hand the object to the shared CurrentUser or LocalMachine UInt32 or String value-check helpers.
 * CheckOpenAsReadOnlyTypes and the hasCsar-false and old-version paths of
 * CheckUseNewAdobeAPIAndCSAR set Status themselves instead.
 */
using Microsoft.Win32;
using System;
using SupportToolLib.Models.v2;
using SupportToolLib;

namespace SupportTool.Framework
{
    internal static partial class HealthCheckUtil
    {
        /// <summary>
        /// Grades the read-only-open setting for the given bitness without the shared helpers. It
        /// picks one of two machine keys, reads the string value, and sets Status itself. Only
        /// Green or Red is ever assigned here; YellowValue and RedValue are never consulted.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckOpenAsReadOnlyTypes(SupportToolLib.Models.v2.Bitness bitness)
        {
            // Only Bitness.x64 selects the 64-bit view. Every other Bitness value falls to the
            // 32-bit view, and the same rule is repeated in each method below.
            var registryView = bitness == SupportToolLib.Models.v2.Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;
            var healthcheck = new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "OpenAsReadOnlyTypes",
                Description = "By default, daldaTia Work opens emails as read-only. In some versions of the client, this registry setting was incorrectly placed in the wrong hive which caused emails to be checked out and did not check back in automatically. This check is to ensure the location of the registry key is correct to properly open emails.",
                Type = HealthCheckType.Registry,
                TechNote = "12015-3078",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/208807527-healthcheck",
                Category = HealthCheckCategory.Checkin,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Interwoven\WorkSite\Client\Common\Options",
                CustomRegistryKey = @"SOFTWARE\Interwoven\WorkSite\8.0\Common\Options",
                RegistryValue = "OpenAsReadOnlyTypes",
                GreenValue = "mime",
                YellowValue = "N/A",
                RedValue = "y",
            };

            // Records on the result that machine keys were read through the 32-bit view. For the
            // 64-bit view the property is not touched, so it keeps whatever the object was created
            // with.
            if (registryView == RegistryView.Registry32)
            {
                healthcheck.IsHKLM32bit = true;
            }

            // The lookup starts from CustomRegistryKey. It moves to RegistryKey only under the
            // condition below.
            var registryKey = healthcheck.CustomRegistryKey;
            // The fallback condition holds when the custom key is absent, or when it exists but
            // lacks OpenAsReadOnlyTypes. For example, a custom key present without the value, plus
            // an existing standard key, makes the read come from the standard key.
            if (!RegKeyUtil.HKLMExists(healthcheck.CustomRegistryKey, registryView) || (RegKeyUtil.HKLMExists(healthcheck.CustomRegistryKey, registryView) && !RegKeyUtil.HKLMValueExists(registryKey, healthcheck.RegistryValue, registryView)))
            {
                // If the standard key does not exist either, registryKey stays on the custom key.
                // The value lookup below then fails, and the result is Red.
                if (RegKeyUtil.HKLMExists(healthcheck.RegistryKey, registryView))
                {
                    registryKey = healthcheck.RegistryKey;
                }
            }

            // Existence is checked before reading, so GetLocalMachineString is only called for a
            // value that is present.
            if (RegKeyUtil.HKLMValueExists(registryKey, healthcheck.RegistryValue, registryView))
            {
                // The stored CurrentValue is lowercased. Because GreenValue is already lowercase,
                // "MIME" is read as "mime" and matches.
                healthcheck.CurrentValue = RegKeyUtil.GetLocalMachineString(registryKey, healthcheck.RegistryValue, registryView).ToLower();
                // This is a substring test, not equality. A value such as "mime;eml" is Green,
                // while "y" or any text without "mime" falls to Red.
                if (healthcheck.CurrentValue.ToLower().Contains(healthcheck.GreenValue))
                {
                    healthcheck.Status = HealthCheckStatus.Green;
                }
                else
                {
                    healthcheck.Status = SupportToolLib.Models.v2.HealthCheckStatus.Red;
                }
            }
            else
            {
                // A missing value in the chosen key is Red, and CurrentValue is left unset.
                healthcheck.Status = HealthCheckStatus.Red;
            }

            return healthcheck;
        }
        /// <summary>
        /// Finds which protected-mode setting is in force across five reader versions (DC, 2017,
        /// 2015, 11.0, 10.0). It checks per-user Privileged keys and machine FeatureLockDown policy
        /// keys, then grades the chosen value as a 32-bit integer in the chosen hive.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckAdobeProtectedMode(SupportToolLib.Models.v2.Bitness bitness)
        {
            var registryView = bitness == SupportToolLib.Models.v2.Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;
            var healthcheck = new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "Adobe Protected Mode",
                Description = "Starting with Adobe Acrobat X and XI applications, Adobe includes a feature called Protected Mode that limits an application’s access to the Microsoft Windows registry and file system. This feature is enabled by default and does not provide the registry and file system access required for the daldaTia Work integration to work properly with Adobe Acrobat applications. We recommend turning off, or disabling, Protected Mode in your Adobe application in order to allow users to open documents using the daldaTia Work integration.",
                Type = HealthCheckType.Registry,
                TechNote = "12015-3027",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/208107828-healthcheck",
                Category = HealthCheckCategory.Checkin,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Policies\Adobe\Acrobat Reader\10.0\FeatureLockDown",
                CustomRegistryKey = @"SOFTWARE\Policies\Adobe\Acrobat Reader\10.0\FeatureLockDown",
                RegistryValue = "bProtectedMode",
                GreenValue = "0",
                YellowValue = "-1",
                RedValue = "1",
            };

            //Check HKCU for overrides first
            //Adobe DC
            bool acrobatDCPrivilegedCU = RegKeyUtil.HKCUValueExists(@"SOFTWARE\Adobe\Acrobat Reader\DC\Privileged", healthcheck.RegistryValue);
            // All ten probes run before any branching. Per-user probes take no registry view,
            // while policy probes use the bitness-derived view. Each version's per-user value only
            // counts when that same version has no policy value, because each "CU && !Policy" test
            // lets the policy branch win.
            bool acrobatDCPrivilegedPolicy = RegKeyUtil.HKLMValueExists(@"SOFTWARE\Policies\Adobe\Acrobat Reader\DC\FeatureLockDown", healthcheck.RegistryValue, registryView);
            //17.x
            bool acrobat17_0PrivilegedCU = RegKeyUtil.HKCUValueExists(@"SOFTWARE\Adobe\Acrobat Reader\2017\Privileged", healthcheck.RegistryValue);
            bool acrobat17_0PrivilegedPolicy = RegKeyUtil.HKLMValueExists(@"SOFTWARE\Policies\Adobe\Acrobat Reader\2017\FeatureLockDown", healthcheck.RegistryValue, registryView);
            //15.x
            bool acrobat15_0PrivilegedCU = RegKeyUtil.HKCUValueExists(@"SOFTWARE\Adobe\Acrobat Reader\2015\Privileged", healthcheck.RegistryValue);
            bool acrobat15_0PrivilegedPolicy = RegKeyUtil.HKLMValueExists(@"SOFTWARE\Policies\Adobe\Acrobat Reader\2015\FeatureLockDown", healthcheck.RegistryValue, registryView);
            //11.x
            bool acrobat11_0PrivilegedCU = RegKeyUtil.HKCUValueExists(@"SOFTWARE\Adobe\Acrobat Reader\11.0\Privileged", healthcheck.RegistryValue);
            bool acrobat11_0PrivilegedPolicy = RegKeyUtil.HKLMValueExists(@"SOFTWARE\Policies\Adobe\Acrobat Reader\11.0\FeatureLockDown", healthcheck.RegistryValue, registryView);
            //10.x
            bool acrobat10_0PrivilegedCU = RegKeyUtil.HKCUValueExists(@"SOFTWARE\Adobe\Acrobat Reader\10.0\Privileged", healthcheck.RegistryValue);
            bool acrobat10_0PrivilegedPolicy = RegKeyUtil.HKLMValueExists(@"SOFTWARE\Policies\Adobe\Acrobat Reader\10.0\FeatureLockDown", healthcheck.RegistryValue, registryView);

            // The version blocks run in this order, and later blocks overwrite earlier ones. The
            // DC and 2017 blocks are separate if statements. The 2015, 11.0 and 10.0 blocks form
            // one else-if chain, so at most one of those three applies. A later policy block sets
            // the hive back to "HKLM" with its FeatureLockDown key.
            if (acrobatDCPrivilegedCU && !acrobatDCPrivilegedPolicy)
            {
                // Worked case: the DC per-user value exists, there is no DC policy, and there is a
                // 2015 policy value. This block sets HKCU, but the 2015 policy block later resets
                // the hive to HKLM with the 2015 FeatureLockDown key. The final read is therefore
                // the machine policy.
                healthcheck.RegistryHive = "HKCU";
                healthcheck.CustomRegistryKey = @"SOFTWARE\Adobe\Acrobat Reader\DC\Privileged";
            }
            else if (acrobatDCPrivilegedPolicy)
            {
                // The hive is not set here. This is the first block, so it still holds "HKLM" from
                // the initializer.
                healthcheck.CustomRegistryKey = @"SOFTWARE\Policies\Adobe\Acrobat Reader\DC\FeatureLockDown";
            }

            // This 2017 block is a separate if. It runs regardless of the DC outcome and can
            // overwrite it.
            if (acrobat17_0PrivilegedCU && !acrobat17_0PrivilegedPolicy)
            {
                healthcheck.RegistryHive = "HKCU";
                healthcheck.CustomRegistryKey = @"SOFTWARE\Adobe\Acrobat Reader\2017\Privileged";
            }
            else if (acrobat17_0PrivilegedPolicy)
            {
                healthcheck.RegistryHive = "HKLM";
                healthcheck.CustomRegistryKey = @"SOFTWARE\Policies\Adobe\Acrobat Reader\2017\FeatureLockDown";
            }

            // Worked case for the chain: a 2015 per-user value and a 10.0 policy value both exist,
            // with no 2015 policy. Only the 2015 per-user branch runs, and the 10.0 policy is
            // never reached.
            if (acrobat15_0PrivilegedCU && !acrobat15_0PrivilegedPolicy)
            {
                healthcheck.RegistryHive = "HKCU";
                healthcheck.CustomRegistryKey = @"SOFTWARE\Adobe\Acrobat Reader\2015\Privileged";
            }
            else if (acrobat15_0PrivilegedPolicy)
            {
                healthcheck.RegistryHive = "HKLM";
                healthcheck.CustomRegistryKey = @"SOFTWARE\Policies\Adobe\Acrobat Reader\2015\FeatureLockDown";
            }
            else if (acrobat11_0PrivilegedCU && !acrobat11_0PrivilegedPolicy)
            {
                healthcheck.RegistryHive = "HKCU";
                healthcheck.CustomRegistryKey = @"SOFTWARE\Adobe\Acrobat Reader\11.0\Privileged";
            }
            else if (acrobat11_0PrivilegedPolicy)
            {
                healthcheck.RegistryHive = "HKLM";
                healthcheck.CustomRegistryKey = @"SOFTWARE\Policies\Adobe\Acrobat Reader\11.0\FeatureLockDown";
            }
            else if (acrobat10_0PrivilegedCU && !acrobat10_0PrivilegedPolicy)
            {
                healthcheck.RegistryHive = "HKCU";
                healthcheck.CustomRegistryKey = @"SOFTWARE\Adobe\Acrobat Reader\10.0\Privileged";
            }
            else if (acrobat10_0PrivilegedPolicy)
            {
                healthcheck.RegistryHive = "HKLM";
                // If no probe matched at all, the hive stays "HKLM". CustomRegistryKey also stays
                // as initialized, which is this same 10.0 FeatureLockDown path.
                healthcheck.CustomRegistryKey = @"SOFTWARE\Policies\Adobe\Acrobat Reader\10.0\FeatureLockDown";
            }

            // RegistryHive is "HKCU" when the last block that matched was a per-user one.
            if (healthcheck.RegistryHive == "HKCU")
            {
                // The per-user helper gets no registry view. Both helpers here receive
                // HealthCheckStatus.Red for their extra status arguments, whereas the LoadBehavior
                // checks use the helpers' defaults.
                return CurrentUserUInt32ValueCheck(healthcheck, HealthCheckStatus.Red);
            }
            else
            {
                return LocalMachineUInt32ValueCheck(healthcheck, registryView, HealthCheckStatus.Red, HealthCheckStatus.Red);
            }
        }

        /// <summary>
        /// Grades the Word add-in LoadBehavior as a 32-bit integer, with Green being 3. It searches
        /// in a fixed order: the per-user key first, then the redirected machine path, then the
        /// plain machine key.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck Check9xWordLoadBehavior(SupportToolLib.Models.v2.Bitness bitness)
        {
            var registryView = bitness == SupportToolLib.Models.v2.Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;
            HealthCheck healthcheck = new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "Check to ensure the daldaTia add-ins are enabled in Microsoft Word",
                Description = "The Load Behavior registry setting controls whether the daldaTia Addin is loaded on startup of the Office application. Value '3' will automatically load the add-in and is recommended. If the Load Behavior is not equal to 3, this will result is missing daldaTia integration from the application and documents will not check back in automatically.",
                Type = HealthCheckType.Registry,
                TechNote = "42019-4850",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360021990473-healthcheck",
                Category = HealthCheckCategory.Checkin,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Microsoft\Office\Word\Addins\WorkSiteOffice2007Addins.Connect",
                CustomRegistryKey = @"SOFTWARE\Microsoft\Office\Word\Addins\WorkSiteOffice2007Addins.Connect",
                RegistryValue = "LoadBehavior",
                GreenValue = "3",
                YellowValue = "0",
                RedValue = "1",
            };

            // A per-user value under the same relative path takes precedence. The hive is switched
            // so the per-user helper reads it; HKCUValueExists takes no view, so bitness does not
            // matter here.
            if (SupportToolLib.RegKeyUtil.HKCUValueExists(healthcheck.CustomRegistryKey, healthcheck.RegistryValue))
            {
                healthcheck.RegistryHive = "HKCU";
                return CurrentUserUInt32ValueCheck(healthcheck);
            }
            else
            {
                // The prefix is prepended to the whole relative key. For Word the probed path
                // becomes
                // SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\SOFTWARE\Microsoft\Office\Word\Addins\WorkSiteOffice2007Addins.Connect.
                if (SupportToolLib.RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\" + healthcheck.CustomRegistryKey, healthcheck.RegistryValue, registryView))
                {
                    // CustomRegistryKey is rewritten with exactly the probed path. If the two
                    // concatenations ever diverge, the helper would read a different key from the
                    // one just confirmed.
                    healthcheck.CustomRegistryKey = @"SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\" + healthcheck.CustomRegistryKey;
                    return LocalMachineUInt32ValueCheck(healthcheck, registryView);
                }
                else
                {
                    // The plain machine key is used even when the value is absent there. Grading a
                    // missing value is left to the helper.
                    return LocalMachineUInt32ValueCheck(healthcheck, registryView);
                }
            }
        }

        /// <summary>
        /// Uses the same three-step lookup as the Word check, applied to the Excel Addins key. Only
        /// the key and the yellow and red values (both "-1") differ.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck Check9xExcelLoadBehavior(SupportToolLib.Models.v2.Bitness bitness)
        {
            var registryView = bitness == SupportToolLib.Models.v2.Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;
            HealthCheck healthcheck = new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "Check to ensure the daldaTia add-ins are enabled in Microsoft Excel",
                Description = "The Load Behavior registry setting controls whether the daldaTia Addin is loaded on startup of the Office application. Value '3' will automatically load the add-in and is recommended. If the Load Behavior is not equal to 3, this will result is missing daldaTia integration from the application and documents will not check back in automatically.",
                Type = HealthCheckType.Registry,
                TechNote = "42019-4850",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360021990473-healthcheck",
                Category = HealthCheckCategory.Checkin,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Microsoft\Office\Excel\Addins\WorkSiteOffice2007Addins.Connect",
                CustomRegistryKey = @"SOFTWARE\Microsoft\Office\Excel\Addins\WorkSiteOffice2007Addins.Connect",
                RegistryValue = "LoadBehavior",
                GreenValue = "3",
                YellowValue = "-1",
                RedValue = "-1",
            };

            // The per-user override is checked before any machine path, so a per-user LoadBehavior
            // hides machine settings.
            if (SupportToolLib.RegKeyUtil.HKCUValueExists(healthcheck.CustomRegistryKey, healthcheck.RegistryValue))
            {
                healthcheck.RegistryHive = "HKCU";
                return CurrentUserUInt32ValueCheck(healthcheck);
            }
            else
            {
                // The redirected machine path is tried before the plain one, under the
                // bitness-derived view.
                if (SupportToolLib.RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\" + healthcheck.CustomRegistryKey, healthcheck.RegistryValue, registryView))
                {
                    healthcheck.CustomRegistryKey = @"SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\" + healthcheck.CustomRegistryKey;
                    return LocalMachineUInt32ValueCheck(healthcheck, registryView);
                }
                else
                {
                    return LocalMachineUInt32ValueCheck(healthcheck, registryView);
                }
            }
        }

        /// <summary>
        /// Uses the same three-step LoadBehavior lookup for the PowerPoint Addins key, with Green
        /// being 3.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck Check9xPowerPointLoadBehavior(SupportToolLib.Models.v2.Bitness bitness)
        {
            var registryView = bitness == SupportToolLib.Models.v2.Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;
            HealthCheck healthcheck = new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "Check to ensure the daldaTia add-ins are enabled in Microsoft PowerPoint",
                Description = "The Load Behavior registry setting controls whether the daldaTia Addin is loaded on startup of the Office application. Value '3' will automatically load the add-in and is recommended. If the Load Behavior is not equal to 3, this will result is missing daldaTia integration from the application and documents will not check back in automatically.",
                Type = HealthCheckType.Registry,
                TechNote = "42019-4850",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360021990473-healthcheck",
                Category = HealthCheckCategory.Checkin,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Microsoft\Office\PowerPoint\Addins\WorkSiteOffice2007Addins.Connect",
                CustomRegistryKey = @"SOFTWARE\Microsoft\Office\PowerPoint\Addins\WorkSiteOffice2007Addins.Connect",
                RegistryValue = "LoadBehavior",
                GreenValue = "3",
                YellowValue = "-1",
                RedValue = "-1",
            };

            // The per-user value wins if present, in the same way as the Word and Excel checks.
            if (SupportToolLib.RegKeyUtil.HKCUValueExists(healthcheck.CustomRegistryKey, healthcheck.RegistryValue))
            {
                healthcheck.RegistryHive = "HKCU";
                return CurrentUserUInt32ValueCheck(healthcheck);
            }
            else
            {
                // This is the same prefixed probe and rewrite as in the Word check.
                if (SupportToolLib.RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\" + healthcheck.CustomRegistryKey, healthcheck.RegistryValue, registryView))
                {
                    healthcheck.CustomRegistryKey = @"SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\" + healthcheck.CustomRegistryKey;
                    return LocalMachineUInt32ValueCheck(healthcheck, registryView);
                }
                else
                {
                    return LocalMachineUInt32ValueCheck(healthcheck, registryView);
                }
            }
        }

        /// <summary>
        /// Uses the same three-step LoadBehavior lookup for the Outlook Email Management add-in
        /// key.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck Check9xEMLoadBehavior(SupportToolLib.Models.v2.Bitness bitness)
        {
            var registryView = bitness == SupportToolLib.Models.v2.Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;
            HealthCheck healthcheck = new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "Check to ensure the daldaTia Email Management add-in is enabled in Microsoft Outlook",
                Description = "The Load Behavior registry setting controls whether the daldaTia Addin is loaded on startup of the Office application. Value '3' will automatically load the add-in and is recommended. If the Load Behavior is not equal to 3, this will result is missing daldaTia integration from the application and documents will not check back in automatically.",
                Type = HealthCheckType.Registry,
                TechNote = "42019-4850",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360021990473-healthcheck",
                Category = HealthCheckCategory.Checkin,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Microsoft\Office\Outlook\Addins\WorkSiteEmailManagement.Connect",
                CustomRegistryKey = @"SOFTWARE\Microsoft\Office\Outlook\Addins\WorkSiteEmailManagement.Connect",
                RegistryValue = "LoadBehavior",
                GreenValue = "3",
                YellowValue = "-1",
                RedValue = "-1",
            };

            // The per-user value takes precedence over both machine locations.
            if (SupportToolLib.RegKeyUtil.HKCUValueExists(healthcheck.CustomRegistryKey, healthcheck.RegistryValue))
            {
                healthcheck.RegistryHive = "HKCU";
                return CurrentUserUInt32ValueCheck(healthcheck);
            }
            else
            {
                // The redirected machine path is probed with the same prefix string used in the
                // assignment below.
                if (SupportToolLib.RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\" + healthcheck.CustomRegistryKey, healthcheck.RegistryValue, registryView))
                {
                    healthcheck.CustomRegistryKey = @"SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\" + healthcheck.CustomRegistryKey;
                    return LocalMachineUInt32ValueCheck(healthcheck, registryView);
                }
                else
                {
                    return LocalMachineUInt32ValueCheck(healthcheck, registryView);
                }
            }
        }

        /// <summary>
        /// Uses the same three-step LoadBehavior lookup for the Outlook FileSite add-in key.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckFSLoadBehavior(SupportToolLib.Models.v2.Bitness bitness)
        {
            var registryView = bitness == SupportToolLib.Models.v2.Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;
            HealthCheck healthcheck = new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "Check to ensure the daldaTia FileSite add-in is enabled in Microsoft Outlook",
                Description = "The Load Behavior registry setting controls whether the daldaTia Addin is loaded on startup of the Office application. Value '3' will automatically load the add-in and is recommended. If the Load Behavior is not equal to 3, this will result is missing daldaTia integration from the application and documents will not check back in automatically.",
                Type = HealthCheckType.Registry,
                TechNote = "42019-4850",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360021990473-healthcheck",
                Category = HealthCheckCategory.Checkin,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Microsoft\Office\Outlook\Addins\imFileSite.Connect",
                CustomRegistryKey = @"SOFTWARE\Microsoft\Office\Outlook\Addins\imFileSite.Connect",
                RegistryValue = "LoadBehavior",
                GreenValue = "3",
                YellowValue = "-1",
                RedValue = "-1",
            };

            // The per-user value wins when present; otherwise the two machine paths are tried in
            // order.
            if (SupportToolLib.RegKeyUtil.HKCUValueExists(healthcheck.CustomRegistryKey, healthcheck.RegistryValue))
            {
                healthcheck.RegistryHive = "HKCU";
                return CurrentUserUInt32ValueCheck(healthcheck);
            }
            else
            {
                // The prefix string here must stay identical to the one in the assignment that
                // follows.
                if (SupportToolLib.RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\" + healthcheck.CustomRegistryKey, healthcheck.RegistryValue, registryView))
                {
                    healthcheck.CustomRegistryKey = @"SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\" + healthcheck.CustomRegistryKey;
                    return LocalMachineUInt32ValueCheck(healthcheck, registryView);
                }
                else
                {
                    return LocalMachineUInt32ValueCheck(healthcheck, registryView);
                }
            }
        }

        /// <summary>
        /// Checks the Word Resiliency DoNotDisableAddinList value in the per-user hive only, graded
        /// as a 32-bit integer with Green being 1. No bitness is taken because HKCU reads use no
        /// view.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck Check9xWordDoNotDisable()
        {
            // The version is fetched once and used for both key strings. If it yields 16, the key
            // is SOFTWARE\Microsoft\Office\16.0\Word\Resiliency\DoNotDisableAddinList, since the
            // verbatim "\" and the escaped "\\" each produce a single backslash.
            var officeVersion = WorkSiteUtil.GetOfficeMajorVersion();
            return CurrentUserUInt32ValueCheck(new SupportToolLib.Models.v2.HealthCheck()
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
                RegistryValue = "WorkSiteOffice2007Addins.Connect",
                GreenValue = "1",
                YellowValue = "0",
                RedValue = "-1",
            });
        }

        /// <summary>
        /// Performs the same per-user DoNotDisableAddinList check as for Word, under the Excel
        /// Resiliency key with the same value name.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck Check9xExcelDoNotDisable()
        {
            // The version is concatenated as "<version>.0" into both RegistryKey and
            // CustomRegistryKey.
            var officeVersion = WorkSiteUtil.GetOfficeMajorVersion();
            return CurrentUserUInt32ValueCheck(new SupportToolLib.Models.v2.HealthCheck()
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
                RegistryValue = "WorkSiteOffice2007Addins.Connect",
                GreenValue = "1",
                YellowValue = "0",
                RedValue = "-1",
            });
        }

        /// <summary>
        /// Performs the same per-user DoNotDisableAddinList check under the PowerPoint Resiliency
        /// key.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck Check9xPowerPointDoNotDisable()
        {
            // The version is read each time the check runs; it is not cached between checks.
            var officeVersion = WorkSiteUtil.GetOfficeMajorVersion();
            return CurrentUserUInt32ValueCheck(new SupportToolLib.Models.v2.HealthCheck()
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
                RegistryValue = "WorkSiteOffice2007Addins.Connect",
                GreenValue = "1",
                YellowValue = "0",
                RedValue = "-1",
            });
        }

        /// <summary>
        /// Performs the same per-user check under the Outlook Resiliency key, for the
        /// WorkSiteEmailManagement.Connect value name.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck Check9xEMDoNotDisable()
        {
            // The key is built the same way as in the other DoNotDisable checks.
            var officeVersion = WorkSiteUtil.GetOfficeMajorVersion();
            return CurrentUserUInt32ValueCheck(new SupportToolLib.Models.v2.HealthCheck()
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
                RegistryValue = "WorkSiteEmailManagement.Connect",
                GreenValue = "1",
                YellowValue = "0",
                RedValue = "-1",
            });
        }

        /// <summary>
        /// Shares the exact Outlook Resiliency key with the Email Management check. Only the value
        /// name, imFileSite.Connect, differs.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck Check9xFSDoNotDisable()
        {
            // The version is fetched the same way as in the other DoNotDisable checks.
            var officeVersion = WorkSiteUtil.GetOfficeMajorVersion();
            return CurrentUserUInt32ValueCheck(new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "Microsoft Outlook DoNotDisableAddinList option for add-ins",
                Description = "Microsoft Outlook disables third-party add-ins for a variety of reasons. If Outlook disables the daldaTia FileSite add-in, a user will experience limited functionality. The DoNotDisableAddinList registry setting prevents Outlook from disabling the daldaTia Work add-in. See technote 32017-3543 for configuration instructions.",
                Type = HealthCheckType.Registry,
                TechNote = "32017-3543",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/115006207107-healthcheck",
                Category = HealthCheckCategory.Checkin,
                RegistryHive = "HKCU",
                RegistryKey = @"SOFTWARE\Microsoft\Office\" + officeVersion + ".0\\Outlook\\Resiliency\\DoNotDisableAddinList",
                CustomRegistryKey = @"SOFTWARE\Microsoft\Office\" + officeVersion + ".0\\Outlook\\Resiliency\\DoNotDisableAddinList",
                RegistryValue = "imFileSite.Connect",
                GreenValue = "1",
                YellowValue = "0",
                RedValue = "-1",
            });
        }

        /// <summary>
        /// Wrapper that always passes hasCsar as true, so the version and registry path below is
        /// taken.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckUseNewAdobeAPI(SupportToolLib.Models.v2.Bitness bitness)
        {
            return CheckUseNewAdobeAPIAndCSAR(bitness, true);
        }

        /// <summary>
        /// Grades the UseNewAdobeAPI string setting. It reads the registry only for installed
        /// versions at or above per-major thresholds, and reports Green otherwise.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckUseNewAdobeAPIAndCSAR(SupportToolLib.Models.v2.Bitness bitness, bool hasCsar)
        {
            var registryView = bitness == SupportToolLib.Models.v2.Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;
            var healthcheck = new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "daldaTia Work document to PDF conversion",
                Description = "Versions of Adobe Acrobat released in April 2019 and later introduced a new application API. Attempting to convert documents to PDF using these versions of Adobe Acrobat with the daldaTia Work Convert to PDF option might result in an application crash during the conversion.",
                Type = HealthCheckType.Registry,
                TechNote = "82019-4867",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360037861173-healthcheck",
                Category = HealthCheckCategory.Stability,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Interwoven\WorkSite\Client\Common\Options",
                CustomRegistryKey = @"SOFTWARE\Interwoven\WorkSite\8.0\Common\Options",
                RegistryValue = "UseNewAdobeAPI",
                GreenValue = "y",
                YellowValue = "n",
                RedValue = "N/A",
            };

            // With hasCsar false, the check returns Yellow with type RegistryNoCurrentValue at
            // once. It reads neither the installed version nor the registry, and only the 32-bit
            // flag is recorded.
            if (!hasCsar)
            {
                healthcheck.Status = HealthCheckStatus.Yellow;
                healthcheck.Type = HealthCheckType.RegistryNoCurrentValue;
                if (registryView == RegistryView.Registry32)
                {
                    healthcheck.IsHKLM32bit = true;
                }
                return healthcheck;
            }

            // When the application is not installed, control skips straight to Green.
            if (WorkSiteUtil.IsAcrobatInstalled())
            {
                // A failed TryParse leaves acrobatVersion null. Because default(Version) is null,
                // each "!= default" test below stops a null comparison.
                Version.TryParse(WorkSiteUtil.GetVersionFromAppPath("Acrobat.exe"), out Version acrobatVersion);
                // Version.Parse drops leading zeros, so "19.010.20099" is 19.10.20099. Any version
                // at or above it qualifies, as do major 17 from 17.11.30138 and major 15 from
                // 15.6.30493. For example, 20.1.0 and 17.11.30150 qualify, while 18.0.0 and
                // 15.6.30000 do not.
                if ((acrobatVersion != default(Version) && acrobatVersion >= Version.Parse("19.010.20099"))
                    || (acrobatVersion != default(Version) && acrobatVersion.Major == 17 && acrobatVersion >= Version.Parse("17.011.30138"))
                    || (acrobatVersion != default(Version) && acrobatVersion.Major == 15 && acrobatVersion >= Version.Parse("15.006.30493")))
                {
                    // Only qualifying versions reach the registry. The helper is given Yellow and
                    // Red for its two status arguments.
                    return LocalMachineStringValueCheck(healthcheck, registryView, HealthCheckStatus.Yellow, HealthCheckStatus.Red);
                }
            }

            // Green covers a missing application, an unparsable version and versions below the
            // thresholds, all without reading the value.
            healthcheck.Status = HealthCheckStatus.Green;
            return healthcheck;
        }

        /// <summary>
        /// Grades the EnableSaveSyncOnSave string setting, with Green being "n" and Yellow being
        /// "y". A per-user value under the same relative path is preferred over the machine one.
        /// </summary>
        internal static SupportToolLib.Models.v2.HealthCheck CheckEnableSaveSyncOnSave(SupportToolLib.Models.v2.Bitness bitness)
        {
            var registryView = bitness == SupportToolLib.Models.v2.Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;
            HealthCheck healthcheck = new SupportToolLib.Models.v2.HealthCheck()
            {
                Summary = "How to enable daldaTia Save and Sync for all Save events in Microsoft Word and Excel",
                Description = "This registry setting will change the default save behavior when saving in Word and Excel. Making this registry change will upload the document to the file store on any save, so enabling this setting may have a negative impact on network traffic. However it is recommended for Citrix to avoid lost edits due to session disconnects.",
                Type = HealthCheckType.Registry,
                TechNote = "32019-4822",
                TechNoteLink = "https://help.vendor.example/hc/en-us/articles/360021837933-healthcheck",
                Category = HealthCheckCategory.Performance,
                RegistryHive = "HKLM",
                RegistryKey = @"SOFTWARE\Interwoven\WorkSite\Client\Integration\Options",
                CustomRegistryKey = @"SOFTWARE\Interwoven\WorkSite\8.0\Integration\Options",
                RegistryValue = "EnableSaveSyncOnSave",
                GreenValue = "n",
                YellowValue = "y",
                RedValue = "N/A",
            };

            // The per-user probe uses CustomRegistryKey, the 8.0 path, not RegistryKey. The hive
            // is switched so the per-user string helper reads it.
            if (SupportToolLib.RegKeyUtil.HKCUValueExists(healthcheck.CustomRegistryKey, healthcheck.RegistryValue))
            {
                healthcheck.RegistryHive = "HKCU";
                return CurrentUserStringValueCheck(healthcheck);
            }
            else
            {
                // Otherwise the machine value is read through the bitness-derived view, with the
                // helper's default statuses.
                return LocalMachineStringValueCheck(healthcheck, registryView);
            }
        }
    }
}
