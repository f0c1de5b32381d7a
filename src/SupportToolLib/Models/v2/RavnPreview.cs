/*
 * Detects the preview service and gathers its configuration, logs, registry keys and a file
 * summary into SupportPath\Name. CheckInstallation locates the install through the service's
 * ImagePath, takes the version from a jar file name in lib and creates the output folder. The
 * gathering methods build every path from the InstallPath, Name and Platform it sets, so it runs
 * first. Configuration and log sources are described as LogInfo entries and passed to the
 * inherited GetLogInfo, and each written file or folder is added to the shared lists on Settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using SupportTool;
using SupportTool.Models;

namespace SupportToolLib.Models.v2
{
    public class RavnPreview : Server, IProduct
    {
        /// <summary>
        /// Holds verbosity, SupportPath and the shared filesCopied and directoryCreated lists that
        /// every method here reads, so the Settings constructor is needed before any of them runs.
        /// </summary>
        [NonSerialized] private readonly Settings _settings;

        public RavnPreview()
        {
            Name = "Ravn Preview";
        }

        public RavnPreview(Settings settings)
        {
            _settings = settings;
            Name = "Ravn Preview";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for Ravn Preview: ", _settings.IsVerbose);
            // A blank or missing ImagePath in the 64-bit view skips detection entirely.
            if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(
                @"SYSTEM\CurrentControlSet\Services\ravn-preview", "ImagePath", RegistryView.Registry64)))
            {
                var imagePath = RegKeyUtil.GetLocalMachineString(
                    @"SYSTEM\CurrentControlSet\Services\ravn-preview", "ImagePath", RegistryView.Registry64);
                imagePath = WorkSiteUtil.GetFilePathFromServiceImagePath(imagePath);
                // Nothing is set when the resolved executable doesn't exist, so the branch below
                // reports not found unless IsInstalled was already true.
                if (File.Exists(imagePath))
                {
                    // only take it a directory up, otherwise we will capture the bin directory
                    InstallPath = Directory.GetParent(Path.GetDirectoryName(imagePath)).ToString();
                    IsInstalled = true;
                    // get version information from the jar
                    var jarfiles = Directory.Exists(Path.Combine(InstallPath, "lib")) ? Directory.GetFiles(Path.Combine(InstallPath, "lib"), "ravn-preview-server-*.jar") : new string[0];
                    if (jarfiles.Length > 0)
                    {
                        // Example: a jar named with the search prefix followed by 3.4.1.jar gives
                        // 3.4.1 once GetFileNameWithoutExtension drops .jar and Replace removes
                        // the prefix; with several matches the first entry GetFiles returns is
                        // used.
                        var basefile = Path.GetFileNameWithoutExtension(jarfiles[0]);
                        var version = basefile.Replace("ravn-preview-server-", "");
                        Version = version;
                    }
                    // Platform is fixed to x64, which GetRegistry uses to pick the 64-bit HKLM
                    // view.
                    Platform = Bitness.x64;
                }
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
                // Not-found clears InstallPath and Version so later gathering has no stale paths.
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
            WorkSiteUtil.PrintLine("\t\tGathering Ravn Preview settings", _settings.IsVerbose);
            var logInfos = new List<LogInfo>();
            // Three top-directory entries from conf: all .xml files, all .properties files and
            // wrapper.conf, each copied to Name\conf.
            logInfos.Add(new LogInfo
            {
                Message = "Ravn Preview",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, "conf"),
                FolderName = Path.Combine(Name, "conf"),
                LogName = "*.xml",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            logInfos.Add(new LogInfo
            {
                Message = "Ravn Preview",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, "conf"),
                FolderName = Path.Combine(Name, "conf"),
                LogName = "*.properties",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            logInfos.Add(new LogInfo
            {
                Message = "Ravn Preview",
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
            WorkSiteUtil.PrintLine("\t\tGathering Ravn Preview Logs", _settings.IsVerbose);
            var logInfos = new List<LogInfo>();
            // Only the top level of logs is collected; *.log* also takes rotated files with a
            // suffix after .log.
            logInfos.Add(new LogInfo
            {
                Message = "Ravn Preview",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, "logs"),
                FolderName = Path.Combine(Name, "logs"),
                LogName = "*.log*",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // Passes the entry with the support root and the shared filesCopied and
            // directoryCreated lists to the inherited GetLogInfo.
            GetLogInfo(logInfos, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetRegistry()
        {
            WorkSiteUtil.PrintLine("\t\tCapturing Ravn Preview Registry Information", _settings.IsVerbose);
            // Only a successful CheckInstallation sets Platform to x64 and so selects the 64-bit
            // HKLM view.
            var view = Platform == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;

            CurrentUserRegistry = RegKeyUtil.GetCurrentUserSubKeys(@"SOFTWARE\RAVN\RAVN Preview");
            LocalMachineRegistry = RegKeyUtil.GetLocalMachineSubKeys(@"SOFTWARE\RAVN\RAVN Preview", view);

            // The HKCU and HKLM exports differ in their last argument and output file; each path
            // is added to filesCopied after its export.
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
            // Runs the inherited file scan first, then writes FileSummary.txt from this object and
            // records it in filesCopied.
            WorkSiteUtil.PrintLine("\t\tCapturing Ravn Preview File Information", _settings.IsVerbose);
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
