/*
 * Detects the reconciliation service and gathers its configuration, logs, per-task settings,
 * registry keys and a file summary into SupportPath\Name. CheckInstallation finds the install
 * through the service's ImagePath, reads the version from a jar name in lib and creates the output
 * folder. It has to run first because the gathering methods combine every source path with the
 * InstallPath it sets and read the Platform it fixes. Sources are described as LogInfo entries
 * handed to the inherited GetLogInfo, and created folders and written files are appended to the
 * shared lists on Settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using SupportTool;
using SupportTool.Models;

namespace SupportToolLib.Models.v2
{
    public class RavnReconciliation : Server, IProduct
    {
        /// <summary>
        /// Supplies verbosity, SupportPath and the shared filesCopied and directoryCreated lists;
        /// every method here reads it, so instances need the Settings constructor.
        /// </summary>
        [NonSerialized] private readonly Settings _settings;

        public RavnReconciliation()
        {
            Name = "Ravn Reconciliation Tool";
        }

        public RavnReconciliation(Settings settings)
        {
            _settings = settings;
            Name = "Ravn Reconciliation Tool";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for Ravn Reconciliation Tool: ", _settings.IsVerbose);
            // The service's ImagePath is read from the 64-bit view, once to test and once to use;
            // a blank or missing value skips detection.
            if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(
                @"SYSTEM\CurrentControlSet\Services\ravn-reconciliation", "ImagePath", RegistryView.Registry64)))
            {
                var imagePath = RegKeyUtil.GetLocalMachineString(
                    @"SYSTEM\CurrentControlSet\Services\ravn-reconciliation", "ImagePath", RegistryView.Registry64);
                imagePath = WorkSiteUtil.GetFilePathFromServiceImagePath(imagePath);
                // No state is set unless the resolved executable exists, so the branch below
                // reports not found unless IsInstalled was already true.
                if (File.Exists(imagePath))
                {
                    // only take it a directory up, otherwise we will capture the bin directory
                    InstallPath = Directory.GetParent(Path.GetDirectoryName(imagePath)).ToString();
                    IsInstalled = true;
                    // get version information from the jar
                    var jarfiles = Directory.Exists(Path.Combine(InstallPath, "lib")) ? Directory.GetFiles(Path.Combine(InstallPath, "lib"),
                        "reconciliation-server-*.jar") : new string[0];
                    if (jarfiles.Length > 0)
                    {
                        // Example: a jar named with the search prefix followed by 2.0.5.jar loses
                        // .jar and then the prefix, leaving 2.0.5; with several matches the first
                        // entry GetFiles returns is used.
                        var basefile = Path.GetFileNameWithoutExtension(jarfiles[0]);
                        var version = basefile.Replace("reconciliation-server-", "");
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
            WorkSiteUtil.PrintLine("\t\tGathering Ravn Reconciliation Tool settings", _settings.IsVerbose);
            var logInfos = new List<LogInfo>();
            // The two conf entries share source and destination and differ in pattern and Message,
            // giving .xml and .conf files separate entries.
            logInfos.Add(new LogInfo
            {
                Message = "Ravn Reconciliation Tool (*.xml)",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, @"conf\"),
                FolderName = Path.Combine(Name, "conf"),
                LogName = "*.xml",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            logInfos.Add(new LogInfo
            {
                Message = "Ravn Reconciliation Tool (*.conf)",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, @"conf\"),
                FolderName = Path.Combine(Name, "conf"),
                LogName = "*.conf",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            GetLogInfo(logInfos, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering Ravn Reconciliation Tool Logs", _settings.IsVerbose);
            var logInfos = new List<LogInfo>();
            // Only .log files at the top of logs are taken; rotated names with a suffix after .log
            // don't match this pattern.
            logInfos.Add(new LogInfo
            {
                Message = "Ravn Reconciliation Tool (*.log)",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, @"logs\"),
                FolderName = Path.Combine(Name, "logs"),
                LogName = "*.log",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // A missing tasks folder, as before any task is configured, gives no task folders.
            var tasksFolder = Path.Combine(InstallPath, @"tasks\");
            // Directory.GetDirectories would throw for a missing folder, so the Exists test
            // substitutes an empty array.
            var directories = Directory.Exists(tasksFolder) ? Directory.GetDirectories(tasksFolder) : new string[0];
            foreach (var directory in directories)
            {
                // Each task folder yields two entries searched through all its subfolders,
                // taskConfig.json and a file named state. Example: tasks\daily maps to
                // Name\tasks\daily for both.
                logInfos.Add(new LogInfo
                {
                    Message = "Ravn Reconciliation Tool taskConfig",
                    Type = LogType.Folder,
                    Location = directory,
                    FolderName = Path.Combine(Name, "tasks", Path.GetFileName(directory)),
                    LogName = "taskConfig.json",
                    DisplayMessage = false,
                    SearchOption = SearchOption.AllDirectories
                });
                // LogName is the exact name state with no extension, so only files of that name
                // match.
                logInfos.Add(new LogInfo
                {
                    Message = "Ravn Reconciliation Tool state",
                    Type = LogType.Folder,
                    Location = directory,
                    FolderName = Path.Combine(Name, "tasks", Path.GetFileName(directory)),
                    LogName = "state",
                    DisplayMessage = false,
                    SearchOption = SearchOption.AllDirectories
                });
            }

            // The tasks parent of the per-task destinations is added to directoryCreated before
            // GetLogInfo runs.
            _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, "tasks"));
            GetLogInfo(logInfos, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetRegistry()
        {
            WorkSiteUtil.PrintLine("\t\tCapturing Ravn Reconciliation Tool Registry Information",
                _settings.IsVerbose);
            // Only a successful CheckInstallation sets Platform to x64; any other value selects
            // the 32-bit view.
            var view = Platform == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;

            // The HKCU subkeys are read without a view argument, unlike the HKLM read, which uses
            // the view chosen above.
            CurrentUserRegistry = RegKeyUtil.GetCurrentUserSubKeys(@"SOFTWARE\RAVN\RAVN Reconciliation");
            LocalMachineRegistry = RegKeyUtil.GetLocalMachineSubKeys(@"SOFTWARE\RAVN\RAVN Reconciliation", view);

            WorkSiteUtil.RegistryExport(CurrentUserRegistry,
                Path.Combine(_settings.SupportPath, Name, "HKCU.txt"), Environment.Is64BitOperatingSystem, false);
            // Each export path is added to filesCopied right after its export call.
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
            WorkSiteUtil.PrintLine("\t\tCapturing Ravn Reconciliation Tool File Information", _settings.IsVerbose);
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
