/*
 * Detects an unnumbered service plus numbered instances 1 to 29 of it, each through the ImagePath
 * in its registry service key. For every instance found, it gathers configuration, logs, a
 * prerequisite summary and a file summary into a separate output folder under the support path.
 * CheckInstallation must run first: it fills contentCount with the instance numbers whose
 * executables exist and sets InstallPath, Version and Platform. Later methods use InstallPath for
 * the unnumbered service and re-read each numbered instance's ImagePath to locate that instance's
 * folder. Whenever anything is found, Platform is set to x64 without inspecting the executable.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SupportTool;
using SupportTool.Framework;
using SupportTool.Models;

namespace SupportToolLib.Models.v2
{
    public class IdolContent : Server, IProduct
    {
        /// <summary>
        /// Assigned only through the Settings constructor; every check or gather method
        /// dereferences it. NonSerialized excludes it from formatter-based serialization.
        /// </summary>
        [NonSerialized]
        private readonly Settings _settings;

        /// <summary>
        /// Instance numbers found by CheckInstallation, in ascending order of probing. Entry 0
        /// supplies InstallPath and Version, and every gathering loop walks this list.
        /// </summary>
        private readonly List<int> contentCount = new List<int>();

        public IdolContent()
        {
            Name = "WorkSite Content";
        }

        public IdolContent(Settings settings)
        {
            _settings = settings;
            Name = "WorkSite Content";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for WorkSite Content Engine(s): ", _settings.IsVerbose);
            // Checks the unnumbered service first. Any numbered instance found below overwrites
            // the InstallPath and Version set here.
            if (!String.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString("SYSTEM\\CurrentControlSet\\Services\\WorkSite Content", "ImagePath", RegistryView.Registry64)))
            {
                var filePath = RegKeyUtil.GetLocalMachineString("SYSTEM\\CurrentControlSet\\Services\\WorkSite Content", "ImagePath",
                    RegistryView.Registry64);
                filePath = WorkSiteUtil.GetFilePathFromServiceImagePath(filePath);
                if (File.Exists(filePath))
                {
                    InstallPath = Path.GetDirectoryName(filePath);
                    IsInstalled = true;
                    var fileVersionInfo = FileVersionInfo.GetVersionInfo(filePath);
                    Version = $"{fileVersionInfo.FileMajorPart}.{fileVersionInfo.FileMinorPart}.{fileVersionInfo.FileBuildPart}.{fileVersionInfo.FilePrivatePart}";
                    // Platform is fixed at x64 rather than read from the executable.
                    Platform = Bitness.x64;
                }
            }

            // Probes services numbered 1 through 29. A number is kept only if its ImagePath is
            // non-blank and the resolved file exists, so gaps are skipped; for example, existing
            // instances 1 and 3 give contentCount [1, 3].
            for (int i = 1; i < 30; i++)
            {
                if (!String.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString("SYSTEM\\CurrentControlSet\\Services\\WorkSite Content" + i, "ImagePath", RegistryView.Registry64)) &&
                    File.Exists(WorkSiteUtil.GetFilePathFromServiceImagePath(RegKeyUtil.GetLocalMachineString("SYSTEM\\CurrentControlSet\\Services\\WorkSite Content" + i, "ImagePath", RegistryView.Registry64))))
                {
                    contentCount.Add(i);
                    Platform = Bitness.x64;
                }
            }

            if (contentCount.Any())
            {
                // The lowest-numbered instance found sets InstallPath and Version.
                var filePath = RegKeyUtil.GetLocalMachineString("SYSTEM\\CurrentControlSet\\Services\\WorkSite Content" + contentCount[0], "ImagePath", RegistryView.Registry64);
                filePath = WorkSiteUtil.GetFilePathFromServiceImagePath(filePath);

                InstallPath = Path.GetDirectoryName(filePath);
                // Drops a trailing one- or two-digit instance number from the folder name.
                // C:\Svc\Content12 becomes C:\Svc\Content. C:\Svc\Content3 fails the two-character
                // test on "t3" and loses only the 3. A name with no trailing digit is left as it
                // is.
                if (InstallPath.Substring(InstallPath.Length - 2).All(char.IsDigit))
                {
                    InstallPath = InstallPath.Remove(InstallPath.Length - 2);
                }
                else if (InstallPath.Substring(InstallPath.Length - 1).All(char.IsDigit))
                {
                    InstallPath = InstallPath.Remove(InstallPath.Length - 1);
                }

                IsInstalled = true;
                var fileVersionInfo = FileVersionInfo.GetVersionInfo(filePath);
                Version = $"{fileVersionInfo.FileMajorPart}.{fileVersionInfo.FileMinorPart}.{fileVersionInfo.FileBuildPart}.{fileVersionInfo.FilePrivatePart}";
                Platform = Bitness.x64;
            }

            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                // The unnumbered output folder is made only if InstallPath exists on disk, because
                // the trimmed path from a numbered instance need not be a real folder.
                if (Directory.Exists(InstallPath) && !Directory.Exists(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer"));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name));
                }

                // Each instance gets its own output folder, named Name with the number appended.
                // The shared parent is recorded again for each folder this loop creates.
                foreach (var value in contentCount)
                {
                    if (!Directory.Exists(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name + value)))
                    {
                        Directory.CreateDirectory(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name + value));
                        _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer"));
                        _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name + value));
                    }
                }
            }
            else
            {
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
                InstallPath = string.Empty;
                IsInstalled = false;
                Version = string.Empty;
            }
        }

        /// <summary>
        /// Empty override: antivirus exclusion, registry and health-check steps do nothing here.
        /// </summary>
        public override void AntiVirusExclusionCheck()
        {
        }

        public override void GetConfiguration()
        {
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite Content Engine(s) settings", _settings.IsVerbose);
            var logInfos = new List<LogInfo>
            {
                new LogInfo
                {
                    // Copies *.cfg files from InstallPath and all its subfolders directly into the
                    // product's output folder, with no conf subfolder.
                    Message = "WorkSite Content Config",
                    Type = LogType.Folder,
                    Location = InstallPath,
                    FolderName = Path.Combine("WorkSite Indexer", Name),
                    LogName = "*.cfg",
                    DisplayMessage = false,
                    SearchOption = SearchOption.AllDirectories
                }
            };

            // Each instance folder is found again from its registry ImagePath, and its .cfg files
            // go to that instance's own output folder.
            foreach (var i in contentCount)
            {
                var filePath = RegKeyUtil.GetLocalMachineString("SYSTEM\\CurrentControlSet\\Services\\WorkSite Content" + i, "ImagePath", RegistryView.Registry64);
                filePath = WorkSiteUtil.GetFilePathFromServiceImagePath(filePath);
                filePath = Path.GetDirectoryName(filePath);
                logInfos.Add(new LogInfo
                {
                    Message = $"WorkSite Content{i} Config",
                    Type = LogType.Folder,
                    Location = filePath,
                    FolderName = Path.Combine("WorkSite Indexer", Name + i),
                    LogName = "*.cfg",
                    DisplayMessage = false,
                    SearchOption = SearchOption.AllDirectories
                });
            }

            // All entries, unnumbered and numbered, are handed to the inherited GetLogInfo in one
            // call.
            GetLogInfo(logInfos, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite Content Engine(s) Logs", _settings.IsVerbose);
            var logInfos = new List<LogInfo>();

            // The unnumbered log folder comes from LogDirectory in the unnumbered .cfg in
            // InstallPath, and a relative value is joined to InstallPath.
            var logLocation = FileUtil.GetIniFileString(Path.Combine(InstallPath, "WorkSite Content.cfg"),
                "Logging", "LogDirectory");
            if (!Path.IsPathRooted(logLocation))
            {
                logLocation = Path.Combine(InstallPath, logLocation);
            }
            logInfos.Add(new LogInfo
            {
                Message = "WorkSite Content Logs",
                Type = LogType.Folder,
                Location = logLocation,
                FolderName = Path.Combine("WorkSite Indexer", Name, "logs"),
                LogName = "*.log",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            logInfos.Add(new LogInfo
            {
                Message = "WorkSite Content Archived Logs",
                Type = LogType.Folder,
                Location = logLocation,
                FolderName = Path.Combine("WorkSite Indexer", Name, "logs"),
                LogName = "*.zip",
                DisplayMessage = false,
                SearchOption = SearchOption.AllDirectories
            });

            // Each instance reads LogDirectory from the .cfg named with its own number in its own
            // folder; for example, instance 2 uses the file ending in Content2.cfg. A relative
            // value is resolved against that instance folder, not against InstallPath.
            foreach (var instance in contentCount)
            {
                var filePath = RegKeyUtil.GetLocalMachineString("SYSTEM\\CurrentControlSet\\Services\\WorkSite Content" + instance, "ImagePath", RegistryView.Registry64);
                filePath = WorkSiteUtil.GetFilePathFromServiceImagePath(filePath);
                filePath = Path.GetDirectoryName(filePath);

                var contentLogLocation = FileUtil.GetIniFileString(Path.Combine(filePath, $"WorkSite Content{instance}.cfg"),
                    "Logging", "LogDirectory");
                if (!Path.IsPathRooted(contentLogLocation))
                {
                    contentLogLocation = Path.Combine(filePath, contentLogLocation);
                }

                // An instance's top-level *.log files and its *.zip archives from any depth both
                // go to that instance's logs output folder.
                logInfos.Add(new LogInfo
                {
                    Message = $"WorkSite Content{instance} Logs",
                    Type = LogType.Folder,
                    Location = contentLogLocation,
                    FolderName = Path.Combine("WorkSite Indexer", Name + instance, "logs"),
                    LogName = "*.log",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });
                logInfos.Add(new LogInfo
                {
                    Message = $"WorkSite Content{instance} Archived Logs",
                    Type = LogType.Folder,
                    Location = contentLogLocation,
                    FolderName = Path.Combine("WorkSite Indexer", Name + instance, "logs"),
                    LogName = "*.zip",
                    DisplayMessage = false,
                    SearchOption = SearchOption.AllDirectories
                });
            }
            GetLogInfo(logInfos, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetRegistry()
        {
        }

        public override void CheckPrerequisites()
        {
            WorkSiteUtil.PrintLine("\t\tChecking WorkSite Content Engine Prerequisites", _settings.IsVerbose);
            // The runtime checks run once against the single Platform value. A summary is then
            // written from this same object into every instance folder and into the unnumbered
            // folder.
            if (Platform == Bitness.x86)
            {
                PrerequisitesUtil.MSVisualCPP2005SP1x86(this);
                PrerequisitesUtil.MSVisualCPP2010x86(this);
            }
            else if (Platform == Bitness.x64)
            {
                PrerequisitesUtil.MSVisualCPP2005SP1x64(this);
                PrerequisitesUtil.MSVisualCPP2010x64(this);
            }

            foreach (var i in contentCount)
            {
                WorkSiteUtil.WriteMissingPrerequisiteSummary(this,
                    Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name + i, "MissingPrereqSummary.txt"));
                _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name + i, "MissingPrereqSummary.txt"));
            }

            // The unnumbered summary is written and recorded even when only numbered instances
            // were detected.
            WorkSiteUtil.WriteMissingPrerequisiteSummary(this,
                Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "MissingPrereqSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "MissingPrereqSummary.txt"));
        }

        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing WorkSite Content Engine File Information", _settings.IsVerbose);
            // Skips the base collection when InstallPath is not an existing folder, which can
            // happen after the trailing instance number has been trimmed.
            if (Directory.Exists(InstallPath))
            {
                base.GetFileInformation(runHash);
            }

            foreach (var instance in contentCount)
            {
                var filePath = RegKeyUtil.GetLocalMachineString("SYSTEM\\CurrentControlSet\\Services\\WorkSite Content" + instance, "ImagePath", RegistryView.Registry64);
                filePath = WorkSiteUtil.GetFilePathFromServiceImagePath(filePath);
                filePath = Path.GetDirectoryName(filePath);

                // Each instance folder is scanned with CheckForFiles, and a FileSummary.txt is
                // written to that instance's output folder. No summary is written to the
                // unnumbered folder in this method.
                WorkSiteUtil.CheckForFiles(this, filePath, runHash);
                WorkSiteUtil.WriteFileSummary(this,
                    Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name + instance, "FileSummary.txt"));
                _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name + instance, "FileSummary.txt"));
            }
        }

        public override void RunHealthCheck()
        {
        }
    }
}
