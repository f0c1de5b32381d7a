/*
 * Detects the IRM desktop client for users and collects its config, user settings and logs into
 * SupportPath\Name. CheckInstallation reads the Home value under HKLM
 * SOFTWARE\Interwoven\iManageRM\KeyView\General, trying the 64-bit registry view before the 32-bit
 * one. It uses the parent folder of that value and accepts it if one of three Standard-suffixed
 * exe names exists there. The InstallPath it sets feeds GetConfiguration, and the folder it
 * creates receives the output. Collecting methods pass LogInfo lists, with the settings' shared
 * filesCopied and directoryCreated lists, to the inherited GetLogInfo.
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
    public class IrmStandard : Client, IProduct
    {
        /// <summary>
        /// Holds the output root, verbosity and shared lists. It is readonly, assigned only by the
        /// settings constructor, and marked [NonSerialized].
        /// </summary>
        [NonSerialized]
        private readonly SupportTool.Models.Settings _settings;

        /// <summary>
        /// Leaves _settings null, which every non-empty method below dereferences.
        /// </summary>
        public IrmStandard()
        {
            this.Name = "IRM Desktop Client for Users";
        }

        public IrmStandard(SupportTool.Models.Settings settings)
        {
            _settings = settings;
            this.Name = "IRM Desktop Client for Users";
        }

        /// <summary>
        /// Reads the same registry value as the records-manager desktop client probe. Only the
        /// Standard exe names checked below tell the two apart.
        /// </summary>
        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for IRM Desktop Client for Users: ", _settings.IsVerbose);

            string workSiteLocation = string.Empty;

            // The 64-bit view wins whenever it holds a non-blank value; otherwise the 32-bit view
            // is tried.
            if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString("SOFTWARE\\Interwoven\\iManageRM\\KeyView\\General", "Home", RegistryView.Registry64)))
            {
                workSiteLocation = RegKeyUtil.GetLocalMachineString("SOFTWARE\\Interwoven\\iManageRM\\KeyView\\General", "Home", RegistryView.Registry64);
                // Keeps the parent of the Home path, e.g. C:\Program Files\iManage\RM\KeyView
                // becomes C:\Program Files\iManage\RM.
                workSiteLocation = Path.GetDirectoryName(workSiteLocation);
                // Platform is assigned here, before the exe checks, so it is set even if none of
                // the exes exists.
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
                bool iManage = File.Exists(Path.Combine(workSiteLocation, "iManageRMStandard.exe"));
                bool worksite = File.Exists(Path.Combine(workSiteLocation, "WorksiteRMStandard.exe"));
                bool autonomy = File.Exists(Path.Combine(workSiteLocation, "AutonomyIRMStandard.exe"));

                if (iManage || worksite || autonomy)
                {
                    this.InstallPath = workSiteLocation;
                    this.IsInstalled = true;
                    FileVersionInfo fileVersion;

                    // Version comes from the first exe present in the order iManageRMStandard,
                    // WorksiteRMStandard, AutonomyIRMStandard.
                    if (iManage)
                    {
                        fileVersion = FileVersionInfo.GetVersionInfo(Path.Combine(workSiteLocation, "iManageRMStandard.exe"));
                    }
                    else if (worksite)
                    {
                        fileVersion = FileVersionInfo.GetVersionInfo(Path.Combine(workSiteLocation, "WorksiteRMStandard.exe"));
                    }
                    else
                    {
                        fileVersion = FileVersionInfo.GetVersionInfo(Path.Combine(workSiteLocation, "AutonomyIRMStandard.exe"));
                    }

                    this.Version = fileVersion.ProductVersion;
                }
            }

            // IsInstalled is only ever set to true above, so an earlier true value also selects
            // this branch.
            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);

                // The folder is recorded in directoryCreated only when this call creates it.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name));
                }
            }
            else
            {
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
                // Clears InstallPath and Version to empty strings; Platform is left unchanged.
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
            WorkSiteUtil.PrintLine("\t\tGathering IRM Desktop Client for Users settings", _settings.IsVerbose);

            List<LogInfo> log = new List<LogInfo>();

            // Unlike the records-manager client, no Config\BarcodeConfig.xml entry is listed; only
            // top-level *.config files from the install folder are taken.
            log.Add(new LogInfo { Message = "IRM Desktop Client for Users config", Type = LogType.Folder, Location = this.InstallPath, FolderName = Name, LogName = "*.config", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });
            // Both user-settings entries read %APPDATA%\imanage\recordsmanager into Name\AppData
            // and differ only in pattern.
            log.Add(new LogInfo { Message = "IRM Desktop Client for Users user settings", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "imanage", "recordsmanager"), FolderName = Path.Combine(Name, "AppData"), LogName = "*.xml", DisplayMessage = false, SearchOption = System.IO.SearchOption.TopDirectoryOnly });
            log.Add(new LogInfo { Message = "IRM Desktop Client for Users user settings", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "imanage", "recordsmanager"), FolderName = Path.Combine(Name, "AppData"), LogName = "*.config", DisplayMessage = false, SearchOption = System.IO.SearchOption.TopDirectoryOnly });

            GetLogInfo(log, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering IRM Desktop Client for Users Logs", _settings.IsVerbose);
            List<LogInfo> log = new List<LogInfo>();
            // All four log entries read the logs folder top level into Name\AppData\logs. The
            // trailing * also matches suffixed names such as RecordManagerStandardUI.log.txt.1.
            log.Add(new LogInfo { Message = "IRM Desktop Client for Users logs", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "imanage", "recordsmanager", "logs"), FolderName = Path.Combine(Name, "AppData", "logs"), LogName = "RecordManagerStandardUI.log.txt*", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });
            log.Add(new LogInfo { Message = "IRM Desktop Client for Users WOMDotNet logs", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "imanage", "recordsmanager", "logs"), FolderName = Path.Combine(Name, "AppData", "logs"), LogName = "iManageRMStandard.exe-WOMDotNet.log.txt*", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });
            // The two barcode entries repeat patterns used by the records-manager client
            // collector, each writing into its own product folder.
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
            WorkSiteUtil.PrintLine("\t\tCapturing IRM Desktop Client for Users File Information", _settings.IsVerbose);
            // Calls the base step first so any state it sets on this object is present when
            // WriteFileSummary reads this.
            base.GetFileInformation(runHash);
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
            // FileSummary.txt is written directly rather than through GetLogInfo, so it is added
            // to filesCopied here.
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
        }

        public override void RunHealthCheck()
        {
        }
    }
}
