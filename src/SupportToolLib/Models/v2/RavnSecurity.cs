/*
 * Detects the security server and gathers its configuration, logs, registry keys and a file
 * summary into SupportPath\Name. Unlike the service-based checks, CheckInstallation reads an
 * InstallPath value from the product's HKLM key and requires a wrapper.jar in the server subfolder
 * before accepting the install. It sets InstallPath, Version and Platform and creates the output
 * folder, so it runs before the gathering methods that build paths from them. Sources are
 * described as LogInfo entries handed to the inherited GetLogInfo, and written files and folders
 * go into the shared lists on Settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using SupportTool;
using SupportTool.Models;

namespace SupportToolLib.Models.v2
{
    public class RavnSecurity : Server, IProduct
    {
        /// <summary>
        /// Supplies verbosity, SupportPath and the shared filesCopied and directoryCreated lists;
        /// every method here reads it, so instances need the Settings constructor.
        /// </summary>
        [NonSerialized] private readonly Settings _settings;

        public RavnSecurity()
        {
            Name = "Ravn Security Server";
        }

        public RavnSecurity(Settings settings)
        {
            _settings = settings;
            Name = "Ravn Security Server";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for Ravn Security Server: ", _settings.IsVerbose);
            // Both conditions must hold: a non-blank InstallPath value in the 64-bit view, and
            // wrapper.jar under its RAVN-Security-Server subfolder; the && stops Path.Combine from
            // seeing a blank value.
            if (!string.IsNullOrWhiteSpace(
                    RegKeyUtil.GetLocalMachineString(@"SOFTWARE\RAVN\RAVN Security Server", "InstallPath",
                        RegistryView.Registry64)) &&
                File.Exists(
                    Path.Combine(
                        RegKeyUtil.GetLocalMachineString(@"SOFTWARE\RAVN\RAVN Security Server", "InstallPath",
                            RegistryView.Registry64), "RAVN-Security-Server\\wrapper.jar")))
            {
                // Example: a registry value of D:\Apps gives InstallPath
                // D:\Apps\RAVN-Security-Server, the folder holding wrapper.jar, lib, conf and
                // logs.
                InstallPath =
                    Path.Combine(
                        RegKeyUtil.GetLocalMachineString(@"SOFTWARE\RAVN\RAVN Security Server", "InstallPath",
                            RegistryView.Registry64), "RAVN-Security-Server");
                IsInstalled = true;
                // get version information from the jar
                var jarfiles = Directory.Exists(Path.Combine(InstallPath, "lib")) ? Directory.GetFiles(Path.Combine(InstallPath, "lib"), "security-server-*.jar") : new string[0];
                if (jarfiles.Length > 0)
                {
                    // Example: a jar named with the search prefix followed by 1.2.0.jar loses .jar
                    // and then the prefix, leaving 1.2.0; with several matches the first entry
                    // returned is used.
                    var basefile = Path.GetFileNameWithoutExtension(jarfiles[0]);
                    var version = basefile.Replace("security-server-", "");
                    Version = version;
                }
                Platform = Bitness.x64;
            }

            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                // The support folder is created and recorded only on the call that makes it, so
                // repeated checks add no duplicate entry.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, Name)))
                {
                    // we should only create the directory if we found something
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name));
                }
            }
            else
            {
                // Not-found clears InstallPath and Version so no stale paths reach the gathering
                // methods.
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
                InstallPath = string.Empty;
                IsInstalled = false;
                Version = string.Empty;
            }
        }

        public override void AntiVirusExclusionCheck()
        {
        }

        public override void GetConfiguration()
        {
            WorkSiteUtil.PrintLine("\t\tGathering Ravn Security Server settings", _settings.IsVerbose);
            var logInfos = new List<LogInfo>();
            // Two top-directory entries from conf, all .xml files and wrapper.conf, both copied to
            // Name\conf.
            logInfos.Add(new LogInfo
            {
                Message = "Ravn Security Server",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, "conf"),
                FolderName = Path.Combine(Name, "conf"),
                LogName = "*.xml",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            logInfos.Add(new LogInfo
            {
                Message = "Ravn Security Server",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, "conf"),
                FolderName = Path.Combine(Name, "conf"),
                LogName = "wrapper.conf",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            GetLogInfo(logInfos, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering Ravn Security Server Logs", _settings.IsVerbose);
            var logInfos = new List<LogInfo>();
            // Only .log files at the top of logs are taken; rotated names with a suffix after .log
            // don't match.
            logInfos.Add(new LogInfo
            {
                Message = "Ravn Security Server",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, "logs"),
                FolderName = Path.Combine(Name, "logs"),
                LogName = "*.log",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            GetLogInfo(logInfos, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetRegistry()
        {
            WorkSiteUtil.PrintLine("\t\tCapturing Ravn Security Server Registry Information", _settings.IsVerbose);
            // Only a successful CheckInstallation sets Platform to x64; any other value selects
            // the 32-bit view.
            var view = Platform == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;

            // The same key path is read from HKCU and HKLM, and each export path is added to
            // filesCopied after its export call.
            CurrentUserRegistry = RegKeyUtil.GetCurrentUserSubKeys(@"SOFTWARE\RAVN\RAVN Security Server");
            LocalMachineRegistry = RegKeyUtil.GetLocalMachineSubKeys(@"SOFTWARE\RAVN\RAVN Security Server", view);

            WorkSiteUtil.RegistryExport(CurrentUserRegistry,
                Path.Combine(_settings.SupportPath, Name, "HKCU.txt"), Environment.Is64BitOperatingSystem, false);
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKCU.txt"));

            WorkSiteUtil.RegistryExport(LocalMachineRegistry,
                Path.Combine(_settings.SupportPath, Name, "HKLM.txt"), Environment.Is64BitOperatingSystem, true);
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKLM.txt"));
        }

        public override void CheckPrerequisites()
        {
        }

        public override void GetFileInformation(bool runHash)
        {
            // The inherited file scan runs before FileSummary.txt is written from this object and
            // recorded in filesCopied.
            WorkSiteUtil.PrintLine("\t\tCapturing Ravn Security Server File Information", _settings.IsVerbose);
            // now run regular plugin file information
            base.GetFileInformation(runHash);

            // after this is done, write our file summary
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
        }

        public override void RunHealthCheck()
        {
        }
    }
}
