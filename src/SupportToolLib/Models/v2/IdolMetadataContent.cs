/*
 * Detects the Metadata Content Windows service through the ImagePath value under its service key
 * in the 64-bit registry view. If the executable exists, it stores that file's folder, its
 * four-part version and its bitness. The install folder then steers config and log collection, and
 * the bitness chooses which runtime prerequisite checks run. All outputs go into "WorkSite
 * Indexer\<Name>" below the support path and are noted in the settings' tracking lists.
 * CheckInstallation must run before the other steps, which depend on the InstallPath and Platform
 * it sets.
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
    public class IdolMetadataContent : Server, IProduct
    {
        /// <summary>
        /// NonSerialized excludes the settings from serialization; they carry the verbose flag, the
        /// support path and the two lists of copied files and created folders.
        /// </summary>
        [NonSerialized] private readonly Settings _settings;

        /// <summary>
        /// Sets Name but leaves _settings unset, while every working method reads it; instances
        /// that run checks need the other constructor.
        /// </summary>
        public IdolMetadataContent()
        {
            Name = "WorkSite Metadata Content";
        }

        public IdolMetadataContent(Settings settings)
        {
            _settings = settings;
            Name = "WorkSite Metadata Content";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for WorkSite Metadata Content: ", _settings.IsVerbose);

            //Checking to see if the File path is in the Registry-Services
            if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\WorkSite Metadata Content", "ImagePath",
                Microsoft.Win32.RegistryView.Registry64)))
            {
                // Reached only when ImagePath is non-blank; the raw value is reduced to a file
                // path before it is checked on disk.
                var fileName = RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\WorkSite Metadata Content", "ImagePath",
                Microsoft.Win32.RegistryView.Registry64);
                fileName = WorkSiteUtil.GetFilePathFromServiceImagePath(fileName);

                // A stale service entry whose executable is missing leaves InstallPath, Version
                // and Platform as they were.
                if (File.Exists(fileName))
                {
                    InstallPath = Path.GetDirectoryName(fileName);
                    IsInstalled = true;
                    var info = FileVersionInfo.GetVersionInfo(fileName);
                    Version = $"{info.FileMajorPart}.{info.FileMinorPart}.{info.FileBuildPart}.{info.FilePrivatePart}";
                    // IsExe64Bit returning true yields x64 and anything else yields x86, and
                    // CheckPrerequisites branches on this value.
                    Platform = WorkSiteUtil.IsExe64Bit(fileName) ? Bitness.x64 : Bitness.x86;
                }
            }
            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                // Only a fresh creation adds the product folder and its "WorkSite Indexer" parent
                // to directoryCreated, so a repeat run records neither.
                if(Directory.Exists(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name)) == false) {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer"));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name));
                }
            }
            else
            {
                // Emptying InstallPath and Version signals the absence to later steps; Platform is
                // not reset.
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
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite Metadata Content settings", _settings.IsVerbose);
            var files = new List<LogInfo>();
            files.Add(new LogInfo
            {
                Message = "WorkSite Metadata Content Config",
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
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite Metadata Content Logs", _settings.IsVerbose);
            var files = new List<LogInfo>();
            // Takes the log folder from the LogDirectory key in the [Logging] section of the
            // service's .cfg file found in the install folder.
            var directory = FileUtil.GetIniFileString(Path.Combine(InstallPath, "WorkSite Metadata Content.cfg"), "Logging", "LogDirectory");
            // Relative entries such as "logs" are resolved to <InstallPath>\logs; rooted paths are
            // kept.
            if (!Path.IsPathRooted(directory))
            {
                directory = Path.Combine(InstallPath, directory);
            }
            // This entry reads *.log files from the top level only, so logs in subfolders are left
            // out.
            files.Add(new LogInfo
            {
                Message = "WorkSite Metadata Content Logs",
                Type = LogType.Folder,
                Location = directory,
                FolderName = Path.Combine("WorkSite Indexer", Name, "logs"),
                LogName = "*.log",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // The archive entry searches every subfolder for *.zip files and uses the same logs
            // target as the live logs.
            files.Add(new LogInfo
            {
                Message = "WorkSite Metadata Content Archived Logs",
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
            WorkSiteUtil.PrintLine("\t\tChecking WorkSite Metadata Content Prerequisites", _settings.IsVerbose);
            // Two C++ runtime checks, 2005 SP1 and 2010, run for the matching architecture; any
            // Platform value other than x86 or x64 runs none.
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
            WorkSiteUtil.PrintLine("\t\tCapturing WorkSite Metadata Content File Information", _settings.IsVerbose);
            // runHash is forwarded to the base implementation; this override adds FileSummary.txt
            // and records its path.
            base.GetFileInformation(runHash);
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "FileSummary.txt"));
        }
        
        public override void RunHealthCheck()
        {
        }
    }
}
