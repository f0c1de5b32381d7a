/*
 * Detects the IDOL Windows service from the ImagePath value of its service key in the 64-bit
 * registry view. If the executable exists, it records the install folder, the file version and the
 * binary's bitness. It then copies config files, live and archived logs, a missing-prerequisite
 * summary and a file summary into "WorkSite Indexer\<Name>" under the support path. Each path it
 * writes or creates goes into the settings' tracking lists. CheckInstallation has to run first,
 * because the other steps read the InstallPath and Platform it sets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using SupportTool;
using SupportTool.Models;
using Framework = SupportTool.Framework;

namespace SupportToolLib.Models.v2
{
    /// <summary>
    /// Name, set identically in both constructors, also names the service key and .cfg file used
    /// below and the per-product output folder.
    /// </summary>
    public class IdolProxy:Server,IProduct
    {
        [NonSerialized] private readonly Settings _settings;

        /// <summary>
        /// Assigns only Name; the working methods read _settings, so they need an instance built
        /// with Settings.
        /// </summary>
        public IdolProxy()
        {
            Name = "WorkSite IDOL";
        }

        public IdolProxy(Settings settings)
        {
            _settings = settings;
            Name = "WorkSite IDOL";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for WorkSite IDOL: ", _settings.IsVerbose);

            //Checking to see if the File path is in the Registry-Services
            if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\WorkSite IDOL", "ImagePath",
                Microsoft.Win32.RegistryView.Registry64)))
            {
                // Runs only after a non-blank ImagePath is found; the value is re-read and
                // converted to a bare executable path.
                var fileName = RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\WorkSite IDOL", "ImagePath",
                Microsoft.Win32.RegistryView.Registry64);

                fileName = WorkSiteUtil.GetFilePathFromServiceImagePath(fileName);

                // All install details depend on this file existing; a missing file leaves them as
                // they were.
                if (File.Exists(fileName))
                {
                    InstallPath = Path.GetDirectoryName(fileName);
                    IsInstalled = true;
                    var info = FileVersionInfo.GetVersionInfo(fileName);
                    Version = $"{info.FileMajorPart}.{info.FileMinorPart}.{info.FileBuildPart}.{info.FilePrivatePart}";
                    // An executable that IsExe64Bit reports as 64-bit gives x64, and any other
                    // gives x86; CheckPrerequisites branches on this value.
                    Platform = WorkSiteUtil.IsExe64Bit(fileName) ? Bitness.x64 : Bitness.x86;
                }
            }
            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                // directoryCreated gains the product folder and its "WorkSite Indexer" parent only
                // when this run creates the product folder.
                if (Directory.Exists(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name)) == false) {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer"));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name));
                }

            }
            else
            {
                // Empty InstallPath and Version tell later steps the service is absent; Platform
                // is left unchanged.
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
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite IDOL settings", _settings.IsVerbose);
            var files = new List<LogInfo>();
            files.Add(new LogInfo
            {
                Message = "WorkSite IDOL Config",
                Type = LogType.Folder,
                Location = InstallPath,
                FolderName = Path.Combine("WorkSite Indexer", Name, "conf"),
                LogName = "*.cfg",
                DisplayMessage = false,
                SearchOption = SearchOption.AllDirectories
            });

            GetLogInfo(files, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite IDOL Logs",_settings.IsVerbose);
            var files = new List<LogInfo>();
            // The log location comes from the LogDirectory key in the [Logging] section of the
            // service's .cfg file inside the install folder.
            var directory = FileUtil.GetIniFileString(Path.Combine(InstallPath, "WorkSite IDOL.cfg"), "Logging", "LogDirectory");
            // Relative values are resolved against the install folder, e.g. "logs" gives
            // <InstallPath>\logs, while rooted values stay as read.
            if (!Path.IsPathRooted(directory))
            {
                directory = Path.Combine(InstallPath, directory);
            }
            files.Add(new LogInfo
            {
                Message = "WorkSite IDOL Logs",
                Type = LogType.Folder,
                Location = directory,
                FolderName = Path.Combine("WorkSite Indexer",Name,"logs"),
                LogName = "*.log",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // Archived *.zip files are searched in every subfolder, whereas live *.log files come
            // only from the top level; both go to the same logs target.
            files.Add(new LogInfo
            {
                Message = "WorkSite IDOL Archived Logs",
                Type = LogType.Folder,
                Location = directory,
                FolderName = Path.Combine("WorkSite Indexer", Name, "logs"),
                LogName = "*.zip",
                DisplayMessage = false,
                SearchOption = SearchOption.AllDirectories
            });
            GetLogInfo(files, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetRegistry()
        {
        }

        public override void CheckPrerequisites()
        {
            WorkSiteUtil.PrintLine("\t\tChecking WorkSite IDOL Prerequisites", _settings.IsVerbose);
            // Each supported bitness runs its own 2005 SP1 and 2010 C++ runtime checks; other
            // Platform values run none.
            switch (Platform)
            {
                case Bitness.x86:
                    Framework.PrerequisitesUtil.MSVisualCPP2005SP1x86(this);
                    Framework.PrerequisitesUtil.MSVisualCPP2010x86(this);
                    break;
                case Bitness.x64:
                    Framework.PrerequisitesUtil.MSVisualCPP2005SP1x64(this);
                    Framework.PrerequisitesUtil.MSVisualCPP2010x64(this);
                    break;
            }

            WorkSiteUtil.WriteMissingPrerequisiteSummary(this,
                Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "MissingPrereqSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name,
                "MissingPrereqSummary.txt"));
        }

        public override void GetFileInformation(bool runHash)
        {
            // runHash goes straight to the base implementation; this override adds FileSummary.txt
            // in the product folder and records it in filesCopied.
            base.GetFileInformation(runHash);
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "FileSummary.txt"));
        }
        
        public override void RunHealthCheck()
        {
        }
    }
}
