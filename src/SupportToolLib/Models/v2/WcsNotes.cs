/*
 * Detects an installed Windows service through the 32-bit registry view and gathers its
 * diagnostics into a product folder under _settings.SupportPath. CheckInstallation must run first.
 * It sets InstallPath, Version and Platform, and it creates the folder that GetRegistry and
 * GetFileInformation write into. GetLogs and GetRegistry choose their registry view from Platform,
 * which detection sets to x86. GetRegistry loads current-user and local-machine keys, strips
 * credential values through SanitizeRegistry, then exports both sets. Every file written and every
 * folder created is appended to the shared _settings lists.
 */
namespace SupportToolLib.Models.v2
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using Common;
    using SupportTool.Framework;
    using Microsoft.Win32;
    using SupportTool;
    using SupportTool.Models;
    using System.Collections.Generic;

    /// <summary>
    /// Communications Server Lotus Notes
    /// </summary>
    public class WcsNotes : Server, IProduct
    {
        /// <summary>
        /// Shared run settings: the verbosity flag, the output root, and the filesCopied and
        /// directoryCreated lists that the methods below append to. NonSerialized keeps it out of
        /// binary serialization of the product object.
        /// </summary>
        [NonSerialized]
        private readonly Settings _settings;

        /// <summary>
        /// Initializes a new instance of the <see cref="WcsNotes"/> class.
        /// </summary>
        public WcsNotes()
        {
            Name = "Communications Server for Lotus Notes";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WcsNotes"/> class.
        /// </summary>
        /// <param name="settings">User Settings</param>
        public WcsNotes (Settings settings)
        {
            // Every method below dereferences _settings, so instances that run checks come from
            // this constructor; the parameterless one leaves the field unset.
            _settings = settings;
            Name = "Communications Server for Lotus Notes";
        }

        /// <summary>
        /// Check installation
        /// </summary>
        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for " + Name + ": ", _settings.IsVerbose);

            // The install is found indirectly through the log file path value in the 32-bit view.
            // A blank or missing value skips detection, and the else branch below then reports Not
            // Found.
            if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\imLNEmailSvc", @"Log File Path", RegistryView.Registry32)))
            {
                // Two levels up from the log file. For C:\App\Logs\svc.log, GetDirectoryName gives
                // C:\App\Logs and GetParent gives C:\App, where the executable is expected.
                var installpath = Path.GetDirectoryName(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\imLNEmailSvc", @"Log File Path", RegistryView.Registry32));
                installpath = Directory.GetParent(installpath).FullName;
                // Only the executable's presence confirms the install. A log path whose
                // grandparent folder lacks it leaves IsInstalled untouched.
                if (File.Exists(Path.Combine(installpath, "imLNEmailSvc.exe")))
                        {
                            InstallPath = installpath;
                            IsInstalled = true;
                            var lnEmailVersionInfo = FileVersionInfo.GetVersionInfo(Path.Combine(InstallPath, "imLNEmailSvc.exe"));
                            // Joins the four file version parts of the executable with dots, e.g.
                            // 9.0.1.12.
                            Version = string.Format("{0}.{1}.{2}.{3}", lnEmailVersionInfo.FileMajorPart, lnEmailVersionInfo.FileMinorPart, lnEmailVersionInfo.FileBuildPart, lnEmailVersionInfo.FilePrivatePart);
                            // Fixed to x86 because detection read only the 32-bit view. GetLogs
                            // and GetRegistry map this to RegistryView.Registry32.
                            Platform = Bitness.x86;
                        }
                    }
                
            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);

                // The product folder is recorded in directoryCreated only when this call creates
                // it, so a folder left over from an earlier run is not listed.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name));
                }
            }
            else
            {
                // Clears path, flag and version so a product that was not found carries an empty
                // record.
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
                this.InstallPath = string.Empty;
                this.IsInstalled = false;
                this.Version = string.Empty;
            }

            return;
        }

        /// <summary>
        /// Check Anti-Virus exclusion
        /// </summary>
        public override void AntiVirusExclusionCheck()
        {
        }

        /// <summary>
        /// Get configuration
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
            // x64 maps to Registry64 and every other value to Registry32; after detection here it
            // is always Registry32.
            var architecture = this.Platform == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;
            var loginfo = new List<LogInfo>();
            // A Registry-type entry. GetLogInfo gets the key and the value name that holds the log
            // location, and the output subfolder Name\Logs; only the top directory is searched.
            loginfo.Add(new LogInfo { Message = "WorkSite Communication Server (Lotus Notes) Logs", Type = LogType.Registry, Location = @"SOFTWARE\Interwoven\Worksite\imLNEmailSvc", RegistryName = "Log File Path", FolderName = Path.Combine(this.Name, "Logs"), DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly, RegistryBitness = architecture });
            
            this.GetLogInfo(loginfo, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        /// <summary>
        /// Get registry
        /// </summary>
        public override void GetRegistry()
        {
            WorkSiteUtil.PrintLine("\t\tCapturing " + this.Name + " Registry Information", this._settings.IsVerbose);
            var architecture = this.Platform == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;

            // Each call replaces both lists with fresh results. HKCU gets the service key plus the
            // service manager key; HKLM gets the service key plus Server Common, read through the
            // detected view.
            this.CurrentUserRegistry = RegKeyUtil.GetCurrentUserSubKeys(@"Software\Interwoven\WorkSite\imLNEmailSvc");
            this.CurrentUserRegistry.AddRange(RegKeyUtil.GetCurrentUserSubKeys(@"Software\Interwoven\WorkSite\imSvcMgr"));

            this.LocalMachineRegistry = RegKeyUtil.GetLocalMachineSubKeys(@"Software\Interwoven\WorkSite\imLNEmailSvc", architecture);
            this.LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"Software\Interwoven\WorkSite\Server Common", architecture));

            // HKCU.txt and HKLM.txt go straight into the product folder, so CheckInstallation must
            // have run first and created it. Credentials are removed before the export.
            SanitizeRegistry();
            // Each output path is recorded in filesCopied right after its file is written.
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
            // Remove LogonID and Password from "HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imLNEmailSvc"
            if (this.LocalMachineRegistry.Any(c => c.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imLNEmailSvc", StringComparison.CurrentCultureIgnoreCase)))
            {
                // The Any guard above ensures FirstOrDefault finds a key here, and only that first
                // match is cleaned. Key and value names compare case-insensitively, so a key
                // reported as SOFTWARE still matches Software.
                this.LocalMachineRegistry.FirstOrDefault(o => o.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imLNEmailSvc", StringComparison.CurrentCultureIgnoreCase)).RegistryKeyValues.RemoveAll(p => p.Name.Equals("LogonID", StringComparison.CurrentCultureIgnoreCase));
                this.LocalMachineRegistry.FirstOrDefault(o => o.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imLNEmailSvc", StringComparison.CurrentCultureIgnoreCase)).RegistryKeyValues.RemoveAll(p => p.Name.Equals("Password", StringComparison.CurrentCultureIgnoreCase));
                this.LocalMachineRegistry.FirstOrDefault(o => o.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imLNEmailSvc", StringComparison.CurrentCultureIgnoreCase)).RegistryKeyValues.RemoveAll(p => p.Name.Equals("SMTP Password", StringComparison.CurrentCultureIgnoreCase));
            }

            // Remove Username and Password from "HKEY_LOCAL_MACHINE\SOFTWARE\Interwoven\WorkSite\imLNEmailSvc\Databases\"
            if (this.LocalMachineRegistry.Any(c => c.RegistryKeyName.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\Interwoven\WorkSite\imLNEmailSvc\Databases\", StringComparison.CurrentCultureIgnoreCase)))
            {
                // The trailing backslash limits this to keys below Databases, e.g.
                // ...\Databases\Main; each such key loses its Username and Password values.
                foreach (var item in this.LocalMachineRegistry.Where(c => c.RegistryKeyName.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\Interwoven\WorkSite\imLNEmailSvc\Databases\", StringComparison.CurrentCultureIgnoreCase)))
                {
                    item.RegistryKeyValues.RemoveAll(p => p.Name.Equals("Username", StringComparison.CurrentCultureIgnoreCase));
                    item.RegistryKeyValues.RemoveAll(p => p.Name.Equals("Password", StringComparison.CurrentCultureIgnoreCase));
                }
            }
        }

        /// <summary>
        /// Check prerequisites
        /// </summary>
        public override void CheckPrerequisites()
        {
        }

        /// <summary>
        /// Get file information
        /// </summary>
        /// <param name="runHash">Boolean value to generate checksum</param>
        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing " + this.Name + " File Information", this._settings.IsVerbose);
            // The base class gathers the file details and hashes them when runHash is true. The
            // summary is then written from this object into the product folder.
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
