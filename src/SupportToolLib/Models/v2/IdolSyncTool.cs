/*
 * Detects the WorkSite SyncTool service from its ImagePath under the services key. When the
 * service is found, its .cfg files, current and archived logs, prerequisite results and file
 * details are collected into "WorkSite Indexer\<Name>" under the support path. CheckInstallation
 * must run first, because it sets InstallPath, which is where the config and log searches start,
 * and Platform, which selects the prerequisite checks. Every output path is appended to the shared
 * lists in Settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SupportTool;
using SupportTool.Framework;
using SupportTool.Models;

namespace SupportToolLib.Models.v2
{
    public class IdolSyncTool : Server, IProduct
    {
        /// <summary>
        /// NonSerialized keeps the settings object out of the serialized form. The parameterless
        /// constructor leaves it null, and the methods that use it then throw
        /// NullReferenceException.
        /// </summary>
        [NonSerialized]
        private readonly Settings _settings;

        public IdolSyncTool()
        {
            Name = "WorkSite SyncTool";
        }

        public IdolSyncTool(Settings settings)
        {
            _settings = settings;
            Name = "WorkSite SyncTool";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for WorkSite SyncTool: ", _settings.IsVerbose);

            // Only the 64-bit registry view of the services key is read, and there is no 32-bit
            // fallback.
            if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\WorkSite SyncTool", "ImagePath", Microsoft.Win32.RegistryView.Registry64)))
            {
                var exe = RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\WorkSite SyncTool", "ImagePath", Microsoft.Win32.RegistryView.Registry64);
                // The raw ImagePath goes through GetFilePathFromServiceImagePath. The install
                // counts as found only if the resulting file exists.
                exe = WorkSiteUtil.GetFilePathFromServiceImagePath(exe);

                if (File.Exists(exe))
                {
                    InstallPath = Path.GetDirectoryName(exe);
                    IsInstalled = true;
                    var version = System.Diagnostics.FileVersionInfo.GetVersionInfo(exe);
                    Version = string.Format("{0}.{1}.{2}.{3}", version.FileMajorPart, version.FileMinorPart, version.FileBuildPart, version.FilePrivatePart);
                    // Platform is decided by inspecting the executable itself, not by the registry
                    // view that was read.
                    Platform = WorkSiteUtil.IsExe64Bit(exe) ? Bitness.x64 : Bitness.x86;
                }
            }

            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                // When the product folder is newly created, both the shared "WorkSite Indexer"
                // parent and the product folder are recorded. As a result, the parent is added
                // once for each indexer product whose folder this step creates.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer"));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name));
                }
            }
            else
            {
                // On a miss, InstallPath and Version are reset to empty, while Platform keeps its
                // previous value.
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
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite SyncTool settings", _settings.IsVerbose);

            var logInfoList = new List<LogInfo>();

            // Every .cfg file under the install folder, including those in subfolders, is
            // collected into "conf".
            logInfoList.Add(new LogInfo
            {
                Message = "WorkSite SyncTool Config",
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
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite SyncTool Logs", _settings.IsVerbose);

            var logInfoList = new List<LogInfo>();
            // The log folder comes from GetIniFileString, using "Logging" and "LogDirectory" in
            // "WorkSite SyncTool.cfg" inside the install folder.
            var logLocation = FileUtil.GetIniFileString(Path.Combine(InstallPath,"WorkSite SyncTool.cfg"),"Logging","LogDirectory");

            // A relative setting is resolved against the install folder. For example, "logs" with
            // InstallPath "C:\Svc" becomes "C:\Svc\logs", while a rooted "D:\Logs" is kept as
            // given.
            if (!Path.IsPathRooted(logLocation))
            {
                logLocation = Path.Combine(InstallPath, logLocation);
            }

            logInfoList.Add(new LogInfo
            {
                Message = "WorkSite SyncTool Logs",
                Type = LogType.Folder,
                Location = logLocation,
                FolderName = Path.Combine("WorkSite Indexer", Name, "logs"),
                LogName = "*.log",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            // Archived .zip files are searched in every subfolder, whereas .log files are taken
            // only from the top folder. Both go to the same "logs" destination.
            logInfoList.Add(new LogInfo
            {
                Message = "WorkSite SyncTool Archived Logs",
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
            WorkSiteUtil.PrintLine("\t\tChecking WorkSite SyncTool Prerequisites", _settings.IsVerbose);

            // The VC++ 2005 SP1 and 2010 checks for the matching bitness run. Any other Platform
            // value skips them, yet the summary is still written.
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
            WorkSiteUtil.PrintLine("\t\tCapturing WorkSite SyncTool File Information", _settings.IsVerbose);
            // The base implementation runs first with the same runHash flag, and FileSummary.txt
            // is written and recorded after it returns.
            base.GetFileInformation(runHash);

            WorkSiteUtil.WriteFileSummary(this,Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "FileSummary.txt"));
        }

        public override void RunHealthCheck()
        {

        }
    }
}
