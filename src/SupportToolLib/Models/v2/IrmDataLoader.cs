/*
 * Detects the IRM Data Loader by finding IRMDataLoader.exe in a fixed Records Manager folder under
 * Program Files (x86), then gathers its config, user settings and three kinds of log into
 * SupportPath\Name. CheckInstallation sets InstallPath, Version, Platform and IsInstalled and
 * creates the output folder. GetConfiguration then reads InstallPath, and GetLogs and
 * GetFileInformation write beneath that folder. Each collecting method builds LogInfo entries and
 * passes them, together with the settings' shared filesCopied and directoryCreated lists, to the
 * inherited GetLogInfo.
 */
using Microsoft.Win32;
using SupportTool;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using SupportToolLib.Models.v2;

namespace SupportToolLib.Models.v2
{
    public class IrmDataLoader : Server, IProduct
    {
        /// <summary>
        /// Holds the output root, verbosity and shared tracking lists. It is readonly, assigned
        /// only by the settings constructor, and excluded from binary serialization by
        /// [NonSerialized].
        /// </summary>
        [NonSerialized]
        private readonly SupportTool.Models.Settings _settings;
        /// <summary>
        /// Leaves _settings null. All the non-empty methods below dereference it, so they require
        /// the settings constructor.
        /// </summary>
        public IrmDataLoader()
        {
            this.Name = "IRM Data Loader";
        }
        public IrmDataLoader(SupportTool.Models.Settings settings)
        {
            _settings = settings;
            this.Name = "IRM Data Loader";
        }

        /// <summary>
        /// The install folder must exist and contain IRMDataLoader.exe; only then are InstallPath,
        /// IsInstalled, Version and Platform (always x86 here) assigned.
        /// </summary>
        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for IRM Data Loader: ", _settings.IsVerbose);

            if (Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "iManage", "Records Manager", "Data Loader")))
            {
                string workSiteLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "iManage", "Records Manager", "Data Loader");
                string workSiteExe = Path.Combine(workSiteLocation, "IRMDataLoader.exe");

                if (File.Exists(workSiteExe))
                {
                    this.InstallPath = workSiteLocation;
                    this.IsInstalled = true;
                    FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(workSiteExe);
                    this.Version = fileVersion.ProductVersion;
                    this.Platform = Bitness.x86;
                }
            }

            // The probe only sets IsInstalled to true and never clears it first, so a true value
            // held before this call also takes this branch.
            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);

                // Records the output folder in directoryCreated only if this call had to create
                // it.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name));
                }
            }
            else
            {
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
                // Leaves empty strings in InstallPath and Version for later steps. Platform is not
                // touched.
                this.InstallPath = string.Empty;
                this.IsInstalled = false;
                this.Version = string.Empty;
            }
        }

        /// <summary>
        /// Does nothing, as do GetRegistry, CheckPrerequisites and RunHealthCheck below.
        /// </summary>
        public override void AntiVirusExclusionCheck()
        {
        }

        public override void GetConfiguration()
        {
            WorkSiteUtil.PrintLine("\t\tGathering IRM Data Loader settings", _settings.IsVerbose);

            List<LogInfo> log = new List<LogInfo>();

            // Top-level *.config files from the install folder go straight into SupportPath\Name.
            log.Add(new LogInfo { Message = "IRM Data Loader config", Type = LogType.Folder, Location = this.InstallPath, FolderName = Name, LogName = "*.config", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });
            log.Add(new LogInfo { Message = "IRM Data Loader user settings", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "imanage", "recordsmanager"), FolderName = Path.Combine(Name, "AppData"), LogName = "*.xml", DisplayMessage = false, SearchOption = System.IO.SearchOption.TopDirectoryOnly });
            log.Add(new LogInfo { Message = "IRM Data Loader user settings", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "imanage", "recordsmanager"), FolderName = Path.Combine(Name, "AppData"), LogName = "*.config", DisplayMessage = false, SearchOption = System.IO.SearchOption.TopDirectoryOnly });

            // GetLogInfo receives the same list instances as every other product, so whatever it
            // adds is shared across them.
            GetLogInfo(log, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering IRM Data Loader Logs", _settings.IsVerbose);
            List<LogInfo> log = new List<LogInfo>();
            // All three log entries read the top level of %APPDATA%\imanage\recordsmanager\logs
            // into Name\AppData\logs. The trailing * also matches suffixed names such as
            // DataLoaderResults.log.txt.2.
            log.Add(new LogInfo { Message = "IRM Data Loader logs", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "imanage", "recordsmanager", "logs"), FolderName = Path.Combine(Name, "AppData", "logs"), LogName = "DataLoaderResults.log.txt*", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });
            log.Add(new LogInfo { Message = "IRM Data Loader debug logs", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "imanage", "recordsmanager", "logs"), FolderName = Path.Combine(Name, "AppData", "logs"), LogName = "DataLoaderDebug.log.txt*", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });
            log.Add(new LogInfo { Message = "IRM Data Loader WOMDotNet logs", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "imanage", "recordsmanager", "logs"), FolderName = Path.Combine(Name, "AppData", "logs"), LogName = "IRMDataLoader.exe-WOMDotNet.log.txt*", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });
            // Adds Name\AppData to directoryCreated unconditionally, before GetLogInfo runs.
            _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, "AppData"));

            GetLogInfo(log, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetRegistry()
        {
        }

        public override void CheckPrerequisites()
        {
        }

        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing IRM Data Loader File Information", _settings.IsVerbose);
            // Runs the base file-information step first so any state it leaves on this object is
            // present when WriteFileSummary reads this.
            base.GetFileInformation(runHash);
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
            // FileSummary.txt is written directly, not through GetLogInfo, so it is added to
            // filesCopied by hand.
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
        }

        public override void RunHealthCheck()
        {
        }
    }
}
