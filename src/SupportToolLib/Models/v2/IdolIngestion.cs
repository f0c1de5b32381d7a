/*
 * Locates the Ingestion Server Windows service by reading the ImagePath of its service key in the
 * 64-bit registry view. From the executable that path names, it captures the install folder, the
 * file version and whether the binary is 64-bit. Those values drive the later steps, which gather
 * config files, logs, prerequisite results and a file summary into "WorkSite Indexer\<Name>" under
 * the support path. The paths written or created are added to the settings' filesCopied and
 * directoryCreated lists. CheckInstallation must come before the other steps, since they read the
 * InstallPath and Platform it fills in.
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
    /// Name is the same in both constructors and forms the per-product output folder, so changing
    /// it moves every file this class writes.
    /// </summary>
    public class IdolIngestion:Server,IProduct
    {
        [NonSerialized]  private readonly Settings _settings;

        /// <summary>
        /// Only Name is set here; the working methods all read _settings, so an instance meant to
        /// run checks has to come from the Settings constructor.
        /// </summary>
        public IdolIngestion()
        {
            Name = "WorkSite Ingestion Server";
        }

        public IdolIngestion(Settings settings)
        {
            _settings = settings;
            Name = "WorkSite Ingestion Server";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for WorkSite Ingestion Server: ", _settings.IsVerbose);

            //Checking to see if the File path is in the Registry-Services
            if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\WorkSite Ingestion Server", "ImagePath",
                Microsoft.Win32.RegistryView.Registry64)))
            {
                // The service's ImagePath is known to be non-blank at this point;
                // GetFilePathFromServiceImagePath turns it into a plain executable path.
                var fileName = RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\WorkSite Ingestion Server", "ImagePath",
                Microsoft.Win32.RegistryView.Registry64);

                fileName = WorkSiteUtil.GetFilePathFromServiceImagePath(fileName);
                
                // A missing executable skips every assignment below, and the IsInstalled test that
                // follows decides the outcome.
                if (File.Exists(fileName))
                {
                    InstallPath = Path.GetDirectoryName(fileName);
                    IsInstalled = true;
                    var info = FileVersionInfo.GetVersionInfo(fileName);
                    Version = $"{info.FileMajorPart}.{info.FileMinorPart}.{info.FileBuildPart}.{info.FilePrivatePart}";
                    Platform = WorkSiteUtil.IsExe64Bit(fileName) ? Bitness.x64 : Bitness.x86;
                }
            }
            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);

                // Both the product folder and its "WorkSite Indexer" parent are logged in
                // directoryCreated, but only on the run that actually creates the product folder.
                if (Directory.Exists(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name)) == false)
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer"));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name));
                }

            }
            else
            {
                // The empty InstallPath and Version mark the product as absent for the later
                // steps.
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
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite Ingestion Server settings", _settings.IsVerbose);
            var files = new List<LogInfo>();
            // A single entry covers every *.cfg file at any depth under the install folder,
            // directed to the product's conf folder.
            files.Add(new LogInfo
            {
                Message = "WorkSite Ingestion Config",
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
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite Ingestion Server Logs",_settings.IsVerbose);
            var files = new List<LogInfo>();
            // Takes the log location from the LogDirectory key in the [Logging] section of the
            // service's .cfg file, which sits in the install folder.
            var directory = FileUtil.GetIniFileString(Path.Combine(InstallPath, "WorkSite Ingestion Server.cfg"), "Logging", "LogDirectory");
            // Relative values are joined to the install folder, e.g. "logs" becomes
            // <InstallPath>\logs; rooted values are used unchanged.
            if (!Path.IsPathRooted(directory))
            {
                directory = Path.Combine(InstallPath, directory);
            }
            // Live *.log files are gathered from the top level only, while the *.zip entry below
            // searches every subfolder; both share one logs target.
            files.Add(new LogInfo
            {
                Message = "WorkSite Ingestion Server Logs",
                Type = LogType.Folder,
                Location = directory,
                FolderName = Path.Combine("WorkSite Indexer",Name,"logs"),
                LogName = "*.log",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            files.Add(new LogInfo
            {
                Message = "WorkSite Ingestion Server Archived Logs",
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
            WorkSiteUtil.PrintLine("\t\tChecking WorkSite Ingestion Server Prerequisites", _settings.IsVerbose);
            // The x86 and x64 cases each run the 2005 SP1 and 2010 C++ runtime checks for that
            // architecture; any other Platform value runs neither.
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

            // Written into the product folder that CheckInstallation creates, then recorded in
            // filesCopied with the other outputs.
            WorkSiteUtil.WriteMissingPrerequisiteSummary(this,
                Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "MissingPrereqSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name,
                "MissingPrereqSummary.txt"));
        }

        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing WorkSite Ingestion Server File Information", _settings.IsVerbose);
            // runHash goes unchanged to the base implementation; this class only adds
            // FileSummary.txt and records its path.
            base.GetFileInformation(runHash);
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "FileSummary.txt"));
        }
        
        public override void RunHealthCheck()
        {
        }
    }
}
