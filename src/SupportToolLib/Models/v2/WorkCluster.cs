/*
 * Detects a service from its registry Service Path value, trying the 64-bit view before the 32-bit
 * one. It collects the service's logs, registry keys and file details into a product folder under
 * _settings.SupportPath. CheckInstallation must run first: it fills InstallPath, Version and
 * Platform and creates the folder that later exports write into. Platform records which view found
 * the service, and GetLogs and GetRegistry read the registry through that same view. GetRegistry
 * strips logon credentials through SanitizeRegistry before exporting, and each output path is
 * added to the shared _settings lists.
 */
namespace SupportToolLib.Models.v2
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using SupportTool.Framework;
    using Microsoft.Win32;
    using SupportTool;
    using SupportTool.Models;

    /// <summary>
    /// Worksite Clustering Service product
    /// </summary>
    public class WorkCluster : Server, IProduct
    {
        /// <summary>
        /// Shared run settings that supply verbosity, the output root and the filesCopied and
        /// directoryCreated lists. It is excluded from binary serialization.
        /// </summary>
        [NonSerialized]
        private readonly Settings _settings;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkCluster"/> class.
        /// </summary>
        public WorkCluster()
        {
            Name = "Work Clustering Service";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkCluster"/> class.
        /// </summary>
        /// <param name="settings">User Settings</param>
        public WorkCluster(Settings settings)
        {
            // The methods below all dereference _settings, so this is the constructor to use
            // before running checks.
            _settings = settings;
            Name = "Work Clustering Service";
        }

        /// <summary>
        /// check installtion
        /// </summary>
        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for " + this.Name + ": ", this._settings.IsVerbose);

            // The value must be non-empty and name an existing file. When both views qualify, the
            // 64-bit view wins and Platform becomes x64.
            if (!string.IsNullOrEmpty(RegKeyUtil.GetLocalMachineString(@"SOFTWARE\Interwoven\WorkSite\imFmaSvc", @"Service Path", RegistryView.Registry64)) && File.Exists(RegKeyUtil.GetLocalMachineString(@"SOFTWARE\Interwoven\WorkSite\imFmaSvc", @"Service Path", RegistryView.Registry64)))
            {
                var clusterPath = RegKeyUtil.GetLocalMachineString(@"SOFTWARE\Interwoven\WorkSite\imFmaSvc", @"Service Path", RegistryView.Registry64);
                // Cutting at the last backslash leaves the folder: C:\Svc\imFmaSvc.exe becomes
                // C:\Svc.
                this.InstallPath = clusterPath.Remove(clusterPath.LastIndexOf('\\'));
                this.IsInstalled = true;
                // The version is read from imFmaSvc.exe in that folder, whatever file name the
                // Service Path value held, and is formatted as four dotted parts.
                var clusterInfo = FileVersionInfo.GetVersionInfo(Path.Combine(InstallPath, "imFmaSvc.exe"));
                this.Version = string.Format("{0}.{1}.{2}.{3}", clusterInfo.FileMajorPart, clusterInfo.FileMinorPart, clusterInfo.FileBuildPart, clusterInfo.FilePrivatePart);
                this.Platform = Bitness.x64;
            }
            else if (!string.IsNullOrEmpty(RegKeyUtil.GetLocalMachineString(@"SOFTWARE\Interwoven\WorkSite\imFmaSvc", @"Service Path", RegistryView.Registry32)) && File.Exists(RegKeyUtil.GetLocalMachineString(@"SOFTWARE\Interwoven\WorkSite\imFmaSvc", @"Service Path", RegistryView.Registry32)))
            {
                // Same steps through the 32-bit view. This branch runs only when the 64-bit value
                // is empty or names no existing file, and Platform becomes x86.
                var clusterPath = RegKeyUtil.GetLocalMachineString(@"SOFTWARE\Interwoven\WorkSite\imFmaSvc", @"Service Path", RegistryView.Registry32);
                this.InstallPath = clusterPath.Remove(clusterPath.LastIndexOf('\\'));
                this.IsInstalled = true;
                var clusterInfo = FileVersionInfo.GetVersionInfo(Path.Combine(InstallPath, "imFmaSvc.exe"));
                this.Version = string.Format("{0}.{1}.{2}.{3}", clusterInfo.FileMajorPart, clusterInfo.FileMinorPart, clusterInfo.FileBuildPart, clusterInfo.FilePrivatePart);
                this.Platform = Bitness.x86;
            }

            if (this.IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, this._settings.IsVerbose);

                // The folder is listed in directoryCreated only if this call created it.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, this.Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, this.Name));
                    this._settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, this.Name));
                }
            }
            else
            {
                // Neither view qualified, so path and version are cleared and the product reports
                // as absent.
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
                this.InstallPath = string.Empty;
                this.IsInstalled = false;
                this.Version = string.Empty;
            }

            return;
        }

        /// <summary>
        /// check Antivirus exclusion
        /// </summary>
        public override void AntiVirusExclusionCheck()
        {
        }

        /// <summary>
        /// Get configurations
        /// </summary>
        public override void GetConfiguration()
        {
        }

        /// <summary>
        /// Get logs
        /// </summary>
        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering " + this.Name + " Logs", _settings.IsVerbose);
            // Reads the log location through the same view that found the service: x64 gives
            // Registry64, otherwise Registry32.
            var architecture = this.Platform == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;
            var loginfo = new List<LogInfo>();
            // GetLogInfo resolves the log folder from the Log File Path value under the service
            // key and copies its top-level files into Name\Logs.
            loginfo.Add(new LogInfo { Message = "Clustering Service Logs", Type = LogType.Registry, Location = @"SOFTWARE\Interwoven\Worksite\imFmaSvc", RegistryName = "Log File Path", FolderName = Path.Combine(this.Name, "Logs"), DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly, RegistryBitness = architecture });

            this.GetLogInfo(loginfo, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        /// <summary>
        /// Get registry
        /// </summary>
        public override void GetRegistry()
        {
            WorkSiteUtil.PrintLine("\t\tCapturing " + this.Name + " Registry Information", this._settings.IsVerbose);
            var architecture = this.Platform == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;

            // Both lists are replaced. HKCU holds only the service key, while HKLM adds Server
            // Common, read through the detected view.
            this.CurrentUserRegistry = RegKeyUtil.GetCurrentUserSubKeys(@"Software\Interwoven\WorkSite\imFmaSvc");

            this.LocalMachineRegistry = RegKeyUtil.GetLocalMachineSubKeys(@"Software\Interwoven\WorkSite\imFmaSvc", architecture);
            this.LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"Software\Interwoven\WorkSite\Server Common", architecture));

            // The export files are written into the product folder created during
            // CheckInstallation, credentials removed first.
            SanitizeRegistry();
            // Each export path is recorded in filesCopied right after its file is written.
            WorkSiteUtil.RegistryExport(this.CurrentUserRegistry, Path.Combine(_settings.SupportPath, this.Name, "HKCU.txt"), Environment.Is64BitOperatingSystem, false);
            this._settings.filesCopied.Add(Path.Combine(_settings.SupportPath, this.Name, "HKCU.txt"));
            WorkSiteUtil.RegistryExport(this.LocalMachineRegistry, Path.Combine(_settings.SupportPath, this.Name, "HKLM.txt"), Environment.Is64BitOperatingSystem, true);
            this._settings.filesCopied.Add(Path.Combine(_settings.SupportPath, this.Name, "HKLM.txt"));
        }

        /// <summary>
        /// Sanitize registry
        /// </summary>
        public override void SanitizeRegistry()
        {
            // Remove LogonID and Password from "HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imFmaSvc"
            if (this.LocalMachineRegistry.Any(c => c.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imFmaSvc", StringComparison.CurrentCultureIgnoreCase)))
            {
                // The Any guard ensures a key is found, and only the first match loses its LogonID
                // and Password values; names compare case-insensitively. Subkeys are left as they
                // are.
                this.LocalMachineRegistry.FirstOrDefault(o => o.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imFmaSvc", StringComparison.CurrentCultureIgnoreCase)).RegistryKeyValues.RemoveAll(p => p.Name.Equals("LogonID", StringComparison.CurrentCultureIgnoreCase));
                this.LocalMachineRegistry.FirstOrDefault(o => o.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imFmaSvc", StringComparison.CurrentCultureIgnoreCase)).RegistryKeyValues.RemoveAll(p => p.Name.Equals("Password", StringComparison.CurrentCultureIgnoreCase));
            }
        }

        /// <summary>
        /// Check prerequisites
        /// </summary>
        public override void CheckPrerequisites()
        {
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
