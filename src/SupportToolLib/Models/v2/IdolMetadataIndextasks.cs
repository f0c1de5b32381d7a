/*
 * Finds the Metadata IndexTasks Windows service by reading the ImagePath value of its service key
 * in the 64-bit registry view. When that path names an existing file, it stores the install
 * folder, the four-part file version and the binary's bitness. Those values drive the gathering
 * steps, which collect config files, logs, a missing-prerequisite summary and a file summary into
 * "WorkSite Indexer\<Name>" under the support path. Every output is recorded in the settings'
 * filesCopied or directoryCreated lists. CheckInstallation must run first, since the other steps
 * read InstallPath and Platform.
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
    /// Both constructors assign the same Name, which becomes the output folder name, so changing it
    /// relocates every file written here.
    /// </summary>
    public class IdolMetadataIndextasks : Server, IProduct
    {
        /// <summary>
        /// Kept out of serialization by NonSerialized; holds the verbosity flag, support path and
        /// tracking lists the working methods rely on.
        /// </summary>
        [NonSerialized] private readonly Settings _settings;

        public IdolMetadataIndextasks()
        {
            Name = "WorkSite Metadata IndexTasks";
        }

        public IdolMetadataIndextasks(Settings settings)
        {
            _settings = settings;
            Name = "WorkSite Metadata IndexTasks";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for WorkSite Metadata IndexTasks: ", _settings.IsVerbose);

            //Checking to see if the File path is in the Registry-Services
            if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\WorkSite Metadata IndexTasks", "ImagePath",
                Microsoft.Win32.RegistryView.Registry64)))
            {
                // Runs only after a non-blank ImagePath has been found; the value is fetched again
                // and stripped to an executable path.
                var fileName = RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\WorkSite Metadata IndexTasks", "ImagePath",
                Microsoft.Win32.RegistryView.Registry64);

                fileName = WorkSiteUtil.GetFilePathFromServiceImagePath(fileName);

                // Install details are stored only when this file exists; otherwise the IsInstalled
                // test below picks the branch from its existing value.
                if (File.Exists(fileName))
                {
                    InstallPath = Path.GetDirectoryName(fileName);
                    IsInstalled = true;
                    var info = FileVersionInfo.GetVersionInfo(fileName);
                    Version = $"{info.FileMajorPart}.{info.FileMinorPart}.{info.FileBuildPart}.{info.FilePrivatePart}";
                    // x64 when IsExe64Bit reports true and x86 otherwise; this value selects the
                    // runtime checks in CheckPrerequisites.
                    Platform = WorkSiteUtil.IsExe64Bit(fileName) ? Bitness.x64 : Bitness.x86;
                }
            }
            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);

                // The parent and product folders are added to directoryCreated only on the run
                // that creates the product folder, which prevents duplicate entries on later runs.
                if (Directory.Exists(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name)) == false) {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer"));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name));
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

        public override void AntiVirusExclusionCheck()
        {
        }

        public override void GetConfiguration()
        {
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite Metadata IndexTasks settings", _settings.IsVerbose);
            var files = new List<LogInfo>();
            // Gathers every *.cfg file at any depth under the install folder into the product's
            // conf folder.
            files.Add(new LogInfo
            {
                Message = "WorkSite Metadata Indextasks Config",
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
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite Metadata IndexTasks Logs", _settings.IsVerbose);
            var files = new List<LogInfo>();
            // Reads LogDirectory from the [Logging] section of the .cfg file named here, which
            // sits in the install folder.
            var directory = FileUtil.GetIniFileString(Path.Combine(InstallPath, "WorkSite Metadata Indextasks.cfg"), "Logging", "LogDirectory");
            // A relative entry is joined to the install folder, e.g. "logs" becomes
            // <InstallPath>\logs; a rooted one such as D:\Logs is kept.
            if (!Path.IsPathRooted(directory))
            {
                directory = Path.Combine(InstallPath, directory);
            }
            files.Add(new LogInfo
            {
                Message = "WorkSite Metadata Indextasks Logs",
                Type = LogType.Folder,
                Location = directory,
                FolderName = Path.Combine("WorkSite Indexer", Name, "logs"),
                LogName = "*.log",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // Archives are searched in every subfolder, while the live *.log entry above covers
            // only the top level; both write to the same logs folder.
            files.Add(new LogInfo
            {
                Message = "WorkSite Metadata Indextasks Archived Logs",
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
            WorkSiteUtil.PrintLine("\t\tChecking WorkSite Metadata IndexTasks Prerequisites", _settings.IsVerbose);
            // Runs the 2005 SP1 and 2010 C++ runtime checks for the detected architecture; if
            // Platform is neither x86 nor x64, no case matches and no check runs.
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

            // The summary lands in the product folder created during CheckInstallation and is then
            // logged in filesCopied.
            WorkSiteUtil.WriteMissingPrerequisiteSummary(this,
                Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "MissingPrereqSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name,
                "MissingPrereqSummary.txt"));
        }

        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing WorkSite Metadata IndexTasks File Information", _settings.IsVerbose);
            // runHash is forwarded untouched to the base implementation; this override contributes
            // only FileSummary.txt and its filesCopied entry.
            base.GetFileInformation(runHash);
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "FileSummary.txt"));
        }
        
        public override void RunHealthCheck()
        {
        }
    }
}
