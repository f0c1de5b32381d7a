/*
 * Detects the WorkSite DIH service through the ImagePath stored under its services key. When the
 * service is present, the code gathers its .cfg files, current and archived logs, prerequisite
 * results and file details into "WorkSite Indexer\<Name>" beneath the support path.
 * CheckInstallation sets the state every later method relies on: InstallPath for the config and
 * log searches, Platform for the prerequisite checks, and the output folder for the summaries. All
 * files and folders produced are recorded in the shared Settings lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SupportTool;
using SupportTool.Framework;
using SupportTool.Models;

namespace SupportToolLib.Models.v2
{
    public class IdolWorkDih : Server, IProduct
    {
        /// <summary>
        /// NonSerialized excludes the settings object from serialization. It stays null after the
        /// parameterless constructor, and the methods that use it then throw
        /// NullReferenceException.
        /// </summary>
        [NonSerialized]
        private readonly Settings _settings;

        public IdolWorkDih()
        {
            Name = "WorkSite DIH";
        }

        public IdolWorkDih(Settings settings)
        {
            _settings = settings;
            Name = "WorkSite DIH";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for WorkSite DIH: ", _settings.IsVerbose);

            // Only the 64-bit view is consulted, and an empty or whitespace-only ImagePath is
            // treated as not installed.
            if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\WorkSite DIH", "ImagePath", Microsoft.Win32.RegistryView.Registry64)))
            {
                var exe = RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\WorkSite DIH", "ImagePath", Microsoft.Win32.RegistryView.Registry64);
                // GetFilePathFromServiceImagePath converts the ImagePath value into the path
                // passed to File.Exists, and that existing file is then used for the folder,
                // version and bitness.
                exe = WorkSiteUtil.GetFilePathFromServiceImagePath(exe);

                if (File.Exists(exe))
                {
                    InstallPath = Path.GetDirectoryName(exe);
                    IsInstalled = true;
                    var version = System.Diagnostics.FileVersionInfo.GetVersionInfo(exe);
                    Version = string.Format("{0}.{1}.{2}.{3}", version.FileMajorPart, version.FileMinorPart, version.FileBuildPart, version.FilePrivatePart);
                    // Bitness comes from the executable, not from the registry view.
                    Platform = WorkSiteUtil.IsExe64Bit(exe) ? Bitness.x64 : Bitness.x86;
                }
            }

            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                // Creating the product folder records the "WorkSite Indexer" parent as well, even
                // when that parent already existed.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer"));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name));
                }
            }
            else
            {
                // When the service is not found, InstallPath and Version are cleared, and Platform
                // is not touched.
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
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite DIH settings", _settings.IsVerbose);

            var logInfoList = new List<LogInfo>();

            // This entry searches the install folder and all of its subfolders for .cfg files.
            logInfoList.Add(new LogInfo
            {
                Message = "WorkSite DIH Config",
                Type = LogType.Folder,
                Location = InstallPath,
                FolderName = Path.Combine("WorkSite Indexer", Name, "conf"),
                LogName = "*.cfg",
                DisplayMessage = false,
                SearchOption = SearchOption.AllDirectories
            });

            GetLogInfo(logInfoList, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite DIH Logs", _settings.IsVerbose);

            var logInfoList = new List<LogInfo>();
            // Get Log File Location
            var logLocation = FileUtil.GetIniFileString(Path.Combine(InstallPath,"WorkSite DIH.cfg"),"Logging","LogDirectory");

            // The LogDirectory value from "WorkSite DIH.cfg" may be relative. In that case it is
            // joined to InstallPath, so "logs" under "C:\DIH" gives "C:\DIH\logs", while a rooted
            // path is used unchanged.
            if (!Path.IsPathRooted(logLocation))
            {
                logLocation = Path.Combine(InstallPath, logLocation);
            }

            // Only the top log folder is searched for .log files, but .zip archives are collected
            // from every subfolder, and both land in "logs".
            logInfoList.Add(new LogInfo
            {
                Message = "WorkSite DIH Logs",
                Type = LogType.Folder,
                Location = logLocation,
                FolderName = Path.Combine("WorkSite Indexer", Name, "logs"),
                LogName = "*.log",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            logInfoList.Add(new LogInfo
            {
                Message = "WorkSite DIH Archived Logs",
                Type = LogType.Folder,
                Location = logLocation,
                FolderName = Path.Combine("WorkSite Indexer", Name, "logs"),
                LogName = "*.zip",
                DisplayMessage = false,
                SearchOption = SearchOption.AllDirectories
            });

            GetLogInfo(logInfoList, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetRegistry()
        {
        }

        public override void CheckPrerequisites()
        {
            WorkSiteUtil.PrintLine("\t\tChecking WorkSite DIH Prerequisites", _settings.IsVerbose);

            // The 2005 SP1 and 2010 VC++ checks for the detected bitness run. With any other
            // Platform, neither runs, but MissingPrereqSummary.txt is still produced and recorded.
            if (Platform == Bitness.x86)
            {
                PrerequisitesUtil.MSVisualCPP2005SP1x86(this);
                PrerequisitesUtil.MSVisualCPP2010x86(this);
            }
            else if ((Platform == Bitness.x64))
            {
                PrerequisitesUtil.MSVisualCPP2005SP1x64(this);
                PrerequisitesUtil.MSVisualCPP2010x64(this);
            }

            WorkSiteUtil.WriteMissingPrerequisiteSummary(this, Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "MissingPrereqSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "MissingPrereqSummary.txt"));
        }

        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing WorkSite DIH File Information", _settings.IsVerbose);
            // The base implementation is called with the caller's runHash value before the
            // per-product FileSummary.txt is written.
            base.GetFileInformation(runHash);

            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "FileSummary.txt"));
        }

        public override void RunHealthCheck()
        {

        }
    }
}
