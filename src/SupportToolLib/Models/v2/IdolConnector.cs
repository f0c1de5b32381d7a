/*
 * Finds one Windows service by reading the ImagePath of its registry service key and confirming
 * that the executable exists. It then gathers the service's .cfg files, current and archived logs,
 * a missing-prerequisite summary and a file summary into an output folder named after the product
 * under the support path. CheckInstallation has to be called first: it fills InstallPath, Version,
 * Platform and IsInstalled and makes the output folder, all of which the later methods rely on.
 * Every path copied or created is appended to the shared lists in Settings. Three of the overrides
 * have empty bodies.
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
    public class IdolConnector : Server, IProduct
    {
        /// <summary>
        /// Assigned only through the Settings constructor. The parameterless constructor leaves it
        /// null, which makes every check or gather method throw. NonSerialized leaves it out of
        /// formatter-based serialization.
        /// </summary>
        [NonSerialized]
        private readonly Settings _settings;

        /// <summary>
        /// Sets only Name; Name is the final segment of each output folder used below.
        /// </summary>
        public IdolConnector()
        {
            Name = "WorkSite Connector";
        }

        public IdolConnector(Settings settings)
        {
            _settings = settings;
            Name = "WorkSite Connector";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for WorkSite Connector: ", _settings.IsVerbose);
            // Uses the 64-bit registry view so the native service key is read even from a 32-bit
            // process. Without a non-blank ImagePath the product stays undetected.
            if (!String.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString("SYSTEM\\CurrentControlSet\\Services\\WorkSite Connector", "ImagePath", RegistryView.Registry64)))
            {
                var filePath = RegKeyUtil.GetLocalMachineString("SYSTEM\\CurrentControlSet\\Services\\WorkSite Connector", "ImagePath",
                    RegistryView.Registry64);
                // Because an ImagePath can be quoted or contain arguments, the converted path is
                // what File.Exists tests.
                filePath = WorkSiteUtil.GetFilePathFromServiceImagePath(filePath);
                if (File.Exists(filePath))
                {
                    // The folder holding the executable becomes InstallPath, from which config and
                    // logs are later gathered.
                    InstallPath = Path.GetDirectoryName(filePath);
                    IsInstalled = true;
                    var fileVersionInfo = FileVersionInfo.GetVersionInfo(filePath);
                    Version = $"{fileVersionInfo.FileMajorPart}.{fileVersionInfo.FileMinorPart}.{fileVersionInfo.FileBuildPart}.{fileVersionInfo.FilePrivatePart}";
                    // CheckPrerequisites branches on this value.
                    Platform = WorkSiteUtil.IsExe64Bit(filePath) ? Bitness.x64 : Bitness.x86;
                }
            }
            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                // Creates the product's output folder only if it is missing, and records the
                // parent and the product folder in directoryCreated only in that case.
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
                // Resets the results so that later steps get empty values.
                InstallPath = string.Empty;
                IsInstalled = false;
                Version = string.Empty;
            }
        }

        /// <summary>
        /// Empty override: no antivirus exclusion, registry or health-check work happens for this
        /// product.
        /// </summary>
        public override void AntiVirusExclusionCheck()
        {
        }

        public override void GetConfiguration()
        {
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite Connector settings", _settings.IsVerbose);
            // Collects every *.cfg below InstallPath, including subfolders, into the product's
            // conf output folder.
            var logInfos = new List<LogInfo>
            {
                new LogInfo
                {
                    Message = "WorkSite Connector Config",
                    Type = LogType.Folder,
                    Location = InstallPath,
                    FolderName = Path.Combine("WorkSite Indexer", Name, "conf"),
                    LogName = "*.cfg",
                    DisplayMessage = false,
                    SearchOption = SearchOption.AllDirectories
                }
            };
            // The inherited GetLogInfo receives the entries, the support path and the shared
            // filesCopied and directoryCreated lists.
            GetLogInfo(logInfos, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite Connector Logs", _settings.IsVerbose);
            var logInfos = new List<LogInfo>();

            // The log folder is read from the LogDirectory key of the Logging section in the
            // product's .cfg file in InstallPath.
            var logLocation = FileUtil.GetIniFileString(Path.Combine(InstallPath, "WorkSite Connector.cfg"),
                "Logging", "LogDirectory");
            // A relative value is combined with InstallPath; for example, "logs" under C:\Svc
            // becomes C:\Svc\logs. A rooted path is used as it is.
            if (!Path.IsPathRooted(logLocation))
            {
                logLocation = Path.Combine(InstallPath, logLocation);
            }
            // Top-level *.log files only; subfolders of the log folder are not searched for them.
            logInfos.Add(new LogInfo
            {
                Message = "WorkSite Connector Logs",
                Type = LogType.Folder,
                Location = logLocation,
                FolderName = Path.Combine("WorkSite Indexer", Name, "logs"),
                LogName = "*.log",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // *.zip archives are searched recursively and end up beside the plain logs in the same
            // output folder.
            logInfos.Add(new LogInfo
            {
                Message = "WorkSite Connector Archived Logs",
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
            WorkSiteUtil.PrintLine("\t\tChecking WorkSite Connector Prerequisites", _settings.IsVerbose);
            // Picks the x86 or x64 pair of checks from Platform. When neither matches, no check
            // runs, but a summary is still written.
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

            // The summary file goes into the output folder made during CheckInstallation, and its
            // path is added to filesCopied.
            WorkSiteUtil.WriteMissingPrerequisiteSummary(this,
                Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "MissingPrereqSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "MissingPrereqSummary.txt"));
        }

        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing WorkSite Connector File Information", _settings.IsVerbose);
            // Runs the base collection before writing the summary, then records the summary's
            // path.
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
