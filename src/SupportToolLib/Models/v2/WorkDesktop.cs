/*
 * Detects an installed desktop client by looking for iManRestClient.dll under the 32-bit and then
 * the 64-bit Program Files folder, then gathers diagnostics into a per-product folder under
 * _settings.SupportPath. Config and log files are described as LogInfo lists and handed to
 * GetLogInfo, and registry keys, antivirus exclusion results, prerequisite and file summaries are
 * written as text files beside them. Every method appends the paths it writes or creates to the
 * shared _settings.filesCopied and _settings.directoryCreated lists. CheckInstallation must run
 * first: it sets InstallPath, Version and Platform and creates the output folder that the other
 * methods write into. RunHealthCheck then compares Version against several thresholds and reads
 * the user's JSON and XML config files and LogConfig.xml to pick its checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Diagnostics;
using Microsoft.Win32;
using SupportTool;
using SupportTool.Models;
using static SupportTool.Program;
using static SupportTool.WorkSiteUtil;
using SupportTool.Framework;

namespace SupportToolLib.Models.v2
{
    /// <summary>
    /// Product model for the desktop client, built on Client and IProduct; each override fills the
    /// inherited lists (AntiVirusExclusions, registry lists, HealthCheck) and writes its results
    /// under SupportPath\Name.
    /// </summary>
    public class WorkDesktop : Client, IProduct
    {
        /// <summary>
        /// Run settings (verbosity, output root, tracking lists); marked NonSerialized, so
        /// serializing the model with a formatter that honours the attribute leaves this field out.
        /// </summary>
        [NonSerialized]
        private readonly Settings _settings;

        /// <summary>
        /// Sets only the display name and leaves _settings null, so the methods below that read
        /// _settings need an instance built with the Settings constructor.
        /// </summary>
        public WorkDesktop()
        {
            Name = "Work Desktop for Windows";
        }

        /// <summary>
        /// Keeps the caller's Settings object rather than a copy, so paths added to its filesCopied
        /// and directoryCreated lists are seen by the caller.
        /// </summary>
        public WorkDesktop(Settings settings)
        {
            _settings = settings;
            Name = "Work Desktop for Windows";
        }

        /// <summary>
        /// Determine if Work Desktop for Windows is installed.
        /// </summary>
        public override void CheckInstallation()
        {
            // Starts the status message that the PrintStatusLine call below finishes with Found or
            // Not Found, printed only when verbose.
            PrintStatus("Checking for Work Desktop for Windows: ", _settings.IsVerbose);
            // The 64-bit Program Files path is read from the 64-bit registry view because, in a
            // 32-bit process on a 64-bit system, the Environment API reports the x86 folder for
            // ProgramFiles.
            string lm64ProgramFiles = RegKeyUtil.GetLocalMachineString(@"SOFTWARE\Microsoft\Windows\CurrentVersion", "ProgramFilesDir", RegistryView.Registry64);
            // On a 32-bit system this special folder resolves to the only Program Files folder, so
            // the 32-bit branch still covers that case.
            string lm32ProgramFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);

            // The x86 location is tested first, so when the DLL exists in both folders the x86
            // install wins.
            if (File.Exists(Path.Combine(lm32ProgramFiles, @"daldaTia\Work\iManRestClient.dll")))
            {
                // InstallPath keeps a trailing backslash; GetLogLevel and GetLogLocation later
                // combine it with LogConfig.xml.
                InstallPath = Path.Combine(lm32ProgramFiles, @"daldaTia\Work\");
                IsInstalled = true;
                var fileVersion = FileVersionInfo.GetVersionInfo(Path.Combine(InstallPath, "iManRestClient.dll"));
                // ProductVersion is stored as the text it holds; RunHealthCheck later parses it
                // with System.Version.Parse for its version gates.
                Version = fileVersion.ProductVersion;
            }
            else if (File.Exists(Path.Combine(lm64ProgramFiles, @"daldaTia\Work\iManRestClient.dll")))
            {
                InstallPath = Path.Combine(lm64ProgramFiles, @"daldaTia\Work\");
                IsInstalled = true;
                var fileVersion = FileVersionInfo.GetVersionInfo(Path.Combine(InstallPath, "iManRestClient.dll"));
                Version = fileVersion.ProductVersion;
            }

            // Runs whether or not the client was found; any value from GetOfficeBitness other than
            // exactly "x64", including null or empty, maps to x86. Platform is passed to several
            // health checks.
            Platform = GetOfficeBitness() == "x64" ? Bitness.x64 : Bitness.x86;

            if (IsInstalled)
            {
                // Completes the status line begun above.
                PrintStatusLine("Found", true, _settings.IsVerbose);
                // The product output folder SupportPath\Name is created here and later methods
                // write their text files into it; it is added to directoryCreated only when this
                // call made it, so a folder that already existed is not recorded.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name));
                }
            }
            else
            {
                // Not found: the fields are set to empty values below so callers see empty strings
                // rather than nulls.
                PrintStatusLine("Not Found", false, _settings.IsVerbose);
                InstallPath = string.Empty;
                IsInstalled = false;
                Version = string.Empty;
            }
        }

        /// <summary>
        /// Each of five candidate folders that exists on disk yields one AntiVirusExclusion record
        /// whose IsExcluded comes from FileUtil.AntiVirusExclusionCheck on an eicar.cmd path inside
        /// that folder; folders that are absent produce no record.
        /// </summary>
        public override void AntiVirusExclusionCheck()
        {
            // Printed only in verbose mode.
            PrintLine("\t\tChecking Work Desktop for Windows AntiVirus exclusions", _settings.IsVerbose);
            // Roaming profile folder (ApplicationData) for the client.
            if (Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "daldaTia", "Work")))
            {
                var agentExclusion = new SupportToolLib.Models.Common.AntiVirusExclusion()
                {
                    Product = "daldaTia Work 10 for Office",
                    Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "daldaTia", "Work"),
                    IsExcluded = FileUtil.AntiVirusExclusionCheck(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "daldaTia", "Work", "eicar.cmd"))
                };
                // The eicar.cmd path is recorded in the shared filesCopied list after the check
                // has run for this folder.
                _settings.filesCopied.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "daldaTia", "Work", "eicar.cmd"));
                // AntiVirusExclusions is only appended to here, so calling this method twice adds
                // each existing folder twice.
                AntiVirusExclusions.Add(agentExclusion);
            }

            // Local profile folder (LocalApplicationData), checked the same way as the roaming
            // folder.
            if (Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "Work")))
            {
                var agentExclusion = new SupportToolLib.Models.Common.AntiVirusExclusion()
                {
                    Product = "daldaTia Work 10 for Office",
                    Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "Work"),
                    IsExcluded = FileUtil.AntiVirusExclusionCheck(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "Work", "eicar.cmd"))
                };
                _settings.filesCopied.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "Work", "eicar.cmd"));
                AntiVirusExclusions.Add(agentExclusion);
            }

            // Per-user temp folder from Path.GetTempPath, with the same daldaTia\Work subpath.
            if (Directory.Exists(Path.Combine(Path.GetTempPath(), "daldaTia", "Work")))
            {
                var agentExclusion = new SupportToolLib.Models.Common.AntiVirusExclusion()
                {
                    Product = "daldaTia Work 10 for Office",
                    Path = Path.Combine(Path.GetTempPath(), "daldaTia", "Work"),
                    IsExcluded = FileUtil.AntiVirusExclusionCheck(Path.Combine(Path.GetTempPath(), "daldaTia", "Work", "eicar.cmd"))
                };
                _settings.filesCopied.Add(Path.Combine(Path.GetTempPath(), "daldaTia", "Work", "eicar.cmd"));
                AntiVirusExclusions.Add(agentExclusion);
            }

            // Browser engine folder directly under the temp path, recorded under the same Product
            // label.
            if (Directory.Exists(Path.Combine(Path.GetTempPath(), "dotnetbrowser-chromium")))
            {
                var agentExclusion = new SupportToolLib.Models.Common.AntiVirusExclusion()
                {
                    Product = "daldaTia Work 10 for Office",
                    Path = Path.Combine(Path.GetTempPath(), "dotnetbrowser-chromium"),
                    IsExcluded = FileUtil.AntiVirusExclusionCheck(Path.Combine(Path.GetTempPath(), "dotnetbrowser-chromium", "eicar.cmd"))
                };
                _settings.filesCopied.Add(Path.Combine(Path.GetTempPath(), "dotnetbrowser-chromium", "eicar.cmd"));
                AntiVirusExclusions.Add(agentExclusion);
            }

            // This Chromium folder sits inside the roaming folder checked first, so when it exists
            // both the parent and this child produce records.
            if (Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"daldaTia\Work\Chromium")))
            {
                var agentExclusion = new SupportToolLib.Models.Common.AntiVirusExclusion()
                {
                    Product = "daldaTia Work 10 for Office",
                    Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"daldaTia\Work\Chromium"),
                    IsExcluded = FileUtil.AntiVirusExclusionCheck(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"daldaTia\Work\Chromium", "eicar.cmd"))
                };
                _settings.filesCopied.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"daldaTia\Work\Chromium", "eicar.cmd"));
                AntiVirusExclusions.Add(agentExclusion);
            }

            // Writes every gathered record into AntivirusExclusions.txt in the product folder,
            // which CheckInstallation created; without that folder the write target does not
            // exist.
            WriteAntiVirusExclusions(this, Path.Combine(_settings.SupportPath, Name, "AntivirusExclusions.txt"));
            // The summary file is tracked like the eicar.cmd paths above.
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "AntivirusExclusions.txt"));
        }

        /// <summary>
        /// Gather log files and configurations.
        /// </summary>
        public override void GetConfiguration()
        {
            // Printed only in verbose mode.
            PrintLine("\t\tGathering Work Desktop for Windows settings", _settings.IsVerbose);
            // Each LogInfo pairs a source folder (Location), one file mask (LogName) and a
            // destination relative to SupportPath (FolderName); all use TopDirectoryOnly, so
            // subfolders are not searched. A folder needing two masks, such as *.config and *.xml,
            // gets two entries sharing one destination. Agent Services configs are listed for both
            // the per-user LocalApplicationData folder and the machine-wide CommonApplicationData
            // folder, and the *.sdf entry is the only one with DisplayMessage false.
            var logInfos = new List<LogInfo>
            {
                new LogInfo()
                {
                    // This first entry reads from LocalApplicationData and writes into
                    // Local\Configs, while its Message text is shared with the ApplicationData
                    // entries below.
                    Message = "Work Client Roaming Configs",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),@"daldaTia\work\configs"),
                    FolderName = Path.Combine(Name, @"Local\Configs"),
                    LogName = "*.config",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "Work Client Options Config",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),@"daldaTia\work\configs"),
                    FolderName = Path.Combine(Name, @"Local\Configs"),
                    LogName = "*.xml",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "Work Client Roaming Configs",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),@"daldaTia\work\configs"),
                    FolderName = Path.Combine(Name, @"Roaming\Configs"),
                    LogName = "*.config",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "Work Client Roaming Options Config",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),@"daldaTia\work\configs"),
                    FolderName = Path.Combine(Name, @"Roaming\Configs"),
                    LogName = "*.xml",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "Work Client Roaming Configs",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),@"daldaTia\work\configs","user"),
                    FolderName = Path.Combine(Name, @"Roaming\Configs\User"),
                    LogName = "*.config",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "Work Client Home Server",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),@"daldaTia\work\homeserver"),
                    FolderName = Path.Combine(Name, @"Roaming\HomeServer"),
                    LogName = "home-server.xml",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "Work Client EM Filing DB",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),@"daldaTia\work"),
                    FolderName = Path.Combine(Name, "Roaming"),
                    LogName = "*.sdf",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "Work 10.2 Agent Services Configs",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),@"daldaTia\AgentServices\configs"),
                    FolderName = Path.Combine(Name, @"Work Agent Services\Configs"),
                    LogName = "*.xml",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "daldaTia Installer 10.2 INI Configs",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),@"daldaTia\Installer"),
                    FolderName = Path.Combine(Name, @"daldaTia Installer\Configs"),
                    LogName = "*.ini",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "daldaTia Installer 10.2 JSON Configs",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),@"daldaTia\Installer"),
                    FolderName = Path.Combine(Name, @"daldaTia Installer\Configs"),
                    LogName = "*.json",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "Work 10.2.1 Agent Services XML Configs",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),@"daldaTia\AgentServices\configs"),
                    FolderName = Path.Combine(Name, @"Work Agent Services\Configs"),
                    LogName = "*.xml",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "Work 10.2.1 Agent Services INI Configs",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),@"daldaTia\AgentServices\configs"),
                    FolderName = Path.Combine(Name, @"Work Agent Services\Configs"),
                    LogName = "*.ini",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "Work 10.2.1 Agent Services JSON Configs",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),@"daldaTia\AgentServices\configs"),
                    FolderName = Path.Combine(Name, @"Work Agent Services\Configs"),
                    LogName = "*.json",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "Work 10.2.1 Agent Services ProcessRegistry Configs",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),@"daldaTia\AgentServices\configs","ProcessRegistry"),
                    FolderName = Path.Combine(Name, @"Work Agent Services\Configs\ProcessRegistry"),
                    LogName = "*.xml",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "Work 10.2.1 Agent Services Centralized XML Configs",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),@"daldaTia\AgentServices\CentralizedConfigs"),
                    FolderName = Path.Combine(Name, @"Work Agent Services\CentralizedConfigs"),
                    LogName = "*.xml",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "Work 10.2.1 Agent Services Centralized INI Configs",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),@"daldaTia\AgentServices\CentralizedConfigs"),
                    FolderName = Path.Combine(Name, @"Work Agent Services\CentralizedConfigs"),
                    LogName = "*.ini",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "Work 10.2.1 Agent Services Centralized JSON Configs",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),@"daldaTia\AgentServices\CentralizedConfigs"),
                    FolderName = Path.Combine(Name, @"Work Agent Services\CentralizedConfigs"),
                    LogName = "*.json",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                }

            };
            // The parent folders of the destinations above are added to directoryCreated here,
            // before GetLogInfo runs, alongside whatever GetLogInfo itself records in the same
            // list.
            _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, @"Local"));
            _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, @"Roaming"));
            _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, @"Roaming\Configs"));
            _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, @"Work Agent Services"));
            // Receives the shared tracking lists so copied files and created folders are recorded
            // in the same Settings object.
            GetLogInfo(logInfos, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        /// <summary>
        /// Gather log files.
        /// </summary>
        public override void GetLogs()
        {
            // Printed only in verbose mode.
            PrintLine("\t\tGathering Work Desktop for Windows Logs", _settings.IsVerbose);
            // Built with Add calls rather than an initializer so the first entry can use the
            // folder resolved by GetLogLocation.
            var logInfos = new List<LogInfo>();
            // Reads LogConfig.xml under InstallPath, so CheckInstallation must have set
            // InstallPath; when the file or its appender path is missing, the Local
            // daldaTia\Work\Logs folder is used instead.
            string logLocation = GetLogLocation();
            // Only *.log files directly in the resolved folder are taken.
            logInfos.Add(new LogInfo()
            {
                Message = "Work Client Local Logs",
                Type = LogType.Folder,
                Location = logLocation,
                FolderName = Path.Combine(Name, @"Local\Logs"),
                LogName = "*.log",
                DisplayMessage = true,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // The ADFS folder holds two kinds of files, so it is listed twice, here for *.txt and
            // below for *.log, both into the same destination.
            logInfos.Add(new LogInfo()
            {
                Message = "Work Client Local SAML Logs",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"daldaTia", "Work", "Logs", "ADFS"),
                FolderName = Path.Combine(Name, @"Local\Logs\ADFS"),
                LogName = "*.txt",
                DisplayMessage = true,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // Second mask for the same ADFS folder as the entry above.
            logInfos.Add(new LogInfo()
            {
                Message = "Work Client Local SAML Logs",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"daldaTia", "Work", "Logs", "ADFS"),
                FolderName = Path.Combine(Name, @"Local\Logs\ADFS"),
                LogName = "*.log",
                DisplayMessage = true,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // MAPI logs from their own subfolder under the Local log folder.
            logInfos.Add(new LogInfo()
            {
                Message = "Work Client Local MAPI Logs",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"daldaTia", "Work", "Logs", "WSMAPIEx"),
                FolderName = Path.Combine(Name, @"Local\Logs\WSMAPIEx"),
                LogName = "*.log",
                DisplayMessage = true,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // Agent Services logs from the per-user LocalApplicationData location, *.txt mask.
            logInfos.Add(new LogInfo()
            {
                Message = "Work 10.2 Agent Services Logs",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),@"daldaTia\AgentServices\Logs"),
                FolderName = Path.Combine(Name, @"Work Agent Services\Logs"),
                LogName = "*.txt",
                DisplayMessage = true,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // Same per-user Agent Services folder, *.log mask.
            logInfos.Add(new LogInfo()
            {
                Message = "Work 10.2 Agent Services Logs",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),@"daldaTia\AgentServices\Logs"),
                FolderName = Path.Combine(Name, @"Work Agent Services\Logs"),
                LogName = "*.log",
                DisplayMessage = true,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // Agent Services logs from the machine-wide CommonApplicationData location; they go to
            // the same Work Agent Services\Logs destination as the per-user ones above.
            logInfos.Add(new LogInfo()
            {
                Message = "Work 10.2.1 Agent Services Logs",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),@"daldaTia\AgentServices\Logs"),
                FolderName = Path.Combine(Name, @"Work Agent Services\Logs"),
                LogName = "*.txt",
                DisplayMessage = true,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // Machine-wide Agent Services folder, *.log mask.
            logInfos.Add(new LogInfo()
            {
                Message = "Work 10.2.1 Agent Services Logs",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),@"daldaTia\AgentServices\Logs"),
                FolderName = Path.Combine(Name, @"Work Agent Services\Logs"),
                LogName = "*.log",
                DisplayMessage = true,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // SDK logs are collected separately from the client's own logs, into an SDK subtree of
            // the product folder.
            logInfos.Add(new LogInfo()
            {
                Message = "SDK Logs",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),@"daldaTia\SDK\Logs"),
                FolderName = Path.Combine(Name, @"SDK\Logs"),
                LogName = "*.log",
                DisplayMessage = true,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // SDK ADFS folder, *.txt mask.
            logInfos.Add(new LogInfo()
            {
                Message = "SDK SAML Logs",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),@"daldaTia\SDK\Logs","ADFS"),
                FolderName = Path.Combine(Name, @"SDK\Logs\ADFS"),
                LogName = "*.txt",
                DisplayMessage = true,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // SDK ADFS folder, *.log mask.
            logInfos.Add(new LogInfo()
            {
                Message = "SDK SAML Logs",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),@"daldaTia\SDK\Logs","ADFS"),
                FolderName = Path.Combine(Name, @"SDK\Logs\ADFS"),
                LogName = "*.log",
                DisplayMessage = true,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            // Parent folders Local\Logs and SDK are registered before GetLogInfo runs; the Work
            // Agent Services parent was already added by GetConfiguration.
            _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, @"Local\Logs"));
            _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, @"SDK"));
            // Copies every matching file and records results in the shared Settings lists.
            GetLogInfo(logInfos, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        /// <summary>
        /// Gather registry values.
        /// </summary>
        public override void GetRegistry()
        {
            // Printed only in verbose mode.
            PrintLine("\t\tCapturing Work Desktop for Windows Registry Information", _settings.IsVerbose);

            // The daldaTia keys under HKLM are read from both the 32-bit and the 64-bit registry
            // views, because either view may hold them.
            CurrentUserRegistry.AddRange(RegKeyUtil.GetCurrentUserSubKeys(@"Software\daldaTia"));
            // 32-bit view of the daldaTia tree.
            LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"Software\daldaTia", RegistryView.Registry32));
            // 64-bit view of the same tree; entries from both views land in the same
            // LocalMachineRegistry list.
            LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"Software\daldaTia", RegistryView.Registry64));

            // Current-user class and file-extension keys for the .nrl type.
            CurrentUserRegistry.AddRange(RegKeyUtil.GetCurrentUserSubKeys(@"Software\Classes\Nrl"));
            CurrentUserRegistry.AddRange(RegKeyUtil.GetCurrentUserSubKeys(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.nrl"));
            // The machine-wide Nrl class key is read only from the 64-bit view.
            LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"Software\Classes\Nrl", RegistryView.Registry64));
            // Office add-in registration keys for Outlook, Word, Excel and PowerPoint are read
            // from the 32-bit view here and from the 64-bit view in the next block, so they are
            // captured whichever Office bitness registered them.
            LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"Software\Microsoft\Office\Outlook\Addins\daldaTia.Outlook.VstoAddIn.15", RegistryView.Registry32));
            LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"SOFTWARE\Microsoft\Office\Word\Addins\daldaTia.WordVstoAddIn.15", RegistryView.Registry32));
            LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"Software\Microsoft\Office\Excel\Addins\daldaTia.ExcelVstoAddIn.15", RegistryView.Registry32));
            LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"Software\Microsoft\Office\PowerPoint\Addins\daldaTia.PowerPointVstoAddIn.15", RegistryView.Registry32));
            // 64-bit view of the same four add-in keys.
            LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"Software\Microsoft\Office\Outlook\Addins\daldaTia.Outlook.VstoAddIn.15", RegistryView.Registry64));
            LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"SOFTWARE\Microsoft\Office\Word\Addins\daldaTia.WordVstoAddIn.15", RegistryView.Registry64));
            LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"Software\Microsoft\Office\Excel\Addins\daldaTia.ExcelVstoAddIn.15", RegistryView.Registry64));
            LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"Software\Microsoft\Office\PowerPoint\Addins\daldaTia.PowerPointVstoAddIn.15", RegistryView.Registry64));

            // HKCU keys go to HKCU.txt; the final false argument differs from the true used for
            // the HKLM export below.
            RegistryExport(CurrentUserRegistry, Path.Combine(_settings.SupportPath, Name, "HKCU.txt"), Environment.Is64BitOperatingSystem, false);
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKCU.txt"));
            // All HKLM keys from both views go to HKLM.txt in the product folder.
            RegistryExport(LocalMachineRegistry, Path.Combine(_settings.SupportPath, Name, "HKLM.txt"), Environment.Is64BitOperatingSystem, true);
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKLM.txt"));
        }

        /// <summary>
        /// Runs the prerequisite checks and writes their summary into the product folder.
        /// </summary>
        public override void CheckPrerequisites()
        {
            // Printed only in verbose mode.
            PrintLine("\t\tChecking Work Desktop for Windows Prerequisites", _settings.IsVerbose);
            // The one prerequisite check run here; it receives this product object, and the
            // summary written next is built from the same object.
            PrerequisitesUtil.MSSQLCE40x64(this);
            // Must follow the checks above so the summary includes their results.
            SupportTool.WorkSiteUtil.WriteMissingPrerequisiteSummary(this, Path.Combine(_settings.SupportPath, Name, "MissingPrereqSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "MissingPrereqSummary.txt"));
        }

        /// <summary>
        /// Lets the base class gather file details, then writes them out as FileSummary.txt.
        /// </summary>
        public override void GetFileInformation(bool runHash)
        {
            // Printed only in verbose mode.
            PrintLine("\t\tCapturing Work Desktop for Windows File Information", _settings.IsVerbose);
            // runHash is passed through unchanged to the base implementation.
            base.GetFileInformation(runHash);
            // Written after the base call so the summary reflects what it gathered.
            WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
        }

        /// <summary>
        /// Appends health-check results to HealthCheck in a fixed order; some checks depend on
        /// Version, on installed software, on the environment or on the user's config files.
        /// </summary>
        public override void RunHealthCheck()
        {
            // Printed only in verbose mode.
            PrintLine("\t\tRunning Work Desktop for Windows Health Check", _settings.IsVerbose);
            // These checks run on every call, whatever the version or config.
            this.HealthCheck.Add(HealthCheckUtil.CheckRenderForMonitorDPI());
            this.HealthCheck.Add(HealthCheckUtil.CheckBrowserProxy());
            this.HealthCheck.Add(HealthCheckUtil.CheckMyiManLocal());
            // Office load-behaviour checks take Platform, set by CheckInstallation.
            this.HealthCheck.Add(HealthCheckUtil.CheckWork10WordLoadBehavior(Platform));
            this.HealthCheck.Add(HealthCheckUtil.CheckWork10ExcelLoadBehavior(Platform));
            this.HealthCheck.Add(HealthCheckUtil.CheckWork10PowerPointLoadBehavior(Platform));
            this.HealthCheck.Add(HealthCheckUtil.CheckWork10EMLoadBehavior(Platform));
            this.HealthCheck.Add(HealthCheckUtil.CheckWork10WordDoNotDisable());
            this.HealthCheck.Add(HealthCheckUtil.CheckWork10ExcelDoNotDisable());
            this.HealthCheck.Add(HealthCheckUtil.CheckWork10PowerPointDoNotDisable());
            this.HealthCheck.Add(HealthCheckUtil.CheckWork10EMDoNotDisable());
            this.HealthCheck.Add(HealthCheckUtil.CheckDisableHardwareAcceleration());
            this.HealthCheck.Add(HealthCheckUtil.CheckOutlookBitness());
            if (System.Version.Parse(Version) >= System.Version.Parse("10.2.0.224")) { this.HealthCheck.Add(HealthCheckUtil.CheckEnableChromiumBrowser(Platform)); }
            if (System.Version.Parse(Version) >= System.Version.Parse("10.2.1.0"))
            { 
                this.HealthCheck.Add(HealthCheckUtil.CheckWork10WordAutoRecovery());
                this.HealthCheck.Add(HealthCheckUtil.CheckWork10ExcelAutoRecovery());
                this.HealthCheck.Add(HealthCheckUtil.CheckWork10PowerPointAutoRecovery());
            }
            // Adobe protected-mode check only when GetVersionFromAppPath returns a non-blank
            // version for AcroRd32.exe.
            if (!string.IsNullOrWhiteSpace(GetVersionFromAppPath("AcroRd32.exe"))) { this.HealthCheck.Add(HealthCheckUtil.CheckAdobeProtectedMode(Platform)); }
            // Two extra checks when RdsUtil reports a Citrix XenApp session.
            if (SupportTool.Framework.RdsUtil.IsCitrixXenApp()) 
            { 
                this.HealthCheck.Add(HealthCheckUtil.CheckWork10SecuredLocalHost(Platform)); 
                this.HealthCheck.Add(HealthCheckUtil.CheckWork10HonorSrcPortRequest(Platform));
            }
            // Null when imEMM.config is absent from both profile folders or cannot be parsed,
            // which skips the checks in this block.
            var emmconfig = GetEmmConfig();
            if (emmconfig != null)
            {
                // Fields absent from the parsed config fall back to defaults: paint cycle count 3
                // here, and 0, 1 and "false" in the checks that follow.
                this.HealthCheck.Add(HealthCheckUtil.CheckWork10PaintCycleCount(emmconfig?.tree_icon_paint?.paint_cycle_count ?? 3));
                this.HealthCheck.Add(HealthCheckUtil.CheckWork10DisableDefaultSuggestion(emmconfig?.emm_config?.DisableDefaultSuggestion ?? 0));
                if (System.Version.Parse(Version) >= System.Version.Parse("10.2.0.224"))
                {
                    this.HealthCheck.Add(HealthCheckUtil.CheckWork10LoginOnStartup(emmconfig?.emm_config?.LoginOnStartup ?? 1));
                    this.HealthCheck.Add(HealthCheckUtil.CheckWork10ProcessMappedFoldersOnStartup(emmconfig?.wcs_config?.ProcessMappedFoldersOnStartup ?? "false"));
                }
            }
            // Both lookups return null when their files are missing, and each use below copes with
            // that.
            var imWorkOptionsConfig = GetWorkOptions();
            var updateManagementConfiguration = GetUpdateManagerConfig();
            // Looks in the options section named "common" for the key
            // iwAllowIWLCallsFromSpecifiedBrowsers. When no section or key matches,
            // DefaultIfEmpty().First() yields null, the ?. chain carries it through, and ??
            // supplies "edge"; the same pattern is used in the checks below.
            this.HealthCheck.Add(HealthCheckUtil.CheckiwAllowIWLCallsFromSpecifiedBrowsers(imWorkOptionsConfig?.Options?.Where(
                o => o.Name == "common")?.DefaultIfEmpty()?.First()?.Keys?.Where(
                    o => o.Name == "iwAllowIWLCallsFromSpecifiedBrowsers")?.DefaultIfEmpty()?.First()?.Value ?? "edge"));
            if (System.Version.Parse(Version) >= System.Version.Parse("10.1.3.38")) { this.HealthCheck.Add(HealthCheckUtil.CheckiwPurgeRecentAgeThreshold(imWorkOptionsConfig?.Options?.Where(
                o => o.Name == "common")?.DefaultIfEmpty()?.First()?.Keys?.Where(
                    o => o.Name == "iwPurgeRecentAgeThreshold")?.DefaultIfEmpty()?.First()?.Value ?? "30")); }
            if (System.Version.Parse(Version) >= System.Version.Parse("10.2.0.141")) { this.HealthCheck.Add(HealthCheckUtil.CheckValidateCheckoutLocation(imWorkOptionsConfig?.Options?.Where(
                o => o.Name == "common")?.DefaultIfEmpty()?.First()?.Keys?.Where(
                    o => o.Name == "ValidateCheckoutLocation")?.DefaultIfEmpty()?.First()?.Value ?? "Y", SupportTool.Framework.RdsUtil.IsCitrixXenApp())); }
            // Null when UpdateManagerConfiguration.xml is missing, which skips both update checks.
            if (updateManagementConfiguration != null) 
            { 
                // The menu key comes from the "workagent" section and is lowercased before
                // comparison, with "n" when it is absent.
                this.HealthCheck.Add(HealthCheckUtil.CheckHideAgentAutoUpdateMenu(updateManagementConfiguration.IsAutoUpdateEnabled,
                    imWorkOptionsConfig?.Options?.Where(
                        o => o.Name == "workagent")?.DefaultIfEmpty()?.First()?.Keys?.Where(
                            o => o.Name == "HideAgentAutoUpdateMenu")?.DefaultIfEmpty()?.First()?.Value?.ToLower() ?? "n"));
                // Reports the auto-update setting itself.
                this.HealthCheck.Add(HealthCheckUtil.CheckIsAutoUpdateEnabled(updateManagementConfiguration.IsAutoUpdateEnabled));
            }

            // Must run before the log-level check; it only ever sets HasVerboseLogging to true, so
            // without a DEBUG logger the property keeps whatever value it already held.
            GetLogLevel();
            // Last check added, after the flag has been read from LogConfig.xml.
            this.HealthCheck.Add(HealthCheckUtil.CheckWork10LogLevel(HasVerboseLogging));
        }

        /// <summary>
        /// Reads update-manager settings from the machine-wide CommonApplicationData location only.
        /// </summary>
        private UpdateManagerConfiguration GetUpdateManagerConfig()
        {
            string configsPath;
            // No per-user fallback: a missing file returns null.
            if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "daldaTia", "AgentServices", "configs", @"UpdateManagerConfiguration.xml")))
                    { configsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "daldaTia", "AgentServices", "configs", @"UpdateManagerConfiguration.xml"); }
            else { return null; }

            // The result is deserialized as XML.
            return XmlUtil.Deserialize<UpdateManagerConfiguration>(configsPath);
        }

        /// <summary>
        /// Loads imEMM.config as JSON, preferring LocalApplicationData over ApplicationData, and
        /// returns null when neither file exists or parsing fails.
        /// </summary>
        private imEmmConfig GetEmmConfig()
        {
            string configsPath;
            if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "work", "configs", @"imEMM.config")))
                { configsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "work", "configs", @"imEMM.config"); }
            else if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "daldaTia", "work", "configs", @"imEMM.config")))
                { configsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "daldaTia", "work", "configs", @"imEMM.config"); }
            else { return null; }
            // Any exception while reading or deserializing is caught and turned into null, which
            // RunHealthCheck treats as having no config.
            try
            {
                // The file holds JSON despite its .config extension, so the data-contract JSON
                // serializer maps it onto imEmmConfig.
                var ser = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(imEmmConfig));
                // Carriage returns, newlines and tabs are stripped before the text is turned into
                // bytes; encoding with ASCII turns any non-ASCII character into '?'.
                var jsonString = File.ReadAllText(configsPath).Replace("\r", "").Replace("\n", "").Replace("\t", "");
                using (MemoryStream stream = new MemoryStream(Encoding.ASCII.GetBytes(jsonString)))
                {
                    // The stream is disposed after ReadObject returns.
                    return (imEmmConfig)ser.ReadObject(stream);
                }
            }
            catch { return null; }
            
        }

        /// <summary>
        /// Finds imWorkOptions.xml in the same Local-then-Roaming order as GetEmmConfig and returns
        /// null when neither copy exists.
        /// </summary>
        private imWorkOptions GetWorkOptions()
        {
            string configsPath;
            if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "work", "configs", @"imWorkOptions.xml")))
                { configsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "work", "configs", @"imWorkOptions.xml"); }
            else if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "daldaTia", "work", "configs", @"imWorkOptions.xml")))
                { configsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "daldaTia", "work", "configs", @"imWorkOptions.xml"); }
            else { return null; }
            // Unlike GetEmmConfig, this call has no try/catch around it here.
            return XmlUtil.Deserialize<imWorkOptions>(configsPath);
        }

        /// <summary>
        /// Sets HasVerboseLogging when LogConfig.xml under InstallPath gives the logger named
        /// Worklog a DEBUG level.
        /// </summary>
        private void GetLogLevel()
        {
            // Same file that GetLogLocation reads for the log folder.
            var logConfigPath = Path.Combine(InstallPath, "LogConfig.xml");

            // No config file leaves HasVerboseLogging unchanged.
            if (!File.Exists(logConfigPath))
            {
                return;
            }

            var logConfig = XmlUtil.Deserialize<LogConfig>(logConfigPath);
            if (logConfig != null)//Obtain log level from log4net.Loggers
            {
                // Only the first logger named exactly Worklog is examined.
                var worklogLogger = logConfig.Log4net?.Loggers?.FirstOrDefault(o => o.Name == "Worklog");
                // Upper-casing makes the comparison case-insensitive, so "debug" counts; any other
                // level, or a missing level, leaves the flag unchanged.
                if (worklogLogger?.Level?.Value?.ToUpperInvariant() == "DEBUG")
                {
                    HasVerboseLogging = true;
                }
            }
        }

        /// <summary>
        /// Returns the folder holding the client's rolling log files. The folder named by the
        /// RollingFileAppender in LogConfig.xml is preferred, and the per-user
        /// Local\daldaTia\Work\Logs folder is the fallback.
        /// </summary>
        private string GetLogLocation()
        {
            // Depends on InstallPath from CheckInstallation.
            var logConfigPath = Path.Combine(InstallPath, "LogConfig.xml");
            if (!File.Exists(logConfigPath))
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "Work", "Logs");
            }

            // The file is deserialized as XML into LogConfig.
            var logConfig = XmlUtil.Deserialize<LogConfig>(logConfigPath);
            if (logConfig != null)//Obtain log location from log4net.Appenders
            {
                // Takes the conversionPattern value of the first appender of type
                // RollingFileAppender; any missing link in the chain gives null, which becomes
                // empty on the next line.
                var conversionPattern = logConfig?.Log4net?.Appenders?.FirstOrDefault(o => o.Type == "log4net.Appender.RollingFileAppender")?.file?.conversionPattern?.Value;
                conversionPattern = conversionPattern ?? string.Empty;
                
                // A blank pattern skips straight to the default folder below.
                if (!string.IsNullOrWhiteSpace(conversionPattern))
                {
                    // Same lookup as above, now without null guards, which the non-blank check has
                    // just made safe. GetDirectoryName drops the file name, e.g.
                    // ${TEMP}\Logs\client.log becomes ${TEMP}\Logs.
                    var appenderLocation = logConfig.Log4net.Appenders.FirstOrDefault(o => o.Type == "log4net.Appender.RollingFileAppender").file.conversionPattern.Value;
                    appenderLocation = Path.GetDirectoryName(appenderLocation);

                    // Expands one leading ${NAME} token from the environment. For ${TEMP}\Logs,
                    // IndexOf("}") is 6, Substring(2, 4) gives TEMP, and Substring(0, 7) gives
                    // ${TEMP}, which is replaced by that variable's value.
                    if (appenderLocation.StartsWith("${"))
                    {
                        var keyName = appenderLocation.Substring(2, appenderLocation.IndexOf("}") - 2);
                        keyName = Environment.GetEnvironmentVariable(keyName);
                        appenderLocation = appenderLocation.Replace(appenderLocation.Substring(0, appenderLocation.IndexOf("}") + 1), keyName);
                    }
                    // The configured folder is used only if it exists; otherwise control falls
                    // through to the default.
                    if (Directory.Exists(appenderLocation))
                    {
                        return appenderLocation;
                    }
                }
            }

            // Shown only in verbose mode; reached when the config has no usable appender path or
            // that folder does not exist.
            PrintLine("\t\t\tUnable to read log location from config file.  Using default location.", _settings.IsVerbose);
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "Work", "Logs");
        }
    }
}
