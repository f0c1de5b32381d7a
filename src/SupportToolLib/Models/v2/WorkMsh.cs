/*
 * Detects a service hub from its INSTALL_ROOT registry value and the httpd.exe found beneath it.
 * It then gathers config files, logs, environment variables, a registry key, prerequisite results
 * and file details into a product folder under _settings.SupportPath. CheckInstallation must run
 * first: it sets InstallPath and Platform, takes Version from imdmssvc.dll in the Server Common
 * install folder, and creates the output folder. GetConfiguration and GetLogs re-read INSTALL_ROOT
 * through the view matching Platform to build folder-type LogInfo entries for GetLogInfo.
 * CheckPrerequisites uses the detected Version to decide which runtime checks run.
 */
namespace SupportToolLib.Models.v2
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using SupportTool.Framework;
    using Microsoft.Win32;
    using SupportTool;
    using SupportTool.Models;

    /// <summary>
    /// Worksite Micro Service Hub
    /// </summary>
    public class WorkMsh : Server, IProduct
    {
        /// <summary>
        /// Shared run settings that supply verbosity, the output root and the filesCopied and
        /// directoryCreated lists. It is excluded from binary serialization.
        /// </summary>
        [NonSerialized]
        private readonly Settings _settings;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkMsh"/> class.
        /// </summary>
        public WorkMsh()
        {
            this.Name = "Micro Services Hub";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkMsh"/> class.
        /// </summary>
        /// <param name="settings">User Settings</param>
        public WorkMsh (Settings settings)
        {
            // Every method below reads _settings, so instances that run checks come from this
            // constructor.
            this._settings = settings;
            this.Name = "Micro Services Hub";
        }

        /// <summary>
        /// Check installtion
        /// </summary>
        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for " + this.Name + ": ", this._settings.IsVerbose);

            // Both conditions use the 64-bit view: INSTALL_ROOT must be non-blank, and
            // apache\bin\httpd.exe must exist under it.
            if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(@"SOFTWARE\Interwoven\Worksite\8.0\MSH", "INSTALL_ROOT", RegistryView.Registry64)) && File.Exists(Path.Combine(RegKeyUtil.GetLocalMachineString(@"SOFTWARE\Interwoven\Worksite\8.0\MSH", @"INSTALL_ROOT", RegistryView.Registry64), "apache","bin", "httpd.exe")))
            {
                this.InstallPath = RegKeyUtil.GetLocalMachineString(@"SOFTWARE\Interwoven\Worksite\8.0\MSH", "INSTALL_ROOT", RegistryView.Registry64);
                this.IsInstalled = true;

                // Version comes from imdmssvc.dll in the Server Common install folder, not from
                // the hub's own files. If that value or file is missing, Version is not assigned,
                // but the hub still counts as installed.
                if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\Server Common", @"Install Path", RegistryView.Registry64)))
                {
                    var installPath = Path.Combine(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\Server Common", @"Install Path", RegistryView.Registry64), "imdmssvc.dll");
                    if (File.Exists(installPath))
                    {
                        var asposeInfo = FileVersionInfo.GetVersionInfo(installPath);
                        this.Version = string.Format("{0}.{1}.{2}.{3}", asposeInfo.FileMajorPart, asposeInfo.FileMinorPart, asposeInfo.FileBuildPart, asposeInfo.FilePrivatePart);
                    }
                }

                // x64 is the only Platform this class sets, matching the 64-bit view used for
                // detection.
                this.Platform = Bitness.x64;
            }
            
            if (this.IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, this._settings.IsVerbose);

                // The folder is listed in directoryCreated only when this call creates it.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, this.Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, this.Name));
                    this._settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, this.Name));
                }
            }
            else
            {
                // Detection failed, so path and version are cleared and the product reports as
                // absent.
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
                this.InstallPath = string.Empty;
                this.IsInstalled = false;
                this.Version = string.Empty;
            }

            return;
        }

        /// <summary>
        /// check antivirus exclusion
        /// </summary>
        public override void AntiVirusExclusionCheck()
        {
        }

        /// <summary>
        /// Capture configuration
        /// </summary>
        public override void GetConfiguration()
        {
            WorkSiteUtil.PrintLine("\t\tGathering " + this.Name + " settings", _settings.IsVerbose);
            // After detection this gives Registry64, so INSTALL_ROOT is read from the same view
            // that found it.
            var architecture = this.Platform == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;
            var loginfo = new List<LogInfo>();
            var installpath = RegKeyUtil.GetLocalMachineString(@"SOFTWARE\Interwoven\Worksite\8.0\MSH", "INSTALL_ROOT", architecture);
            // Two folder entries: every file at the top of config, and only activemq.xml from
            // broker\conf. Each is copied into a matching subfolder of the product folder.
            loginfo.Add(new LogInfo { Message = "Micro Services Hub Configs", Type = LogType.Folder, Location = Path.Combine(installpath, "config\\"), FolderName = Path.Combine(this.Name, "Config"), LogName = "*.*", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });
            loginfo.Add(new LogInfo { Message = "Micro Services Hub ActiveMQ Configs", Type = LogType.Folder, Location = Path.Combine(installpath, "broker", "conf\\"), FolderName = Path.Combine(this.Name, "Broker", "Conf"), LogName = "activemq.xml", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });
            // Only the Broker parent is listed here; GetLogInfo receives the nested Broker\Conf as
            // its FolderName.
            _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, this.Name, "Broker"));
            this.GetLogInfo(loginfo, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);

            // Environment variables are first captured onto this object and then written out from
            // it, so these two calls must stay in this order.
            this.GetEnvironmentVariables();
            WorkSiteUtil.WriteEnvironmentVariables(this, Path.Combine(_settings.SupportPath, this.Name, "EnvironmentVariables.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, this.Name, "EnvironmentVariables.txt"));
        }

        /// <summary>
        /// Get logs
        /// </summary>
        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering " + this.Name + " Logs", _settings.IsVerbose);
            var architecture = this.Platform == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;
            var loginfo = new List<LogInfo>();
            var installpath = RegKeyUtil.GetLocalMachineString(@"SOFTWARE\Interwoven\Worksite\8.0\MSH", "INSTALL_ROOT", architecture);
            // Only *.log files directly in apache\logs under the install root are copied, into
            // Name\Logs.
            loginfo.Add(new LogInfo { Message = "Micro Services Hub Logs", Type = LogType.Folder, Location = Path.Combine(installpath, @"apache\logs\"), FolderName = Path.Combine(this.Name, "Logs"), LogName = "*.log", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });

            this.GetLogInfo(loginfo, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        /// <summary>
        /// Get registry
        /// </summary>
        public override void GetRegistry()
        {
            WorkSiteUtil.PrintLine("\t\tCapturing " + this.Name + " Registry Information", this._settings.IsVerbose);
            var architecture = this.Platform == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;
            
            // Appends the single hub key to the existing list instead of replacing it.
            // CurrentUserRegistry is not loaded here and is exported as it stands.
            this.LocalMachineRegistry.Add(RegKeyUtil.GetLocalMachineKey(@"SOFTWARE\Interwoven\WorkSite\8.0\MSH", architecture));
            
            WorkSiteUtil.RegistryExport(this.CurrentUserRegistry, Path.Combine(_settings.SupportPath, this.Name, "HKCU.txt"), Environment.Is64BitOperatingSystem, false);
            this._settings.filesCopied.Add(Path.Combine(_settings.SupportPath, this.Name, "HKCU.txt"));
            // Each export path is recorded in filesCopied right after its file is written.
            WorkSiteUtil.RegistryExport(this.LocalMachineRegistry, Path.Combine(_settings.SupportPath, this.Name, "HKLM.txt"), Environment.Is64BitOperatingSystem, true);
            this._settings.filesCopied.Add(Path.Combine(_settings.SupportPath, this.Name, "HKLM.txt"));
        }
        
        /// <summary>
        /// Check prerequisites
        /// </summary>
        public override void CheckPrerequisites()
        {
            WorkSiteUtil.PrintLine("\t\tChecking " + this.Name + " Prerequisites", this._settings.IsVerbose);
            // Version is unset when imdmssvc.dll was not found; the Java check is then skipped.
            System.Version.TryParse(this.Version, out var version);

            // PrerequisitesUtil.Redis runs for every version.
            PrerequisitesUtil.Redis(this);

            // Java required prior to 10.2.2 ISE
            if (version != null && version < System.Version.Parse("10.2.2.0"))
            {
                PrerequisitesUtil.JavaJre8(this);
            }

            // Written after all the checks so the summary reflects each one that ran.
            WorkSiteUtil.WriteMissingPrerequisiteSummary(this, Path.Combine(_settings.SupportPath, this.Name, "MissingPrereqSummary.txt"));
            this._settings.filesCopied.Add(Path.Combine(_settings.SupportPath, this.Name, "MissingPrereqSummary.txt"));
        }

        /// <summary>
        /// Capture file information
        /// </summary>
        /// <param name="runHash">Boolean value to generate checksum</param>
        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing " + this.Name + " File Information", this._settings.IsVerbose);
            // The base class gathers file details, hashing them when runHash is true, before this
            // object's summary is written into the product folder.
            base.GetFileInformation(runHash);

            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, this.Name, "FileSummary.txt"));
            this._settings.filesCopied.Add(Path.Combine(_settings.SupportPath, this.Name, "FileSummary.txt"));
        }

        /// <summary>
        /// Run health check
        /// </summary>
        public override void RunHealthCheck()
        {
        }
    }
}
