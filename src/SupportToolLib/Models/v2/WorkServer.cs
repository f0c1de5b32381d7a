/*
 * Collects diagnostic data about a server installation on Windows into one folder named after the
 * product under the support path. CheckInstallation runs first in practice: it finds the install
 * through the registry and a server binary, then sets InstallPath, Version and Platform and
 * creates the output folder. The later steps choose the 32-bit or 64-bit registry view from
 * Platform and compare Version against fixed thresholds. Those steps gather config files, logs,
 * registry exports with credential values removed, prerequisite checks, file details and health
 * checks. Each step records what it writes in the filesCopied and directoryCreated lists of the
 * shared Settings object.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using SupportTool.Models;
using System.Management;
using SupportToolLib.Models.Common;
using System.Linq;
using SupportTool;
using SupportTool.Framework;

namespace SupportToolLib.Models.v2
{
    public class WorkServer : Server, IProduct
    {
        /// <summary>
        /// The Settings object supplies SupportPath, IsVerbose, CaptureDMP and the filesCopied and
        /// directoryCreated lists that every step appends to. It is skipped by serializers that
        /// honour NonSerialized, so a deserialized instance has a null reference here.
        /// </summary>
        [NonSerialized]
        private readonly Settings _settings;

        /// <summary>
        /// This constructor leaves _settings null. Every override below reads _settings, so an
        /// instance built this way must not run them.
        /// </summary>
        public WorkServer()
        {
            Name = "Work Server";
        }

        /// <summary>
        /// The settings reference is kept, not copied, so the lists this class appends to are the
        /// caller's own lists.
        /// </summary>
        public WorkServer(Settings settings)
        {
            _settings = settings;
            Name = "Work Server";
        }

        /// <summary>
        /// Tries the 64-bit registry view first, then the 32-bit one. The first view whose "Install
        /// Path" is non-empty and holds the expected binary wins, and that view fixes Platform.
        /// </summary>
        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for Work Server: ", _settings.IsVerbose);
            // In the 64-bit view the marker file is imdmssvc.dll. The same registry value is read
            // up to three times in this branch.
            if (!string.IsNullOrEmpty(RegKeyUtil.GetLocalMachineString("Software\\Interwoven\\WorkSite\\Server Common", "Install Path", RegistryView.Registry64))
                && File.Exists(Path.Combine(RegKeyUtil.GetLocalMachineString("Software\\Interwoven\\WorkSite\\Server Common", "Install Path", RegistryView.Registry64), "imdmssvc.dll")))
            {
                InstallPath = RegKeyUtil.GetLocalMachineString("Software\\Interwoven\\WorkSite\\Server Common", "Install Path", RegistryView.Registry64);
                IsInstalled = true;
                var fvi = FileVersionInfo.GetVersionInfo(Path.Combine(InstallPath, "imdmssvc.dll"));
                Version = string.Format("{0}.{1}.{2}.{3}", fvi.FileMajorPart, fvi.FileMinorPart, fvi.FileBuildPart, fvi.FilePrivatePart);
                Platform = Bitness.x64;
            }
            else if (!string.IsNullOrEmpty(RegKeyUtil.GetLocalMachineString("Software\\Interwoven\\WorkSite\\Server Common", "Install Path", RegistryView.Registry32))
                && File.Exists(Path.Combine(RegKeyUtil.GetLocalMachineString("Software\\Interwoven\\WorkSite\\Server Common", "Install Path", RegistryView.Registry32), "imdmssvc.exe")))
            {
                InstallPath = RegKeyUtil.GetLocalMachineString("Software\\Interwoven\\WorkSite\\Server Common", "Install Path", RegistryView.Registry32);
                IsInstalled = true;
                var fvi = FileVersionInfo.GetVersionInfo(Path.Combine(InstallPath, "imdmssvc.exe"));
                Version = string.Format("{0}.{1}.{2}.{3}", fvi.FileMajorPart, fvi.FileMinorPart, fvi.FileBuildPart, fvi.FilePrivatePart);
                Platform = Bitness.x86;
            }
            // IsInstalled is read here rather than the branch result. If neither branch matched,
            // its value comes from the field's previous state.
            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                // The folder SupportPath\Name is the output root for every later step. It is added
                // to directoryCreated only when this call actually creates it, so a folder that
                // already existed is not listed.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name));
                }
            }
            else
            {
                // When the product is not found, the path and version are cleared to empty
                // strings. Platform is left unchanged.
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
                InstallPath = string.Empty;
                IsInstalled = false;
                Version = string.Empty;
            }
        }

        /// <summary>
        /// Checks a single folder: the one holding the Redis service executable. The exclusion
        /// report is written whether or not that folder was found.
        /// </summary>
        public override void AntiVirusExclusionCheck()
        {
            WorkSiteUtil.PrintLine("\t\tChecking Work Server AntiVirus exclusions", _settings.IsVerbose);
            // The service ImagePath can hold a quoted path with arguments. The helper on the next
            // step turns it into a file path, and its directory becomes the folder to check.
            string redisPath = RegKeyUtil.GetLocalMachineString("SYSTEM\\CurrentControlSet\\Services\\Redis", "ImagePath", RegistryView.Registry64);
            redisPath = WorkSiteUtil.GetFilePathFromServiceImagePath(redisPath);
            redisPath = Path.GetDirectoryName(redisPath);
            // Directory.Exists returns false for a null or empty path, so a missing Redis service
            // adds no entry.
            if (Directory.Exists(redisPath))
            {
                // IsExcluded takes the result of FileUtil.AntiVirusExclusionCheck run against
                // eicar.cmd inside the Redis folder.
                var distMemCacheExclusion = new AntiVirusExclusion
                {
                    Product = "Redis",
                    Path = redisPath,
                    IsExcluded = FileUtil.AntiVirusExclusionCheck(Path.Combine(redisPath, "eicar.cmd"))
                };
                // The eicar.cmd path goes into filesCopied so that it is tracked along with the
                // other files this run writes.
                _settings.filesCopied.Add(Path.Combine(redisPath, "eicar.cmd"));
                AntiVirusExclusions.Add(distMemCacheExclusion);
            }
            // Writes into SupportPath\Name\AntivirusExclusions.txt. That folder is the one
            // CheckInstallation creates when the product is found.
            WorkSiteUtil.WriteAntiVirusExclusions(this, Path.Combine(_settings.SupportPath, Name, "AntivirusExclusions.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "AntivirusExclusions.txt"));
        }

        /// <summary>
        /// Builds a list of LogInfo requests and hands it to GetLogInfo in one call. It then marks
        /// the parent output folders as created and writes the environment variables. Entries that
        /// depend on APACHE_SERVER_ROOT or WORKSITE_HOME are added only when that variable gives a
        /// non-blank path.
        /// </summary>
        public override void GetConfiguration()
        {
            WorkSiteUtil.PrintLine("\t\tGathering Work Server settings", _settings.IsVerbose);
            // Any Platform other than x86 uses the 64-bit view, including a Platform left at its
            // default when nothing was found.
            RegistryView registryView = Platform == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;
            List<LogInfo> miscLogInfo = new List<LogInfo>();
            // A registry-type entry: its source location comes from the "SAML Key File" value
            // under imDmsSvc, and the results go to the Apache\Conf output folder.
            miscLogInfo.Add(new LogInfo()
            {
                Message = "WorkSite Server SAML Cert",
                Type = LogType.Registry,
                Location = "SOFTWARE\\Interwoven\\Worksite\\imDmsSvc",
                RegistryName = "SAML Key File",
                FolderName = Path.Combine(Name, "Apache", "Conf"),
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly,
                RegistryBitness = registryView
            });

            //Get the configs from Apache
            string apachePath = string.Empty;
            string worksitePath = string.Empty;
            apachePath = WorkSiteUtil.GetPathFromEnvironmentVariable("APACHE_SERVER_ROOT");
            worksitePath = WorkSiteUtil.GetPathFromEnvironmentVariable("WORKSITE_HOME");
            // Both Apache entries take only top-level *.conf files. Files from conf\pre go to a
            // separate Pre subfolder, so names that are the same in both source folders do not
            // collide.
            if (!string.IsNullOrWhiteSpace(apachePath))
            {
                miscLogInfo.Add(new LogInfo()
                {
                    Message = "Apache Configs",
                    Type = LogType.Folder,
                    Location = Path.Combine(apachePath, "conf\\"),
                    FolderName = Path.Combine(Name, "Apache", "Conf"),
                    LogName = "*.conf",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });

                miscLogInfo.Add(new LogInfo()
                {
                    Message = "Apache Pre Configs",
                    Type = LogType.Folder,
                    Location = Path.Combine(apachePath, "conf\\pre\\"),
                    FolderName = Path.Combine(Name, "Apache", "Conf", "Pre"),
                    LogName = "*.conf",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });
            }
            if (!string.IsNullOrWhiteSpace(worksitePath))
            {
                // This entry and the next read the same web_module\conf folder into the same
                // output folder. They differ only in pattern, *.conf and *.json.
                miscLogInfo.Add(new LogInfo()
                {
                    Message = "Apache WorkSite Configs",
                    Type = LogType.Folder,
                    Location = Path.Combine(worksitePath, "web_module\\conf\\"),
                    FolderName = Path.Combine(Name, "web_module", "conf"),
                    LogName = "*.conf",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });

                miscLogInfo.Add(new LogInfo()
                {
                    Message = "Apache Log Configs",
                    Type = LogType.Folder,
                    Location = Path.Combine(worksitePath, "web_module\\conf\\"),
                    FolderName = Path.Combine(Name, "web_module", "conf"),
                    LogName = "*.json",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });
            }

            // This block has the same condition as the one above, so all five web_module entries
            // depend on WORKSITE_HOME alone.
            if (!string.IsNullOrWhiteSpace(worksitePath))
            {
                miscLogInfo.Add(new LogInfo()
                {
                    Message = "Mobility Config",
                    Type = LogType.Folder,
                    Location = Path.Combine(worksitePath, "web_module\\MobilityServer\\Config\\"),
                    FolderName = Path.Combine(Name, "web_module", "MobilityServer", "Config"),
                    LogName = "*.config",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });

                // LogName here is a single file name rather than a wildcard, so only settings.py
                // is taken from that folder.
                miscLogInfo.Add(new LogInfo()
                {
                    Message = "Control Center Settings File",
                    Type = LogType.Folder,
                    Location = Path.Combine(worksitePath, "web_module\\daldaTiaControlCenter\\"),
                    FolderName = Path.Combine(Name, "web_module", "daldaTiaControlCenter"),
                    LogName = "settings.py",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });

                miscLogInfo.Add(new LogInfo()
                {
                    Message = "Control Center Registered Plugins",
                    Type = LogType.Folder,
                    Location = Path.Combine(worksitePath, "web_module\\daldaTiaControlCenter\\plugin_root\\"),
                    FolderName = Path.Combine(Name, "web_module", "daldaTiaControlCenter", "plugin_root"),
                    LogName = "registered_plugins.json",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });
            }

            // All requests are processed together. GetLogInfo receives the shared lists so it can
            // record the files it copies and the folders it creates.
            GetLogInfo(miscLogInfo, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);

            // These are the parent output folders. GetLogInfo records only the deepest folders it
            // creates, so their parents have to be added here.
            string[] directoryString = { Name + "\\Apache", Name + "\\web_module", Name + "\\web_module\\daldaTiaControlCenter", Name + "\\web_module\\MobilityServer" };
            foreach (string dir in directoryString)
            {
                // A parent counts as created when any recorded path contains "\parent\". For
                // example, "...\Work Server\Apache\Conf" contains "\Work Server\Apache\", so
                // SupportPath\Work Server\Apache is added. The match is ordinal and
                // case-sensitive, and an entry may be added more than once across calls.
                if (_settings.directoryCreated.Any(s => s.Contains("\\" + dir + "\\")))
                {
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, dir));
                }
            }
            // Environment variables are loaded into this object first, and then written to
            // EnvironmentVariables.txt in the product folder.
            GetEnvironmentVariables();
            WorkSiteUtil.WriteEnvironmentVariables(this, Path.Combine(_settings.SupportPath, Name, "EnvironmentVariables.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "EnvironmentVariables.txt"));
        }

        /// <summary>
        /// Uses the same pattern as GetConfiguration: it collects LogInfo requests and processes
        /// them with a single GetLogInfo call at the end. The crash dump and binary entries are
        /// added only when CaptureDMP is set.
        /// </summary>
        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering Work Server Logs", _settings.IsVerbose);
            RegistryView registryView = Platform == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;
            List<LogInfo> miscLogInfo = new List<LogInfo>();
            // The location comes from the "Log File Path" registry value, and every file there is
            // taken because no LogName is set.
            miscLogInfo.Add(new LogInfo()
            {
                Message = "WorkSite Server Logs",
                Type = LogType.Registry,
                Location = "SOFTWARE\\Interwoven\\Worksite\\imDmsSvc",
                RegistryName = "Log File Path",
                FolderName = Path.Combine(Name, "Logs"),
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly,
                RegistryBitness = registryView
            });

            // Reuses the install folder from "Install Path" and keeps only its top-level *.log
            // files. The output folder is the same Logs folder as the entry above.
            miscLogInfo.Add(new LogInfo()
            {
                Message = "WorkSite Server Tools Logs",
                Type = LogType.Registry,
                Location = "SOFTWARE\\Interwoven\\Worksite\\Server Common",
                RegistryName = "Install Path",
                FolderName = Path.Combine(Name, "Logs"),
                LogName = "*.log",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly,
                RegistryBitness = registryView
            });

            miscLogInfo.Add(new LogInfo()
            {
                Message = "Directory Synch Service Logs",
                Type = LogType.Registry,
                Location = "SOFTWARE\\Interwoven\\Worksite\\imDsSyncSvc",
                RegistryName = "Log File Path",
                FolderName = Path.Combine(Name, "DsSync"),
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly,
                RegistryBitness = registryView
            });

            miscLogInfo.Add(new LogInfo()
            {
                Message = "WorkSite Rules Engine Logs",
                Type = LogType.Registry,
                Location = "SOFTWARE\\Interwoven\\Worksite\\imRulesEngine",
                RegistryName = "Log File Path",
                FolderName = Path.Combine(Name, "Rules Engine"),
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly,
                RegistryBitness = registryView
            });

            // A service-type entry located through the "redis" service. Unlike the other entries,
            // it searches all subdirectories for *.txt files.
            miscLogInfo.Add(new LogInfo()
            {
                Message = "Redis Logs",
                Type = LogType.Service,
                Location = "redis",
                FolderName = Path.Combine(Name, "Redis"),
                LogName = "*.txt",
                DisplayMessage = false,
                SearchOption = SearchOption.AllDirectories
            });


            string apachePath = string.Empty;
            string worksitePath = string.Empty;
            apachePath = WorkSiteUtil.GetPathFromEnvironmentVariable("APACHE_SERVER_ROOT");
            worksitePath = WorkSiteUtil.GetPathFromEnvironmentVariable("WORKSITE_HOME");

            if (!string.IsNullOrWhiteSpace(apachePath))
            {
                // The pattern "*.log*" also matches rotated names that carry a suffix after
                // ".log".
                miscLogInfo.Add(new LogInfo()
                {
                    Message = "Apache Logs",
                    Type = LogType.Folder,
                    Location = Path.Combine(apachePath, "logs\\"),
                    FolderName = Path.Combine(Name, "Apache", "Logs"),
                    LogName = "*.log*",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });
            }

            if (!string.IsNullOrWhiteSpace(worksitePath))
            {
                miscLogInfo.Add(new LogInfo()
                {
                    Message = "Mobility Logs",
                    Type = LogType.Folder,
                    Location = Path.Combine(worksitePath, "web_module\\MobilityServer\\Logs\\"),
                    FolderName = Path.Combine(Name, "web_module", "MobilityServer", "Logs"),
                    LogName = "*.log",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });
            }

            if (_settings.CaptureDMP)
            {
                // Dumps are read from the configured "Crash Dump Directory" when that value
                // exists. Otherwise they are read from the install folder. Both paths use the
                // pattern imDmsSvc_*.dmp.
                if (RegKeyUtil.HKLMValueExists("SOFTWARE\\Interwoven\\Worksite\\imDmsSvc", "Crash Dump Directory", registryView))
                {
                    miscLogInfo.Add(new LogInfo()
                    {
                        Message = "WorkSite Server Dump Files",
                        Type = LogType.Registry,
                        Location = "SOFTWARE\\Interwoven\\Worksite\\imDmsSvc",
                        RegistryName = "Crash Dump Directory",
                        FolderName = Path.Combine(Name, "Crash Dumps"),
                        LogName = "imDmsSvc_*.dmp",
                        DisplayMessage = false,
                        SearchOption = SearchOption.TopDirectoryOnly,
                        RegistryBitness = registryView
                    });
                }
                else
                {
                    miscLogInfo.Add(new LogInfo()
                    {
                        Message = "WorkSite Server Dump Files",
                        Type = LogType.Registry,
                        Location = "SOFTWARE\\Interwoven\\Worksite\\Server Common",
                        RegistryName = "Install Path",
                        FolderName = Path.Combine(Name, "Crash Dumps"),
                        LogName = "imDmsSvc_*.dmp",
                        DisplayMessage = false,
                        SearchOption = SearchOption.TopDirectoryOnly,
                        RegistryBitness = registryView
                    });
                }

                // The server dll and pdb are copied next to the dumps. Both come from InstallPath,
                // which CheckInstallation filled in.
                miscLogInfo.Add(new LogInfo()
                {
                    Message = "WorkSite Server imDmsSvc.dll",
                    Type = LogType.Folder,
                    Location = InstallPath,
                    FolderName = Path.Combine(Name, "Crash Dumps"),
                    LogName = "imDmsSvc.dll",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });

                miscLogInfo.Add(new LogInfo()
                {
                    Message = "WorkSite Server imDmsSvc.pdb",
                    Type = LogType.Folder,
                    Location = InstallPath,
                    FolderName = Path.Combine(Name, "Crash Dumps"),
                    LogName = "imDmsSvc.pdb",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });
            }

            // This call receives every entry added above, including the optional Apache, mobility
            // and dump entries.
            GetLogInfo(miscLogInfo, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        /// <summary>
        /// Reads the current-user and local-machine subkeys into CurrentUserRegistry and
        /// LocalMachineRegistry. It then removes credentials and exports each list to a text file
        /// in the product folder.
        /// </summary>
        public override void GetRegistry()
        {
            WorkSiteUtil.PrintLine("\t\tCapturing Work Server Registry Information", _settings.IsVerbose);
            // This view applies only to the HKLM reads. The HKCU reads below take no view
            // argument.
            RegistryView registryView = Platform == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;
            //HKCU\Software\Interwoven\WorkSite\
            CurrentUserRegistry = RegKeyUtil.GetCurrentUserSubKeys("Software\\Interwoven\\WorkSite\\imDmsSvc");
            // The first call created the list, and each later call appends to it. Running
            // GetRegistry again replaces both lists instead of adding to them.
            CurrentUserRegistry.AddRange(RegKeyUtil.GetCurrentUserSubKeys("Software\\Interwoven\\WorkSite\\DbAdmin"));
            CurrentUserRegistry.AddRange(RegKeyUtil.GetCurrentUserSubKeys("Software\\Interwoven\\WorkSite\\imFCheck"));
            CurrentUserRegistry.AddRange(RegKeyUtil.GetCurrentUserSubKeys("Software\\Interwoven\\WorkSite\\imRedDoc"));
            CurrentUserRegistry.AddRange(RegKeyUtil.GetCurrentUserSubKeys("Software\\Interwoven\\WorkSite\\imSvcMgr"));
            CurrentUserRegistry.AddRange(RegKeyUtil.GetCurrentUserSubKeys("Software\\Interwoven\\WorkSite\\Monitor"));
            // HKLM\Software\Interwoven\WorkSite\
            LocalMachineRegistry = RegKeyUtil.GetLocalMachineSubKeys("Software\\Interwoven\\WorkSite\\imDmsSvc", registryView);
            LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys("Software\\Interwoven\\WorkSite\\File Servers", registryView));
            LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys("Software\\Interwoven\\WorkSite\\KeyView", registryView));
            LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys("Software\\Interwoven\\WorkSite\\Server Common", registryView));
            LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys("Software\\Interwoven\\WorkSite\\DBAdmin", registryView));
            LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys("Software\\Interwoven\\WorkSite\\imDsSyncSvc", registryView));
            LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys("Software\\Interwoven\\WorkSite\\imRulesEngine", registryView));

            // The export bitness flag comes from the OS, not from the install Platform. The extra
            // true argument on the HKLM export is passed only there. Credentials are removed first.
            SanitizeRegistry();
            WorkSiteUtil.RegistryExport(CurrentUserRegistry, Path.Combine(_settings.SupportPath, Name, "HKCU.txt"), Environment.Is64BitOperatingSystem, false);
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKCU.txt"));
            WorkSiteUtil.RegistryExport(LocalMachineRegistry, Path.Combine(_settings.SupportPath, Name, "HKLM.txt"), Environment.Is64BitOperatingSystem, true);
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKLM.txt"));
        }

        /// <summary>
        /// This removes credential values from the captured HKLM data, in memory. GetRegistry runs
        /// it before exporting HKLM.txt, so neither that file nor support.ws holds them. It assumes
        /// GetRegistry has filled LocalMachineRegistry, because a null list throws here.
        /// </summary>
        public override void SanitizeRegistry()
        {
            // The Any check guarantees that FirstOrDefault finds the key, so no removal below runs
            // on null. Key names are compared in full, ignoring case under the current culture.
            // Each line searches the list again and removes every value with the given name.
            if (LocalMachineRegistry.Any(c => c.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imDmsSvc", StringComparison.CurrentCultureIgnoreCase)))
            {
                LocalMachineRegistry.FirstOrDefault(o => o.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imDmsSvc", StringComparison.CurrentCultureIgnoreCase)).RegistryKeyValues.RemoveAll(p => p.Name.Equals("LogonID", System.StringComparison.CurrentCultureIgnoreCase));
                LocalMachineRegistry.FirstOrDefault(o => o.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imDmsSvc", StringComparison.CurrentCultureIgnoreCase)).RegistryKeyValues.RemoveAll(p => p.Name.Equals("Password", System.StringComparison.CurrentCultureIgnoreCase));
                LocalMachineRegistry.FirstOrDefault(o => o.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imDmsSvc", StringComparison.CurrentCultureIgnoreCase)).RegistryKeyValues.RemoveAll(p => p.Name.Equals("Crypto Service Token Key", System.StringComparison.CurrentCultureIgnoreCase));
                LocalMachineRegistry.FirstOrDefault(o => o.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imDmsSvc", StringComparison.CurrentCultureIgnoreCase)).RegistryKeyValues.RemoveAll(p => p.Name.Equals("Crypto Service User Id", System.StringComparison.CurrentCultureIgnoreCase));
                LocalMachineRegistry.FirstOrDefault(o => o.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imDmsSvc", StringComparison.CurrentCultureIgnoreCase)).RegistryKeyValues.RemoveAll(p => p.Name.Equals("Crypto Service User Password", System.StringComparison.CurrentCultureIgnoreCase));
                LocalMachineRegistry.FirstOrDefault(o => o.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imDmsSvc", StringComparison.CurrentCultureIgnoreCase)).RegistryKeyValues.RemoveAll(p => p.Name.Equals("Impersonation Password", System.StringComparison.CurrentCultureIgnoreCase));
                LocalMachineRegistry.FirstOrDefault(o => o.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imDmsSvc", StringComparison.CurrentCultureIgnoreCase)).RegistryKeyValues.RemoveAll(p => p.Name.Equals("SEV Notes ID Password", System.StringComparison.CurrentCultureIgnoreCase));
                LocalMachineRegistry.FirstOrDefault(o => o.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imDmsSvc", StringComparison.CurrentCultureIgnoreCase)).RegistryKeyValues.RemoveAll(p => p.Name.Equals("EAS Admin Password", System.StringComparison.CurrentCultureIgnoreCase));
                LocalMachineRegistry.FirstOrDefault(o => o.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imDmsSvc", StringComparison.CurrentCultureIgnoreCase)).RegistryKeyValues.RemoveAll(p => p.Name.Equals("Hosted SSL Key File Password", System.StringComparison.CurrentCultureIgnoreCase));
            }
            // Matches every key under the Databases subkey, one per database, whatever its case.
            // The same set of value names is removed from each of them.
            if (LocalMachineRegistry.Any(c => c.RegistryKeyName.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\Interwoven\WorkSite\imDmsSvc\Databases\", StringComparison.CurrentCultureIgnoreCase)))
            {
                foreach (RegistrySettings reg in LocalMachineRegistry.Where(c => c.RegistryKeyName.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\Interwoven\WorkSite\imDmsSvc\Databases\", StringComparison.CurrentCultureIgnoreCase)))
                {
                    reg.RegistryKeyValues.RemoveAll(c => c.Name.Equals("HpFlow KeyFile Password", System.StringComparison.CurrentCultureIgnoreCase));
                    reg.RegistryKeyValues.RemoveAll(c => c.Name.Equals("HpFlow Proxy Password", System.StringComparison.CurrentCultureIgnoreCase));
                    reg.RegistryKeyValues.RemoveAll(c => c.Name.Equals("HpFlow Proxy UserName", System.StringComparison.CurrentCultureIgnoreCase));
                    reg.RegistryKeyValues.RemoveAll(c => c.Name.Equals("Index Server UserPwd", System.StringComparison.CurrentCultureIgnoreCase));
                    reg.RegistryKeyValues.RemoveAll(c => c.Name.Equals("Index HTTP Password", System.StringComparison.CurrentCultureIgnoreCase));
                    reg.RegistryKeyValues.RemoveAll(c => c.Name.Equals("Index Repository UserName", System.StringComparison.CurrentCultureIgnoreCase));
                    reg.RegistryKeyValues.RemoveAll(c => c.Name.Equals("Index Repository Password", System.StringComparison.CurrentCultureIgnoreCase));
                    reg.RegistryKeyValues.RemoveAll(c => c.Name.Equals("LogonID", System.StringComparison.CurrentCultureIgnoreCase));
                    reg.RegistryKeyValues.RemoveAll(c => c.Name.Equals("Password", System.StringComparison.CurrentCultureIgnoreCase));
                    reg.RegistryKeyValues.RemoveAll(c => c.Name.Equals("Digital Safe SSL Key File Password", System.StringComparison.CurrentCultureIgnoreCase));
                }
            }
            // Only LogonID and Password are removed from this service key, and only when the exact
            // key is present.
            if (LocalMachineRegistry.Any(c => c.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imDsSyncSvc", StringComparison.CurrentCultureIgnoreCase)))
            {
                LocalMachineRegistry.FirstOrDefault(o => o.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imDsSyncSvc", StringComparison.CurrentCultureIgnoreCase)).RegistryKeyValues.RemoveAll(p => p.Name.Equals("LogonID", System.StringComparison.CurrentCultureIgnoreCase));
                LocalMachineRegistry.FirstOrDefault(o => o.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imDsSyncSvc", StringComparison.CurrentCultureIgnoreCase)).RegistryKeyValues.RemoveAll(p => p.Name.Equals("Password", System.StringComparison.CurrentCultureIgnoreCase));
            }
            // Matches any HKLM key in the list whose name ends with either suffix, not only keys
            // under imDmsSvc. "DMS Parameters" does not end with "DS Parameters", so the two
            // checks below never match the same key.
            if (LocalMachineRegistry.Any(c => c.RegistryKeyName.EndsWith("DMS Parameters", System.StringComparison.CurrentCultureIgnoreCase) || c.RegistryKeyName.EndsWith("DS Parameters", System.StringComparison.CurrentCultureIgnoreCase)))
            {
                foreach (RegistrySettings reg in LocalMachineRegistry.Where(c => c.RegistryKeyName.EndsWith("DMS Parameters", System.StringComparison.CurrentCultureIgnoreCase) || c.RegistryKeyName.EndsWith("DS Parameters", System.StringComparison.CurrentCultureIgnoreCase)))
                {
                    // "DMS Parameters" keys lose both Password and Default Password. "DS
                    // Parameters" keys lose only Password.
                    if (reg.RegistryKeyName.EndsWith("DMS Parameters", System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        reg.RegistryKeyValues.RemoveAll(c => c.Name.Equals("Password", System.StringComparison.CurrentCultureIgnoreCase));
                        reg.RegistryKeyValues.RemoveAll(c => c.Name.Equals("Default Password", System.StringComparison.CurrentCultureIgnoreCase));
                    }
                    if (reg.RegistryKeyName.EndsWith("DS Parameters", System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        reg.RegistryKeyValues.RemoveAll(c => c.Name.Equals("Password", System.StringComparison.CurrentCultureIgnoreCase));
                    }
                }
            }
        }

        /// <summary>
        /// Chooses which runtime checks to run from Platform and the version range, and then writes
        /// the missing-prerequisite summary. When Version is blank, no checks run but the summary
        /// is still written.
        /// </summary>
        public override void CheckPrerequisites()
        {
            WorkSiteUtil.PrintLine("\t\tChecking Work Server Prerequisites", _settings.IsVerbose);
            if (!string.IsNullOrWhiteSpace(Version))
            {
                // System.Version is named in full because Version here is the string property.
                // Parse throws on text that is not a valid version.
                System.Version iVersion = System.Version.Parse(Version);
                if (Platform == Bitness.x86)
                {
                    // The two branches for x86 cover every version, split at 9.1.0.0.
                    if (iVersion >= System.Version.Parse("9.1.0.0"))
                    {
                        // This x86 branch checks the x64 runtimes for 9.1 and above.
                        PrerequisitesUtil.MSVisualCPP2005SP1x64(this);
                        PrerequisitesUtil.MSVisualCPP2013x64(this);
                    }
                    else if (iVersion < System.Version.Parse("9.1.0.0"))
                    {
                        PrerequisitesUtil.MSVisualCPP2005SP1x86(this);
                        PrerequisitesUtil.MSVisualCPP2008SP1x86(this);
                    }
                }
                else if (Platform == Bitness.x64)
                {
                    if (iVersion >= System.Version.Parse("9.1.0.0") && iVersion < System.Version.Parse("9.4.0.0"))
                    {
                        PrerequisitesUtil.MSVisualCPP2005SP1x64(this);
                        PrerequisitesUtil.MSVisualCPP2013x64(this);
                        PrerequisitesUtil.Python27(this);
                    }
                    else if (iVersion >= System.Version.Parse("9.4.0.0") && iVersion < System.Version.Parse("10.0.1.0"))
                    {
                        PrerequisitesUtil.MSVisualCPP2005SP1x64(this);
                        PrerequisitesUtil.MSVisualCPP2008SP1x64(this);
                        PrerequisitesUtil.MSVisualCPP2008SP1x86(this);
                        PrerequisitesUtil.MSVisualCPP2013x64(this);
                        PrerequisitesUtil.Python27(this);
                        PrerequisitesUtil.Redis(this);
                    }
                    else if (iVersion >= System.Version.Parse("10.0.1.0") && iVersion < System.Version.Parse("10.1.2.0"))
                    {
                        PrerequisitesUtil.MSVisualCPP2008SP1x64(this);
                        PrerequisitesUtil.MSVisualCPP2008SP1x86(this);
                        PrerequisitesUtil.MSVisualCPP2013x64(this);
                        PrerequisitesUtil.Python27(this);
                        PrerequisitesUtil.Redis(this);
                    }
                    else if (iVersion >= System.Version.Parse("10.1.2.0") && iVersion < System.Version.Parse("10.2.1.0"))
                    {
                        PrerequisitesUtil.MSVisualCPP2008SP1x64(this);
                        PrerequisitesUtil.MSVisualCPP2008SP1x86(this);
                        PrerequisitesUtil.MSVisualCPP2013x64(this);
                        PrerequisitesUtil.MSVisualCPP2017x64(this);
                        PrerequisitesUtil.Python27(this);
                        PrerequisitesUtil.Redis(this);
                    }
                }
            }
            WorkSiteUtil.WriteMissingPrerequisiteSummary(this, Path.Combine(_settings.SupportPath, Name, "MissingPrereqSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "MissingPrereqSummary.txt"));
        }

        /// <summary>
        /// The base class gathers the general file details first. This override then adds one
        /// product-specific file and writes FileSummary.txt.
        /// </summary>
        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing Work Server File Information", _settings.IsVerbose);
            base.GetFileInformation(runHash);
            if (System.Version.Parse(Version) < System.Version.Parse("10.2.1.0") && Directory.Exists(Path.Combine(InstallPath, @"..\web_module", "daldaTiaControlCenter")))
            {
                WorkSiteUtil.CheckForWorkSiteFile(this, Path.Combine(InstallPath, @"..\web_module", "daldaTiaControlCenter"), "imccapi.zip", true);
            }
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
        }

        /// <summary>
        /// Version must be parsable here as well. Results are appended to HealthCheck, so calling
        /// this twice adds each check twice.
        /// </summary>
        public override void RunHealthCheck()
        {
            // One extra install-path check is added for any version below 10.2.0.187. The
            // remaining checks take only Platform, which they receive to pick the registry view.
            if (System.Version.Parse(Version) < System.Version.Parse("10.2.0.187"))
            {
                HealthCheck.Add(HealthCheckUtil.CheckJune2019Security(InstallPath));
            }
            HealthCheck.Add(HealthCheckUtil.CheckAllowFolderCreationInPublicWorkspaces(Platform));
            HealthCheck.Add(HealthCheckUtil.CheckAllowFlatspaceDocuments(Platform));
            HealthCheck.Add(HealthCheckUtil.CheckAndTextQueryTerms(Platform));
            HealthCheck.Add(HealthCheckUtil.CheckDisableZeroByteFile(Platform));
            HealthCheck.Add(HealthCheckUtil.CheckBackwardCompatibleAccess(Platform));
            HealthCheck.Add(HealthCheckUtil.CheckIPV6MulticastAddress(Platform));
            HealthCheck.Add(HealthCheckUtil.CheckWorkGrantTokenExpiry(Platform));
            HealthCheck.Add(HealthCheckUtil.CheckWebContentEnabled(Platform));
            HealthCheck.Add(HealthCheckUtil.CheckAllowUnicodeData(Platform));
            HealthCheck.Add(HealthCheckUtil.CheckDefaultDocumentClass(Platform));
            // Runs last, and may set HasVerboseLogging from the "Log Mask" registry value.
            GetLogLevel();
        }

        /// <summary>
        /// Reads "Log Mask" in the view for the current platform. When the value is absent, it
        /// stays 0.
        /// </summary>
        private void GetLogLevel()
        {
            var registryView = (Platform == Bitness.x86) ? RegistryView.Registry32 : RegistryView.Registry64;
            int value = 0;
            if (RegKeyUtil.HKLMValueExists("Software\\Interwoven\\WorkSite\\imDmsSvc", "Log Mask", registryView))
            {
                value = RegKeyUtil.GetLocalMachineUInt32("Software\\Interwoven\\WorkSite\\imDmsSvc", "Log Mask", registryView);
            }

            // Only a mask of exactly 65535 sets HasVerboseLogging. Any other value leaves the flag
            // as it was rather than setting it to false.
            if (value == 65535)
            {
                HasVerboseLogging = true;
            }
        }
    }
}
