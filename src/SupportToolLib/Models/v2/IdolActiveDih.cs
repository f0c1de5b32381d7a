/*
 * Detects one Windows service from the ImagePath value of its registry service key and, if its
 * executable exists, copies the service's .cfg files, plain and zipped logs, a
 * missing-prerequisite summary and a file summary into its own folder under the support path.
 * CheckInstallation sets InstallPath, Version, Platform and IsInstalled and creates that folder,
 * so it has to run before the other methods, which all depend on those values. Each gathering step
 * adds the paths it produces to the filesCopied and directoryCreated lists held by the shared
 * Settings object. Three overrides do nothing.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using SupportTool;
using SupportTool.Framework;
using SupportTool.Models;

namespace SupportToolLib.Models.v2
{
    public class IdolActiveDih : Server, IProduct
    {
        /// <summary>
        /// This field is set only by the Settings constructor. With the parameterless constructor
        /// it stays null, and every check or gather method dereferences it. NonSerialized excludes
        /// it from formatter-based serialization.
        /// </summary>
        [NonSerialized]
        private readonly Settings _settings;

        /// <summary>
        /// Sets only Name. Name ends every output folder path this class builds.
        /// </summary>
        public IdolActiveDih()
        {
            Name = "Active DIH";
        }

        public IdolActiveDih(Settings settings)
        {
            _settings = settings;
            Name = "Active DIH";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for Active DIH: ", _settings.IsVerbose);
            // Reads through the 64-bit registry view so the service key is found regardless of the
            // process bitness. A blank or absent ImagePath leaves this block skipped.
            if (!String.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString("SYSTEM\\CurrentControlSet\\Services\\WorkSite Active DIH", "ImagePath", RegistryView.Registry64)))
            {
                var filePath = RegKeyUtil.GetLocalMachineString("SYSTEM\\CurrentControlSet\\Services\\WorkSite Active DIH", "ImagePath",
                    RegistryView.Registry64);
                // ImagePath values can be quoted or include arguments, so the helper's result is
                // what gets checked with File.Exists.
                filePath = WorkSiteUtil.GetFilePathFromServiceImagePath(filePath);
                if (File.Exists(filePath))
                {
                    // InstallPath is the folder containing the executable. GetConfiguration and
                    // GetLogs both start from it.
                    InstallPath = Path.GetDirectoryName(filePath);
                    IsInstalled = true;
                    var fileVersionInfo = FileVersionInfo.GetVersionInfo(filePath);
                    Version = $"{fileVersionInfo.FileMajorPart}.{fileVersionInfo.FileMinorPart}.{fileVersionInfo.FileBuildPart}.{fileVersionInfo.FilePrivatePart}";
                    // The detected bitness later selects the x86 or x64 prerequisite checks.
                    Platform = WorkSiteUtil.IsExe64Bit(filePath) ? Bitness.x64 : Bitness.x86;
                }
            }
            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                // Both folder paths are added to directoryCreated only when this call actually
                // creates the product folder.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer"));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name));
                }
            }
            else
            {
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
                // Blanks the detection results when the service was not found.
                InstallPath = string.Empty;
                IsInstalled = false;
                Version = string.Empty;
            }
        }

        /// <summary>
        /// Empty override: antivirus exclusion, registry and health-check steps do nothing for this
        /// product.
        /// </summary>
        public override void AntiVirusExclusionCheck()
        {
        }

        public override void GetConfiguration()
        {
            WorkSiteUtil.PrintLine("\t\tGathering Active DIH settings", _settings.IsVerbose);
            // Copies all *.cfg files under InstallPath, searching subfolders, into a conf folder
            // under the product's output folder.
            var logInfos = new List<LogInfo>
            {
                new LogInfo
                {
                    Message = "WorkSite Active DIH Config",
                    Type = LogType.Folder,
                    Location = InstallPath,
                    FolderName = Path.Combine("WorkSite Indexer", Name, "conf"),
                    LogName = "*.cfg",
                    DisplayMessage = false,
                    SearchOption = SearchOption.AllDirectories
                }
            };
            // The entries, the support path and the two shared lists are passed to the inherited
            // GetLogInfo.
            GetLogInfo(logInfos, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering Active DIH Logs", _settings.IsVerbose);
            var logInfos = new List<LogInfo>();

            // The log folder is the LogDirectory value in the Logging section of the product's
            // .cfg file, read from InstallPath.
            var logLocation = FileUtil.GetIniFileString(Path.Combine(InstallPath, "WorkSite Active DIH.cfg"),
                "Logging", "LogDirectory");
            // Relative values are joined to InstallPath; for example, "log" under C:\Svc becomes
            // C:\Svc\log. Rooted values such as E:\Logs stay unchanged.
            if (!Path.IsPathRooted(logLocation))
            {
                logLocation = Path.Combine(InstallPath, logLocation);
            }
            // Plain *.log files come only from the log folder itself, not from its subfolders.
            logInfos.Add(new LogInfo
            {
                Message = "WorkSite Active DIH Logs",
                Type = LogType.Folder,
                Location = logLocation,
                FolderName = Path.Combine("WorkSite Indexer", Name, "logs"),
                LogName = "*.log",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // Zipped archives are found at any depth and copied to the same logs output folder.
            logInfos.Add(new LogInfo
            {
                Message = "WorkSite Active DIH Archived Logs",
                Type = LogType.Folder,
                Location = logLocation,
                FolderName = Path.Combine("WorkSite Indexer", Name, "logs"),
                LogName = "*.zip",
                DisplayMessage = false,
                SearchOption = SearchOption.AllDirectories
            });

            GetLogInfo(logInfos, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetRegistry()
        {
        }

        public override void CheckPrerequisites()
        {
            WorkSiteUtil.PrintLine("\t\tChecking Active DIH Prerequisites", _settings.IsVerbose);
            // Only the checks for the detected bitness run. An unset Platform runs none of them,
            // and the summary is written anyway.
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

            // Writes the summary into the output folder from CheckInstallation and records its
            // path in filesCopied.
            WorkSiteUtil.WriteMissingPrerequisiteSummary(this,
                Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "MissingPrereqSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "MissingPrereqSummary.txt"));
        }

        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing Active DIH File Information", _settings.IsVerbose);
            // The base collection runs first. The summary is then written from this object and its
            // path recorded.
            base.GetFileInformation(runHash);
            WorkSiteUtil.WriteFileSummary(this,
                Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "FileSummary.txt"));
        }

        public override void RunHealthCheck()
        {
        }
    }
}
