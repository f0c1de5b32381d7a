/*
 * Detects one Windows service through its registry ImagePath value and, when it is found, gathers
 * the service's files into a folder for this product under the support path: its .cfg
 * configuration, its current and archived logs, a missing-prerequisite summary and a file summary.
 * CheckInstallation must run first, because it sets InstallPath, Version, Platform and IsInstalled
 * and creates the output folder that every later method reads or writes into. Each gathering
 * method appends its paths to the shared Settings lists filesCopied and directoryCreated. Three
 * overrides have empty bodies.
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
    public class IdolActiveContent : Server, IProduct
    {
        /// <summary>
        /// Only the Settings constructor assigns this field. An instance built with the
        /// parameterless constructor has it null, so any check or gather method would throw
        /// NullReferenceException. NonSerialized keeps it out of formatter-based serialization.
        /// </summary>
        [NonSerialized]
        private readonly Settings _settings;

        /// <summary>
        /// Sets only Name, which is also the last segment of every output folder path built below.
        /// </summary>
        public IdolActiveContent()
        {
            Name = "WorkSite Active Content";
        }

        public IdolActiveContent(Settings settings)
        {
            _settings = settings;
            Name = "WorkSite Active Content";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for WorkSite Active Content: ", _settings.IsVerbose);
            // The 64-bit registry view finds the service key in the native hive even from a 32-bit
            // process. A missing or blank ImagePath skips detection entirely.
            if (!String.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString("SYSTEM\\CurrentControlSet\\Services\\WorkSite Active Content", "ImagePath", RegistryView.Registry64)))
            {
                var filePath = RegKeyUtil.GetLocalMachineString("SYSTEM\\CurrentControlSet\\Services\\WorkSite Active Content", "ImagePath",
                    RegistryView.Registry64);
                // A service ImagePath may be quoted or carry arguments, so the converted value is
                // what File.Exists and the version lookup receive. Nothing is recorded unless that
                // file exists.
                filePath = WorkSiteUtil.GetFilePathFromServiceImagePath(filePath);
                if (File.Exists(filePath))
                {
                    // The executable's folder becomes InstallPath, the root for the config and log
                    // lookups later on.
                    InstallPath = Path.GetDirectoryName(filePath);
                    IsInstalled = true;
                    var fileVersionInfo = FileVersionInfo.GetVersionInfo(filePath);
                    Version = $"{fileVersionInfo.FileMajorPart}.{fileVersionInfo.FileMinorPart}.{fileVersionInfo.FileBuildPart}.{fileVersionInfo.FilePrivatePart}";
                    // Bitness picks which pair of prerequisite checks CheckPrerequisites runs.
                    Platform = WorkSiteUtil.IsExe64Bit(filePath) ? Bitness.x64 : Bitness.x86;
                }
            }
            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                // The output folder is created once. The shared parent and the product folder are
                // added to directoryCreated only by the call that creates them, so a repeat call
                // adds nothing.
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
                // Clears the values so that later steps see empty strings for an undetected
                // product.
                InstallPath = string.Empty;
                IsInstalled = false;
                Version = string.Empty;
            }
        }

        /// <summary>
        /// Empty override: no antivirus exclusion, registry or health-check work is done for this
        /// product.
        /// </summary>
        public override void AntiVirusExclusionCheck()
        {
        }

        public override void GetConfiguration()
        {
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite Active Content settings", _settings.IsVerbose);
            // A single folder entry copies every *.cfg under InstallPath, subfolders included,
            // into the product's conf output folder.
            var logInfos = new List<LogInfo>
            {
                new LogInfo
                {
                    Message = "WorkSite Active Content Config",
                    Type = LogType.Folder,
                    Location = InstallPath,
                    FolderName = Path.Combine("WorkSite Indexer", Name, "conf"),
                    LogName = "*.cfg",
                    DisplayMessage = false,
                    SearchOption = SearchOption.AllDirectories
                }
            };
            // The inherited GetLogInfo receives the entries together with the support path and
            // both shared Settings lists.
            GetLogInfo(logInfos, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite Active Content Logs", _settings.IsVerbose);
            var logInfos = new List<LogInfo>();

            // The log folder comes from the LogDirectory key in the Logging section of the
            // product's .cfg file in InstallPath.
            var logLocation = FileUtil.GetIniFileString(Path.Combine(InstallPath, "WorkSite Active Content.cfg"),
                "Logging", "LogDirectory");
            // A relative value is resolved against InstallPath: "logs" with InstallPath C:\Svc
            // becomes C:\Svc\logs, while an absolute D:\Logs is kept as it is.
            if (!Path.IsPathRooted(logLocation))
            {
                logLocation = Path.Combine(InstallPath, logLocation);
            }
            // Current *.log files are taken from the top level of the log folder only.
            logInfos.Add(new LogInfo
            {
                Message = "WorkSite Active Content Logs",
                Type = LogType.Folder,
                Location = logLocation,
                FolderName = Path.Combine("WorkSite Indexer", Name, "logs"),
                LogName = "*.log",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // Archived *.zip files are searched in all subfolders and go to the same logs output
            // folder as the plain logs.
            logInfos.Add(new LogInfo
            {
                Message = "WorkSite Active Content Archived Logs",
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
            WorkSiteUtil.PrintLine("\t\tChecking WorkSite Active Content Prerequisites", _settings.IsVerbose);
            // Runs the two runtime checks that match the detected bitness. If Platform is neither
            // value, no check runs, but the summary below is still written.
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

            // The summary lands in the folder that CheckInstallation created, and its path is then
            // recorded in filesCopied.
            WorkSiteUtil.WriteMissingPrerequisiteSummary(this,
                Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "MissingPrereqSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "MissingPrereqSummary.txt"));
        }

        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing WorkSite Active Content File Information", _settings.IsVerbose);
            // The base file collection runs before the summary is written, and the summary's path
            // is recorded afterwards.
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
