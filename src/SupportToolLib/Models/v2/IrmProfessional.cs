/*
 * Detects the IRM desktop client for records managers from a registry value and collects its
 * config, barcode config, user settings and logs into SupportPath\Name. CheckInstallation reads
 * the Home value under HKLM SOFTWARE\Interwoven\iManageRM\KeyView\General, tried through the
 * 64-bit registry view first and then the 32-bit view. It takes the parent of that path as the
 * install folder and accepts it if any of three known exe names is present there. The resulting
 * InstallPath feeds GetConfiguration, and the folder it creates receives all output. Collecting
 * methods build LogInfo lists for the inherited GetLogInfo, sharing the settings' filesCopied and
 * directoryCreated lists.
 */
using Microsoft.Win32;
using SupportTool;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using SupportToolLib.Models.v2;

namespace SupportToolLib.Models.v2
{
    public class IrmProfessional : Client, IProduct
    {
        /// <summary>
        /// Source of SupportPath, verbosity and the shared tracking lists. It is readonly, set only
        /// by the settings constructor, and kept out of binary serialization.
        /// </summary>
        [NonSerialized]
        private readonly SupportTool.Models.Settings _settings;

        /// <summary>
        /// Sets only Name and leaves _settings null, while every non-empty method here dereferences
        /// it.
        /// </summary>
        public IrmProfessional()
        {
            this.Name = "IRM Desktop Client for Records Managers";
        }

        public IrmProfessional(SupportTool.Models.Settings settings)
        {
            _settings = settings;
            this.Name = "IRM Desktop Client for Records Managers";
        }

        /// <summary>
        /// The same registry key and value are read by the IRM Desktop Client for Users probe. The
        /// two products are told apart only by the exe names checked below, so both can be detected
        /// from one install folder.
        /// </summary>
        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for IRM Desktop Client for Records Managers: ", _settings.IsVerbose);

            // Stays empty when neither registry view holds a usable Home value, which skips the
            // exe checks entirely.
            string workSiteLocation = string.Empty;
 
            // The 32-bit view is tried only when the 64-bit value is null, empty or whitespace.
            // Each branch reads the value once to test it and again to keep it.
            if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString("SOFTWARE\\Interwoven\\iManageRM\\KeyView\\General", "Home", RegistryView.Registry64)))
            {
                workSiteLocation = RegKeyUtil.GetLocalMachineString("SOFTWARE\\Interwoven\\iManageRM\\KeyView\\General", "Home", RegistryView.Registry64);
                // GetDirectoryName drops the last path segment, e.g. a Home of C:\Program
                // Files\iManage\RM\KeyView gives C:\Program Files\iManage\RM.
                workSiteLocation = Path.GetDirectoryName(workSiteLocation);
                // Platform records which registry view supplied the value. It is set before the
                // exes are checked, so it stays set even when no exe is found.
                this.Platform = Bitness.x64;
            }
            else if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString("SOFTWARE\\Interwoven\\iManageRM\\KeyView\\General", "Home", RegistryView.Registry32)))
            {
                workSiteLocation = RegKeyUtil.GetLocalMachineString("SOFTWARE\\Interwoven\\iManageRM\\KeyView\\General", "Home", RegistryView.Registry32);
                workSiteLocation = Path.GetDirectoryName(workSiteLocation);
                this.Platform = Bitness.x86;
            }

            if (!string.IsNullOrWhiteSpace(workSiteLocation))
            {
                // Any one of the three exe names is enough to count as installed.
                bool iManage = File.Exists(Path.Combine(workSiteLocation, "iManageRM.exe"));
                bool worksite = File.Exists(Path.Combine(workSiteLocation, "WorksiteRM.exe"));
                bool autonomy = File.Exists(Path.Combine(workSiteLocation, "AutonomyIRM.exe"));

                if (iManage || worksite || autonomy)
                {
                    this.InstallPath = workSiteLocation;
                    this.IsInstalled = true;
                    FileVersionInfo fileVersion;

                    // Version is taken from the first exe present in the order iManageRM,
                    // WorksiteRM, AutonomyIRM. For example, with only WorksiteRM.exe and
                    // AutonomyIRM.exe present, WorksiteRM.exe is read.
                    if (iManage)
                    {
                        fileVersion = FileVersionInfo.GetVersionInfo(Path.Combine(workSiteLocation, "iManageRM.exe"));
                    }
                    else if (worksite)
                    {
                        fileVersion = FileVersionInfo.GetVersionInfo(Path.Combine(workSiteLocation, "WorksiteRM.exe"));
                    }
                    else
                    {
                        fileVersion = FileVersionInfo.GetVersionInfo(Path.Combine(workSiteLocation, "AutonomyIRM.exe"));
                    }

                    this.Version = fileVersion.ProductVersion;
                }
            }

            // The code above only sets IsInstalled to true, so a true value held before the call
            // also lands here.
            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                // The output folder is added to directoryCreated only when this call creates it.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name));
                }
            }
            else
            {
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
                // Empties InstallPath and Version; Platform keeps any value set by the registry
                // branch above.
                this.InstallPath = string.Empty;
                this.IsInstalled = false;
                this.Version = string.Empty;
            }
        }

        /// <summary>
        /// Does nothing, as do GetRegistry, CheckPrerequisites and RunHealthCheck below.
        /// </summary>
        public override void AntiVirusExclusionCheck()
        {
        }

        public override void GetConfiguration()
        {
            WorkSiteUtil.PrintLine("\t\tGathering IRM Desktop Client for Records Managers settings", _settings.IsVerbose);

            List<LogInfo> log = new List<LogInfo>();

            // Top-level *.config files of the install folder go into SupportPath\Name.
            log.Add(new LogInfo { Message = "IRM Desktop Client for Records Managers config", Type = LogType.Folder, Location = this.InstallPath, FolderName = Name, LogName = "*.config", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });
            // BarcodeConfig.xml is read from the Config subfolder of the install folder and kept
            // in its own Name\Config output folder, separate from the other config files.
            log.Add(new LogInfo { Message = "IRM Barcode config", Type = LogType.Folder, Location = Path.Combine(this.InstallPath, "Config"), FolderName = Path.Combine(Name, "Config"), LogName = "BarcodeConfig.xml", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });
            // Both user-settings entries read %APPDATA%\imanage\recordsmanager into Name\AppData
            // and differ only in pattern (*.xml, *.config).
            log.Add(new LogInfo { Message = "IRM Desktop Client for Records Managers user settings", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "imanage", "recordsmanager"), FolderName = Path.Combine(Name, "AppData"), LogName = "*.xml", DisplayMessage = false, SearchOption = System.IO.SearchOption.TopDirectoryOnly });
            log.Add(new LogInfo { Message = "IRM Desktop Client for Records Managers user settings", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "imanage", "recordsmanager"), FolderName = Path.Combine(Name, "AppData"), LogName = "*.config", DisplayMessage = false, SearchOption = System.IO.SearchOption.TopDirectoryOnly });

            GetLogInfo(log, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering IRM Desktop Client for Records Managers Logs", _settings.IsVerbose);
            List<LogInfo> log = new List<LogInfo>();
            // All six log entries read the top level of %APPDATA%\imanage\recordsmanager\logs into
            // Name\AppData\logs. They differ only in file pattern, and the two WOMDotNet entries
            // share the same Message text. The trailing * also matches suffixed names such as
            // RecordManagerUI.log.txt.1.
            log.Add(new LogInfo { Message = "IRM Desktop Client for Records Managers logs", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "imanage", "recordsmanager", "logs"), FolderName = Path.Combine(Name, "AppData", "logs"), LogName = "RecordManagerUI.log.txt*", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });
            log.Add(new LogInfo { Message = "IRM Desktop Client for Records Managers WOMDotNet logs", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "imanage", "recordsmanager", "logs"), FolderName = Path.Combine(Name, "AppData", "logs"), LogName = "iManageRM.exe-WOMDotNet.log.txt*", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });
            log.Add(new LogInfo { Message = "IRM Desktop Client for Records Managers WOMDotNet logs", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "imanage", "recordsmanager", "logs"), FolderName = Path.Combine(Name, "AppData", "logs"), LogName = "iManageRMRequestNotification.exe-WOMDotNet.log.txt*", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });
            log.Add(new LogInfo { Message = "IRM Desktop Client for Records Managers Request Notification logs", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "imanage", "recordsmanager", "logs"), FolderName = Path.Combine(Name, "AppData", "logs"), LogName = "RequestNotification.log.txt*", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });
            // The Users desktop client collector lists the same two barcode patterns. With both
            // products detected, these files are requested twice, once into each product's own
            // folder.
            log.Add(new LogInfo { Message = "IRM Barcode logs", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "imanage", "recordsmanager", "logs"), FolderName = Path.Combine(Name, "AppData", "logs"), LogName = "IRMBarCode.log.txt*", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });
            log.Add(new LogInfo { Message = "IRM Barcode WOMDotNet logs", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "imanage", "recordsmanager", "logs"), FolderName = Path.Combine(Name, "AppData", "logs"), LogName = "iManageRMBarcode.exe-WOMDotNet.log.txt*", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });
            // Adds Name\AppData to directoryCreated unconditionally, before GetLogInfo runs.
            _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, "AppData"));

            GetLogInfo(log, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetRegistry()
        {
        }

        public override void CheckPrerequisites()
        {
        }

        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing IRM Desktop Client for Records Managers File Information", _settings.IsVerbose);
            // The base step runs before the summary is written, so any state it sets on this
            // object is there when WriteFileSummary reads this.
            base.GetFileInformation(runHash);
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
            // The summary file bypasses GetLogInfo, so its path is added to filesCopied directly.
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
        }

        public override void RunHealthCheck()
        {
        }
    }
}
