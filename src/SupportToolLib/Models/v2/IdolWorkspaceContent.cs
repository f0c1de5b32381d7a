/*
 * Detects the WorkSite Workspace Content service from the ImagePath in its services key. When the
 * service is present, its .cfg files, current and archived logs, prerequisite results and file
 * details are copied or written under "WorkSite Indexer\<Name>" in the support path.
 * CheckInstallation has to come first: the config and log searches start from the InstallPath it
 * sets, the prerequisite branch follows its Platform, and the summary files go into the folder it
 * creates. Each produced path is added to the shared Settings lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SupportTool;
using SupportTool.Framework;
using SupportTool.Models;

namespace SupportToolLib.Models.v2
{
    public class IdolWorkspaceContent : Server, IProduct
    {
        /// <summary>
        /// NonSerialized leaves the settings object out of serialized state. It is null after the
        /// parameterless constructor, so the methods that read it throw NullReferenceException on
        /// such an instance.
        /// </summary>
        [NonSerialized]
        private readonly Settings _settings;

        public IdolWorkspaceContent()
        {
            Name = "WorkSite Workspace Content";
        }

        public IdolWorkspaceContent(Settings settings)
        {
            _settings = settings;
            Name = "WorkSite Workspace Content";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for WorkSite Workspace Content: ", _settings.IsVerbose);

            // Only the 64-bit registry view is read. A missing, empty or whitespace ImagePath
            // leads straight to the not-found branch.
            if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\WorkSite Workspace Content", "ImagePath", Microsoft.Win32.RegistryView.Registry64)))
            {
                var exe = RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\WorkSite Workspace Content", "ImagePath", Microsoft.Win32.RegistryView.Registry64);
                // The converted path must name an existing file. Otherwise IsInstalled is not set
                // here, and the install is reported as not found.
                exe = WorkSiteUtil.GetFilePathFromServiceImagePath(exe);

                if (File.Exists(exe))
                {
                    InstallPath = Path.GetDirectoryName(exe);
                    IsInstalled = true;
                    var version = System.Diagnostics.FileVersionInfo.GetVersionInfo(exe);
                    Version = string.Format("{0}.{1}.{2}.{3}", version.FileMajorPart, version.FileMinorPart, version.FileBuildPart, version.FilePrivatePart);
                    // The bitness is taken from the executable rather than from the registry view.
                    Platform = WorkSiteUtil.IsExe64Bit(exe) ? Bitness.x64 : Bitness.x86;
                }
            }

            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                // The shared "WorkSite Indexer" parent and the product folder are both recorded
                // whenever this call creates the product folder.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer"));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name));
                }
            }
            else
            {
                // InstallPath and Version are blanked on a miss, and Platform keeps whatever value
                // it already had.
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
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite Workspace Content settings", _settings.IsVerbose);

            var logInfoList = new List<LogInfo>();

            // .cfg files are gathered from the install folder and every folder below it into
            // "conf".
            logInfoList.Add(new LogInfo
            {
                Message = "WorkSite Workspace Content Config",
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
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite Workspace Content Logs", _settings.IsVerbose);

            var logInfoList = new List<LogInfo>();
            // Get Log File Location
            var logLocation = FileUtil.GetIniFileString(Path.Combine(InstallPath,"WorkSite Workspace Content.cfg"),"Logging","LogDirectory");

            // A relative LogDirectory from "WorkSite Workspace Content.cfg" is resolved under
            // InstallPath. For example, "logs" under "C:\WC" gives "C:\WC\logs", while a rooted
            // path is kept.
            if (!Path.IsPathRooted(logLocation))
            {
                logLocation = Path.Combine(InstallPath, logLocation);
            }

            // This entry and the archive entry share the "logs" destination. .log files come from
            // the top folder only, and .zip files come from all subfolders.
            logInfoList.Add(new LogInfo
            {
                Message = "WorkSite Workspace Content Logs",
                Type = LogType.Folder,
                Location = logLocation,
                FolderName = Path.Combine("WorkSite Indexer", Name, "logs"),
                LogName = "*.log",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            logInfoList.Add(new LogInfo
            {
                Message = "WorkSite Workspace Content Archived Logs",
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
            WorkSiteUtil.PrintLine("\t\tChecking WorkSite Workspace Content Prerequisites", _settings.IsVerbose);

            // The 2005 SP1 and 2010 VC++ checks for the detected bitness run. Any other Platform
            // skips both, while the summary file is still written and added to filesCopied.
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
            WorkSiteUtil.PrintLine("\t\tCapturing WorkSite Workspace Content File Information", _settings.IsVerbose);
            // The base implementation runs with the same runHash flag first, and FileSummary.txt
            // for this product is written and recorded afterwards.
            base.GetFileInformation(runHash);

            WorkSiteUtil.WriteFileSummary(this,Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "FileSummary.txt"));
        }

        public override void RunHealthCheck()
        {

        }
    }
}
