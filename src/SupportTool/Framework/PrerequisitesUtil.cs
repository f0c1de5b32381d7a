/*
 * Checks the Windows registry through RegKeyUtil to decide whether each of a fixed set of
 * runtimes, redistributables, frameworks and services is present, and records one Prerequisite per
 * check on a BaseProduct. Every method has the same shape: build a Prerequisite with a display
 * name and a download location, run a chain of key-exists, value-exists and value-compare reads,
 * set IsInstalled only when the whole chain passes, then append the record to
 * product.Prerequisites whether or not it passed. The methods share no state, so callers pick the
 * ones that apply, and the order of their calls is the order of the entries in the list. HKLM
 * reads in the x86 checks use the 32-bit view; those in the x64 checks use the 64-bit view except
 * MSSQLCE35SP2x64.
 */
using Microsoft.Win32;
using System;
using SupportToolLib.Models.v2;
using SupportToolLib;

namespace SupportTool.Framework
{
    /// <summary>
    /// The class has no fields, so nothing carries over between calls. Each call appends a fresh
    /// entry, so running the same check twice for one product leaves two records for it.
    /// </summary>
    static class PrerequisitesUtil
    {
        #region MSVisualCPP2017x86
        /// <summary>
        /// Passes only through three nested gates: the HKCR dependency key must exist, its Version
        /// value must be strictly greater than 14.10, and the string read from that key must name a
        /// subkey under Uninstall in the 32-bit view. Failing any gate stops the checks and leaves
        /// IsInstalled untouched.
        /// </summary>
        internal static void MSVisualCPP2017x86(BaseProduct product)
        {
            // IsInstalled is not set here; it is only ever set to true further down, so a record
            // whose checks fail keeps whatever default Prerequisite gives it.
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Microsoft Visual C++ 2017 Redistributable Package (x86)",
                Download = "https://aka.ms/vs/15/release/vc_redist.x86.exe"
            };
            // The existence check comes first because the two reads below use the same key path
            // and are only reached once it is known to be there.
            if (RegKeyUtil.HKCRExists(@"Installer\Dependencies\Microsoft.VS.VC_RuntimeMinimumVSU_x86,v14"))
            {
                // This one-argument read takes no value name. The result is used below as a subkey
                // name under Uninstall, which ties the dependency record to a matching uninstall
                // entry.
                string s = RegKeyUtil.GetClassesRootString(@"Installer\Dependencies\Microsoft.VS.VC_RuntimeMinimumVSU_x86,v14");
                // Version compares component by component as integers, not as decimals:
                // "14.16.27012" passes because minor 16 > 10, "14.9" fails because 9 < 10, and
                // "14.10" itself fails because the test is strict. Version.Parse throws on a
                // string that is not a version, and then the method exits before the record is
                // appended.
                if (Version.Parse(RegKeyUtil.GetClassesRootString(@"Installer\Dependencies\Microsoft.VS.VC_RuntimeMinimumVSU_x86,v14", "Version")) > Version.Parse("14.10"))
                {
                    // Building the path from s means the exact entry named by the dependency key
                    // must be present in the 32-bit view; a dependency key with no matching
                    // uninstall entry counts as not installed.
                    if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + s, RegistryView.Registry32))
                    {
                        prerequisite.IsInstalled = true;
                    }
                }
            }
            // Runs on every path through the method, so the list gets exactly one record per call,
            // installed or not.
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region MSVisualCPP2015x86
        /// <summary>
        /// Reads the same dependency key, version value and uninstall entry as MSVisualCPP2017x86
        /// with a lower bound. Anything above 14.10 is also above 14.0, so a machine that passes
        /// the 2017 check always passes this one.
        /// </summary>
        internal static void MSVisualCPP2015x86(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Microsoft Visual C++ 2015 Redistributable Package (x86)",
                Download = "https://my.visualstudio.com/Downloads?pid=2082"
            };
            if (RegKeyUtil.HKCRExists(@"Installer\Dependencies\Microsoft.VS.VC_RuntimeMinimumVSU_x86,v14"))
            {
                string s = RegKeyUtil.GetClassesRootString(@"Installer\Dependencies\Microsoft.VS.VC_RuntimeMinimumVSU_x86,v14");
                // A version string with more components than the bound compares greater when the
                // shared parts are equal: "14.0.24215" parses with build 24215, while "14.0" has
                // an undefined build that sorts lower, so it passes. "14.0" itself fails the
                // strict test.
                if (Version.Parse(RegKeyUtil.GetClassesRootString(@"Installer\Dependencies\Microsoft.VS.VC_RuntimeMinimumVSU_x86,v14", "Version")) > Version.Parse("14.0"))
                {
                    if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + s, RegistryView.Registry32))
                    {
                        prerequisite.IsInstalled = true;
                    }
                }
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region MSVisualCPP2013x86
        /// <summary>
        /// Uses the v12 dependency key when it exists and falls back to a fixed list of uninstall
        /// GUIDs only when that key is absent.
        /// </summary>
        internal static void MSVisualCPP2013x86(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Microsoft Visual C++ 2013 Redistributable Package (x86)",
                Download = "http://download.microsoft.com/download/0/5/6/056dcda9-d667-4e27-8001-8a0c6971d6b1/vcredist_x86.exe"
            };
            // Whether this key exists picks the branch. If the key exists but its version or
            // uninstall entry check fails, the else branch with the GUID fallback is never tried.
            if (RegKeyUtil.HKCRExists(@"Installer\Dependencies\Microsoft.VS.VC_RuntimeMinimumVSU_x86,v12"))
            {
                string s = RegKeyUtil.GetClassesRootString(@"Installer\Dependencies\Microsoft.VS.VC_RuntimeMinimumVSU_x86,v12");
                // The bound is strict, so a Version of exactly "12.0" fails, while "12.0.30501"
                // passes because its extra build component compares above the missing one.
                if (Version.Parse(RegKeyUtil.GetClassesRootString(@"Installer\Dependencies\Microsoft.VS.VC_RuntimeMinimumVSU_x86,v12", "Version")) > Version.Parse("12.0"))
                {
                    // As in the v14 checks, the string read from the dependency key is used as the
                    // uninstall subkey name, looked up in the 32-bit view.
                    if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + s, RegistryView.Registry32))
                    {
                        prerequisite.IsInstalled = true;
                    }
                }
            }
            else
            {
                // Reached only when there is no v12 dependency key. Any one of these three
                // uninstall subkeys in the 32-bit view is enough, and || stops at the first one
                // found.
                if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{13A4EE12-23EA-3371-91EE-EFB36DDFFF3E}", RegistryView.Registry32)
                    || RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F8CFEB22-A2E7-3971-9EDA-4B11EDEFC185}", RegistryView.Registry32)
                    || RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8122DAB1-ED4D-3676-BB0A-CA368196543E}", RegistryView.Registry32))
                {
                    prerequisite.IsInstalled = true;
                }
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region MSVisualCPP2010x86
        /// <summary>
        /// No version value is read; the mere presence of any of these uninstall subkeys in the
        /// 32-bit view marks the record installed.
        /// </summary>
        internal static void MSVisualCPP2010x86(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Microsoft Visual C++ 2010 (x86) Runtime",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=26999"
            };
            // The subkeys are tried in the order written and the chain stops at the first hit, so
            // adding a GUID only ever adds a way to pass.
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{196BB40D-1578-3D01-B289-BEFC77A11A1E}", RegistryView.Registry32)
                || RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F0C3E5D1-1ADE-321E-8167-68EF0DE699A5}", RegistryView.Registry32)
                || RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1D5E3C0F-EDA1-E123-1876-86FED06E995A}", RegistryView.Registry32))
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region MSVisualCPP2008SP1x86
        /// <summary>
        /// Passes if any of five uninstall subkeys exists in the 32-bit view; no version value is
        /// compared.
        /// </summary>
        internal static void MSVisualCPP2008SP1x86(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Microsoft Visual C++ 2008 SP1 Runtime",
                Download = "https://my.visualstudio.com/Downloads?pid=620"
            };
            // The || chain stops at the first GUID found, so at most five existence probes are
            // made and as few as one.
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FF66E9F6-83E7-3A3E-AF14-8DE9A809A6A4}", RegistryView.Registry32)
                || RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6E815EB9-6CCE-9A53-884E-7857C57002F0}", RegistryView.Registry32)
                || RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9A25302D-30C0-39D9-BD6F-21E6EC160475}", RegistryView.Registry32)
                || RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1F1C2DFC-2D24-3E06-BCB8-725134ADF989}", RegistryView.Registry32)
                || RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9BE518E6-ECC6-35A9-88E4-87755C07200F}", RegistryView.Registry32))
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region MSVisualCPP2005SP1x86
        /// <summary>
        /// Same pattern as the 2008 check: any of five fixed uninstall subkeys in the 32-bit view
        /// counts as installed.
        /// </summary>
        internal static void MSVisualCPP2005SP1x86(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Microsoft Visual C++ 2005 SP1 x86 MFC",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=26347"
            };
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C1C4F017-81CC-94C4-C8FB-1542C0981A2A}", RegistryView.Registry32)
                || RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7299052B-02A4-4627-81F2-1818DA5D550D}", RegistryView.Registry32)
                || RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{837B34E3-7C30-493C-8F6A-2B0F04E2912C}", RegistryView.Registry32)
                || RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A49F249F-0C91-497F-86DF-B2585E8E76B7}", RegistryView.Registry32)
                || RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{710F4C1C-CC18-4C49-8CBF-51240C89A1A2}", RegistryView.Registry32))
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region MSVisualJSharp2x86
        /// <summary>
        /// Unlike most checks here, this one needs two keys at once rather than any one of several.
        /// </summary>
        internal static void MSVisualJSharp2x86(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Microsoft Visual J# 2.0 Redistributable (x86)",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=4712"
            };
            // Both the framework v2.0.50727 setup key and the redistributable setup key must exist
            // in the 32-bit view; the && means the second key is only probed once the first is
            // found.
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v2.0.50727", RegistryView.Registry32) && RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Visual JSharp Setup\Redist\v2.0.50727", RegistryView.Registry32))
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region MSSQLCE40x86
        /// <summary>
        /// Passes only on an exact string match of DesktopRuntimeVersion against one of two build
        /// strings; any other value, including a different build, leaves the record not installed.
        /// </summary>
        internal static void MSSQLCE40x86(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Microsoft SQL CE 4.0 (x86)",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=30709"
            };
            // string.Equals here is an ordinal, case-sensitive comparison, so "4.0.8876.01" would
            // not match "4.0.8876.1". The value is read a second time for the second comparison
            // only when the first one fails.
            if (RegKeyUtil.GetLocalMachineString(@"SOFTWARE\Microsoft\Microsoft SQL Server Compact Edition\v4.0\ENU", "DesktopRuntimeVersion", RegistryView.Registry32).Equals("4.0.8876.1")
                || RegKeyUtil.GetLocalMachineString(@"SOFTWARE\Microsoft\Microsoft SQL Server Compact Edition\v4.0\ENU", "DesktopRuntimeVersion", RegistryView.Registry32).Equals("4.0.8482.1"))
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region MSSQLCE35SP2x86
        /// <summary>
        /// A single exact match: DesktopRuntimeVersion in the 32-bit view must equal one build
        /// string, so any other build, higher or lower, is reported as not installed.
        /// </summary>
        internal static void MSSQLCE35SP2x86(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Microsoft SQL CE 3.5 SP2 (x86)",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=5783"
            };
            if (RegKeyUtil.GetLocalMachineString(@"SOFTWARE\Microsoft\Microsoft SQL Server Compact Edition\v3.5\ENU", "DesktopRuntimeVersion", RegistryView.Registry32).Equals("3.5.8080.0"))
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region NetFramework
        #region NetFramework 4.6.1 (x86)
        /// <summary>
        /// Reads the DWORD Release value under NDP\v4\Full in the 32-bit view and needs it to be at
        /// least 394254. The key and value existence checks come first, so the numeric read is only
        /// reached when both are present.
        /// </summary>
        internal static void Net461x86(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = ".Net Framework 4.6.1 (x86) or higher",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=49981"
            };
            //394254
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", RegistryView.Registry32) && RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release", RegistryView.Registry32)
                && RegKeyUtil.GetLocalMachineUInt32(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release", RegistryView.Registry32) >= 394254)
            {
                // With Release 394254 or more, this record passes, and so do Net452x86, Net451x86
                // and Net45x86, since their bounds are all lower.
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region NetFramework 4.5.2 (x86)
        /// <summary>
        /// Same Release test as Net461x86 with a bound of 379893. For example, Release 379893
        /// passes here and in the two lower checks but fails Net461x86, because 379893 &lt; 394254.
        /// </summary>
        internal static void Net452x86(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = ".Net Framework 4.5.2 (x86) or higher",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=42643"
            };
            //379893
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", RegistryView.Registry32) && RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release", RegistryView.Registry32)
                && RegKeyUtil.GetLocalMachineUInt32(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release", RegistryView.Registry32) >= 379893)
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region NetFramework 4.5.1 (x86)
        /// <summary>
        /// Release must be at least 378675 in the 32-bit view. A Release of 378389 fails here yet
        /// still passes Net45x86, whose bound is exactly 378389.
        /// </summary>
        internal static void Net451x86(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = ".Net Framework 4.5.1 (x86)",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=40773"
            };
            //378675
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", RegistryView.Registry32) && RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release", RegistryView.Registry32)
                && RegKeyUtil.GetLocalMachineUInt32(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release", RegistryView.Registry32) >= 378675)
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region NetFramework 4.5 (x86)
        /// <summary>
        /// The lowest Release bound of the group, 378389, so every machine that passes Net461x86,
        /// Net452x86 or Net451x86 also passes this check.
        /// </summary>
        internal static void Net45x86(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = ".Net Framework 4.5 (x86) or higher",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=30653"
            };
            //378389
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", RegistryView.Registry32) && RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release", RegistryView.Registry32)
                && RegKeyUtil.GetLocalMachineUInt32(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release", RegistryView.Registry32) >= 378389)
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region NetFramework 4.0 (x86)
        /// <summary>
        /// 4.0 writes no Release value, so this reads Install, which 4.0 and every later 4.x build
        /// set to 1. A machine that passes any of the checks above also passes this one.
        /// </summary>
        internal static void Net40x86(BaseProduct product)
        {
            // The test needs the Install DWORD under NDP\v4\Full in the 32-bit view to equal
            // exactly 1; any other number, including 2, fails.
            Prerequisite prerequisite = new Prerequisite
            {
                Name = ".Net Framework 4.0 (x86)",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=17851"
            };
            //4.0 writes Install but no Release
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", RegistryView.Registry32) && RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Install", RegistryView.Registry32)
                && RegKeyUtil.GetLocalMachineUInt32(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Install", RegistryView.Registry32) == 1)
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region NetFramework 3.5 SP1 (x86)
        /// <summary>
        /// The SP value under NDP\v3.5 in the 32-bit view must equal exactly 1. A value of 2 or
        /// more fails here, unlike the 2.0 check, which accepts anything from 1 up.
        /// </summary>
        internal static void Net35SP1x86(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = ".Net Framework 3.5 SP1 (x86)",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=22"
            };
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v3.5", RegistryView.Registry32) && RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v3.5", "SP", RegistryView.Registry32)
                && RegKeyUtil.GetLocalMachineUInt32(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v3.5", "SP", RegistryView.Registry32) == 1)
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region NetFramework 2.0 SP1 (x86)
        /// <summary>
        /// The SP value under the v2.0.50727 key must be 1 or higher.
        /// </summary>
        internal static void Net20x86(BaseProduct product)
        {
            // Because the test is >= 1, SP values 1 and 2 both pass, while 0 fails; the key and
            // value existence checks run first so the numeric read only happens when both are
            // present.
            Prerequisite prerequisite = new Prerequisite
            {
                Name = ".Net Framework 2.0 SP1 (x86)",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=16614"
            };
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v2.0.50727", RegistryView.Registry32) && RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v2.0.50727", "SP", RegistryView.Registry32)
                && RegKeyUtil.GetLocalMachineUInt32(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v2.0.50727", "SP", RegistryView.Registry32) >= 1)
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion
        #endregion
        #region MSVisualCPP2017x64
        /// <summary>
        /// Mirrors MSVisualCPP2017x86 on the amd64 dependency key, with the uninstall lookup done
        /// in the 64-bit view. The same gates apply: key present, Version strictly above 14.10,
        /// matching uninstall subkey present.
        /// </summary>
        internal static void MSVisualCPP2017x64(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Microsoft Visual C++ 2017 Redistributable Package (x64)",
                Download = "https://aka.ms/vs/15/release/vc_redist.x64.exe"
            };
            if (RegKeyUtil.HKCRExists(@"Installer\Dependencies\Microsoft.VS.VC_RuntimeMinimumVSU_amd64,v14"))
            {
                string s = RegKeyUtil.GetClassesRootString(@"Installer\Dependencies\Microsoft.VS.VC_RuntimeMinimumVSU_amd64,v14");
                // The strict test rejects "14.10" itself, while "14.12.25810" passes because minor
                // 12 > 10.
                if (Version.Parse(RegKeyUtil.GetClassesRootString(@"Installer\Dependencies\Microsoft.VS.VC_RuntimeMinimumVSU_amd64,v14", "Version")) > Version.Parse("14.10"))
                {
                    if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + s, RegistryView.Registry64))
                    {
                        prerequisite.IsInstalled = true;
                    }
                }
            }
            // Appended whatever the outcome, so x64 and x86 records for the same runtime are
            // separate entries that the caller adds independently.
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region MSVisualCPP2015x64
        /// <summary>
        /// Shares the amd64 v14 dependency key with MSVisualCPP2017x64 but needs the version only
        /// to be above 14.0, so passing the 2017 x64 check implies passing this one.
        /// </summary>
        internal static void MSVisualCPP2015x64(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Microsoft Visual C++ 2015 Redistributable Package (x64)",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=48145"
            };
            if (RegKeyUtil.HKCRExists(@"Installer\Dependencies\Microsoft.VS.VC_RuntimeMinimumVSU_amd64,v14"))
            {
                string s = RegKeyUtil.GetClassesRootString(@"Installer\Dependencies\Microsoft.VS.VC_RuntimeMinimumVSU_amd64,v14");
                if (Version.Parse(RegKeyUtil.GetClassesRootString(@"Installer\Dependencies\Microsoft.VS.VC_RuntimeMinimumVSU_amd64,v14", "Version")) > Version.Parse("14.0"))
                {
                    // The uninstall entry named by the dependency key must be present in the
                    // 64-bit view.
                    if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + s, RegistryView.Registry64))
                    {
                        prerequisite.IsInstalled = true;
                    }
                }
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region MSVisualCPP2013x64
        /// <summary>
        /// Uses the amd64 v12 dependency key when it exists and falls back to three fixed uninstall
        /// GUIDs in the 64-bit view only when that key is missing.
        /// </summary>
        internal static void MSVisualCPP2013x64(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Microsoft Visual C++ 2013 Redistributable Package (x64)",
                Download = "http://download.microsoft.com/download/0/5/6/056dcda9-d667-4e27-8001-8a0c6971d6b1/vcredist_x64.exe"
            };
            if (RegKeyUtil.HKCRExists(@"Installer\Dependencies\Microsoft.VS.VC_RuntimeMinimumVSU_amd64,v12"))
            {
                string s = RegKeyUtil.GetClassesRootString(@"Installer\Dependencies\Microsoft.VS.VC_RuntimeMinimumVSU_amd64,v12");
                // The fallback below is not tried when this version test fails; it belongs to the
                // else of the key-exists check, not of this comparison.
                if (Version.Parse(RegKeyUtil.GetClassesRootString(@"Installer\Dependencies\Microsoft.VS.VC_RuntimeMinimumVSU_amd64,v12", "Version")) > Version.Parse("12.0"))
                {
                    if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + s, RegistryView.Registry64))
                    {
                        prerequisite.IsInstalled = true;
                    }
                }
            }
            else
            {
                // Any one of these subkeys in the 64-bit view is enough, and the || chain stops at
                // the first one found.
                if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A749D8E6-B613-3BE3-8F5F-045C84EBA29B}", RegistryView.Registry64)
                    || RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{929FBD26-9020-399B-9A7A-751D61F0B942}", RegistryView.Registry64)
                    || RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CB0836EC-B072-368D-82B2-D3470BF95707}", RegistryView.Registry64))
                {
                    prerequisite.IsInstalled = true;
                }
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region MSVisualCPP2010x64
        /// <summary>
        /// Existence of any of three uninstall subkeys in the 64-bit view marks it installed; no
        /// version value is read.
        /// </summary>
        internal static void MSVisualCPP2010x64(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Microsoft Visual C++ 2010 (x64) Runtime",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=26999"
            };
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DA5E371C-6333-3D8A-93A4-6FD5B20BCC6E}", RegistryView.Registry64)
                || RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1D8E6291-B0D5-35EC-8441-6616F567A0F7}", RegistryView.Registry64)
                || RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1926E8D1-5D0B-CE53-4814-66615F760A7F}", RegistryView.Registry64))
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region MSVisualCPP2008SP1x64
        /// <summary>
        /// Passes if any of five fixed uninstall subkeys exists in the 64-bit view; the || chain
        /// stops at the first match.
        /// </summary>
        internal static void MSVisualCPP2008SP1x64(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Microsoft Visual C++ 2008 SP1 (x64) Runtime",
                Download = "https://my.visualstudio.com/Downloads?pid=620"
            };
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{350AA351-21FA-3270-8B7A-835434E766AD}", RegistryView.Registry64)
                || RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{67D6ECF5-CD5F-BA73-2B8B-22BAC8DE1B4D}", RegistryView.Registry64)
                || RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8220EEFE-38CD-377E-8595-13398D740ACE}", RegistryView.Registry64)
                || RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4B6C7001-C7D6-3710-913E-5BC23FCE91E6}", RegistryView.Registry64)
                || RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5FCE6D76-F5DC-37AB-B2B8-22AB8CEDB1D4}", RegistryView.Registry64))
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region MSVisualCPP2005SP1x64
        /// <summary>
        /// Only two uninstall subkeys are probed here, both in the 64-bit view; either one passes
        /// the check.
        /// </summary>
        internal static void MSVisualCPP2005SP1x64(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Microsoft Visual C++ 2005 SP1 x64",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=26347"
            };
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{071C9B48-7C32-4621-A0AC-3F809523288F}", RegistryView.Registry64)
                || RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6CE5BAE9-D3CA-4B99-891A-1DC6C118A5FC}", RegistryView.Registry64))
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region MSVisualJSharp2x64
        /// <summary>
        /// Unlike MSVisualJSharp2x86, which needs two setup keys at once, this check passes on
        /// either of two uninstall subkeys in the 64-bit view.
        /// </summary>
        internal static void MSVisualJSharp2x64(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Microsoft Visual J# 2.0 Redistributable (x64)",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=15468"
            };
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B0A5A6EE-F8BA-48B1-BB32-BAC17E96C2B4}", RegistryView.Registry64)
                || RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{68A35043-C55A-4237-88C9-37EE1C63ED71}", RegistryView.Registry64))
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region MSSQLCE40x64
        /// <summary>
        /// Same exact-string test as MSSQLCE40x86 but read from the 64-bit view; only the two
        /// listed build strings pass, and the second read happens only when the first comparison
        /// fails.
        /// </summary>
        internal static void MSSQLCE40x64(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Microsoft SQL CE 4.0 (x64)",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=30709"
            };
            if (RegKeyUtil.GetLocalMachineString(@"SOFTWARE\Microsoft\Microsoft SQL Server Compact Edition\v4.0\ENU", "DesktopRuntimeVersion", RegistryView.Registry64).Equals("4.0.8876.1")
                || RegKeyUtil.GetLocalMachineString(@"SOFTWARE\Microsoft\Microsoft SQL Server Compact Edition\v4.0\ENU", "DesktopRuntimeVersion", RegistryView.Registry64).Equals("4.0.8482.1"))
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region MSSQLCE35SP2x64
        /// <summary>
        /// Exact match of one build string against the DesktopRuntimeVersion_x64 value.
        /// </summary>
        internal static void MSSQLCE35SP2x64(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Microsoft SQL CE 3.5 SP2 (x64)",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=5783"
            };
            // This x64 check reads the 32-bit view and a value name ending in _x64, while
            // MSSQLCE35SP2x86 reads DesktopRuntimeVersion from the same key path in the same view.
            if (RegKeyUtil.GetLocalMachineString(@"SOFTWARE\Microsoft\Microsoft SQL Server Compact Edition\v3.5\ENU", "DesktopRuntimeVersion_x64", RegistryView.Registry32).Equals("3.5.8080.0"))
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region MSXml6
        /// <summary>
        /// Reads under the classes root rather than HKLM, so no registry view is passed.
        /// </summary>
        internal static void MSXml6(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Microsoft Xml 6",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=6276"
            };
            // Needs the VersionList key under this GUID and a value named "6.0" in it; only the
            // value's presence counts, not its data.
            if (RegKeyUtil.HKCRExists(@"SOFTWARE\{2933BF90-7B36-11D2-B20E-00C04F983E60}\VersionList") && RegKeyUtil.HKCRValueExists(@"SOFTWARE\{2933BF90-7B36-11D2-B20E-00C04F983E60}\VersionList", "6.0"))
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region Redis
        /// <summary>
        /// Passes when a service key named Redis exists under the services branch of the current
        /// control set in the 64-bit view; the service's state and settings are not read.
        /// </summary>
        internal static void Redis(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Redis",
                Download = "https://help.vendorsupport.example"
            };
            if (RegKeyUtil.HKLMExists(@"SYSTEM\CurrentControlSet\services\Redis", RegistryView.Registry64))
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region Python27
        /// <summary>
        /// Only the InstallPath subkey under the 2.7 core key in the 64-bit view is checked; its
        /// contents and whether the path exists on disk are not read.
        /// </summary>
        internal static void Python27(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Python 2.7 (x64)",
                Download = "https://help.vendorsupport.example"
            };
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Python\PythonCore\2.7\InstallPath", RegistryView.Registry64))
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region Java 8
        #region Jre
        /// <summary>
        /// Passes if either of two uninstall subkeys exists in the 64-bit view with a DWORD Version
        /// value of at least 134218738.
        /// </summary>
        internal static void JavaJre8(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Java 8 Jre (x64)",
                Download = "https://www.oracle.com/technetwork/java/javase/downloads/jre8-downloads-2133155.html"
            };
            // The parentheses group each key's three checks, so each subkey must satisfy its own
            // existence, value-exists and threshold tests on its own; a Version from one subkey
            // never combines with the existence of the other.
            if ((RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{26A24AE4-039D-4CA4-87B4-2F64180101F0}", RegistryView.Registry64)
                && RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{26A24AE4-039D-4CA4-87B4-2F64180101F0}", "Version", RegistryView.Registry64)
                && RegKeyUtil.GetLocalMachineUInt32(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{26A24AE4-039D-4CA4-87B4-2F64180101F0}", "Version", RegistryView.Registry64) >= 134218738)
                || (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{26A24AE4-039D-4CA4-87B4-2F64180221F0}", RegistryView.Registry64)
                && RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{26A24AE4-039D-4CA4-87B4-2F64180221F0}", "Version", RegistryView.Registry64)
                && RegKeyUtil.GetLocalMachineUInt32(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{26A24AE4-039D-4CA4-87B4-2F64180221F0}", "Version", RegistryView.Registry64) >= 134218738))
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion
        #region Jdk
        /// <summary>
        /// Reads a single uninstall subkey in the 64-bit view, and the Version read follows only
        /// the key-exists check, with no value-exists step as in JavaJre8.
        /// </summary>
        internal static void JavaJdk8(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Java 8 Jdk (x64)",
                Download = "https://www.oracle.com/technetwork/java/javase/downloads/jdk8-downloads-2133151.html"
            };
            // The test is strict here while JavaJre8 uses >=, so a Version of exactly 134218738
            // passes the Jre check but fails this one.
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{64A3A4F4-B792-11D6-A78A-00B0D0180101}", RegistryView.Registry64)
                && RegKeyUtil.GetLocalMachineUInt32(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{64A3A4F4-B792-11D6-A78A-00B0D0180101}", "Version", RegistryView.Registry64) > 134218738)
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion
        #endregion

        #region WSE3
        /// <summary>
        /// A single uninstall subkey in the 32-bit view decides the result; there is no x64
        /// counterpart among these methods.
        /// </summary>
        internal static void WSE3(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = "Microsoft WSE 3.0 Runtime",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=14089"
            };
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E3E71D07-CD27-46CB-8448-16D4FB29AA13}", RegistryView.Registry32))
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region NetFramework
        #region NetFramework 4.6.1 (x64)
        /// <summary>
        /// The 64-bit view counterpart of Net461x86: NDP\v4\Full must exist, carry a Release value,
        /// and that value must be at least 394254.
        /// </summary>
        internal static void Net461x64(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = ".Net Framework 4.6.1 (x64)",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=49981"
            };
            //394254
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", RegistryView.Registry64) && RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release", RegistryView.Registry64)
                && RegKeyUtil.GetLocalMachineUInt32(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release", RegistryView.Registry64) >= 394254)
            {
                // Release at or above 394254 also clears the lower bounds in Net452x64, Net451x64
                // and Net45x64.
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region NetFramework 4.5.2 (x64)
        /// <summary>
        /// Release must be at least 379893 in the 64-bit view; for example, 378675 fails here but
        /// passes Net451x64 and Net45x64.
        /// </summary>
        internal static void Net452x64(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = ".Net Framework 4.5.2 (x64)",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=42643"
            };
            //379893
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", RegistryView.Registry64) && RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release", RegistryView.Registry64)
                && RegKeyUtil.GetLocalMachineUInt32(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release", RegistryView.Registry64) >= 379893)
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region NetFramework 4.5.1 (x64)
        /// <summary>
        /// Release must be at least 378675 in the 64-bit view; the existence checks come first so
        /// the numeric read is only reached when both the key and the value are present.
        /// </summary>
        internal static void Net451x64(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = ".Net Framework 4.5.1 (x64)",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=40773"
            };
            //378675
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", RegistryView.Registry64) && RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release", RegistryView.Registry64)
                && RegKeyUtil.GetLocalMachineUInt32(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release", RegistryView.Registry64) >= 378675)
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region NetFramework 4.5 (x64)
        /// <summary>
        /// The lowest Release bound among the x64 4.x checks, so any machine that passes one of the
        /// other three x64 Release checks also passes this one.
        /// </summary>
        internal static void Net45x64(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = ".Net Framework 4.5 (x64)",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=30653"
            };
            //378389
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", RegistryView.Registry64) && RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release", RegistryView.Registry64)
                && RegKeyUtil.GetLocalMachineUInt32(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release", RegistryView.Registry64) >= 378389)
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region NetFramework 4.0 (x64)
        /// <summary>
        /// Install is 1 for 4.0 and every later 4.x build in the 64-bit view, so any machine that
        /// passes another 4.x check passes this one.
        /// </summary>
        internal static void Net40x64(BaseProduct product)
        {
            // Install under NDP\v4\Full in the 64-bit view must equal exactly 1; the Release value
            // is not consulted.
            Prerequisite prerequisite = new Prerequisite
            {
                Name = ".Net Framework 4.0 (x64)",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=17851"
            };
            //4.0 writes Install but no Release
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", RegistryView.Registry64) && RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Install", RegistryView.Registry64)
                && RegKeyUtil.GetLocalMachineUInt32(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Install", RegistryView.Registry64) == 1)
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region NetFramework 3.5 SP1 (x64)
        /// <summary>
        /// SP under NDP\v3.5 in the 64-bit view must equal exactly 1, so SP 2 fails here even
        /// though it would pass Net20x64's &gt;= 1 test.
        /// </summary>
        internal static void Net35SP1x64(BaseProduct product)
        {
            Prerequisite prerequisite = new Prerequisite
            {
                Name = ".NET Framework 3.5 SP1 (x64)",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=22"
            };
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v3.5", RegistryView.Registry64) && RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v3.5", "SP", RegistryView.Registry64)
                && RegKeyUtil.GetLocalMachineUInt32(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v3.5", "SP", RegistryView.Registry64) == 1)
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion

        #region NetFramework 2.0 SP1 (x64)
        /// <summary>
        /// SP must be 1 or higher under the v2.0.50727 key in the 64-bit view.
        /// </summary>
        internal static void Net20x64(BaseProduct product)
        {
            // Accepts any SP value from 1 up under v2.0.50727 in the 64-bit view; SP 0 or a
            // missing SP value leaves the record not installed.
            Prerequisite prerequisite = new Prerequisite
            {
                Name = ".NET Framework 2.0 SP1 (x64)",
                Download = "https://www.microsoft.com/en-us/download/details.aspx?id=6041"
            };
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v2.0.50727", RegistryView.Registry64) && RegKeyUtil.HKLMValueExists(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v2.0.50727", "SP", RegistryView.Registry64)
                && RegKeyUtil.GetLocalMachineUInt32(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v2.0.50727", "SP", RegistryView.Registry64) >= 1)
            {
                prerequisite.IsInstalled = true;
            }
            product.Prerequisites.Add(prerequisite);
        }
        #endregion
        #endregion
    }
}
