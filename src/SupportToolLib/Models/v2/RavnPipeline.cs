/*
 * Detects the pipeline service on this machine and copies its configuration, logs, registry keys
 * and a file summary into a per-product folder under the support path. CheckInstallation finds the
 * install from the service's ImagePath registry value, reads the version from serverconfig.xml and
 * creates SupportPath\Name. It must run before the gathering methods, which build their paths from
 * the InstallPath, Name and Platform it sets. GetConfiguration and GetLogs describe source folders
 * and file patterns as LogInfo entries and hand the list to the inherited GetLogInfo. Each output
 * file or folder is appended to the shared filesCopied and directoryCreated lists on the Settings
 * instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using SupportTool;
using SupportTool.Models;

namespace SupportToolLib.Models.v2
{
    /// <summary>
    /// The antivirus, prerequisite and health checks are empty overrides, so for this product only
    /// installation, configuration, logs, registry and file information produce any work.
    /// </summary>
    public class RavnPipeline : Server, IProduct
    {
        /// <summary>
        /// Supplies verbosity, the support output root and the shared filesCopied and
        /// directoryCreated lists; NonSerialized keeps it out of serializers that honour the
        /// attribute.
        /// </summary>
        [NonSerialized] private readonly Settings _settings;

        /// <summary>
        /// Sets only Name and leaves _settings null, so every check and gather method here, all of
        /// which read _settings, needs an instance made with the Settings constructor.
        /// </summary>
        public RavnPipeline()
        {
            Name = "Ravn Pipeline";
        }

        /// <summary>
        /// Name is also the folder under SupportPath that every output path below is built from.
        /// </summary>
        public RavnPipeline(Settings settings)
        {
            _settings = settings;
            Name = "Ravn Pipeline";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for Ravn Pipeline: ", _settings.IsVerbose);
            // Reads the service's ImagePath from the 64-bit registry view; a missing or blank
            // value skips detection and falls to the not-found branch unless IsInstalled was
            // already true.
            if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(
                @"SYSTEM\CurrentControlSet\Services\ravn-pipeline", "ImagePath", RegistryView.Registry64)))
            {
                var imagePath = RegKeyUtil.GetLocalMachineString(
                    @"SYSTEM\CurrentControlSet\Services\ravn-pipeline", "ImagePath", RegistryView.Registry64);
                // Turns the raw ImagePath into a file path; the File.Exists test below must pass
                // before any state is set.
                imagePath = WorkSiteUtil.GetFilePathFromServiceImagePath(imagePath);
                // Example: an executable at C:\Svc\bin\run.exe has the directory C:\Svc\bin, whose
                // parent C:\Svc becomes InstallPath, the root every gathered path below is
                // combined with.
                if (File.Exists(imagePath))
                {
                    // only take it a directory up, otherwise we will capture the bin directory
                    InstallPath = Directory.GetParent(Path.GetDirectoryName(imagePath)).ToString();
                    IsInstalled = true;
                    // The version comes from /root/version in serverconfig.xml under InstallPath,
                    // and is empty when that file is missing.
                    Version = GetVersion(InstallPath + @"\ravn-pipeline\conf\serverconfig.xml");
                    // Platform is fixed to x64 here, which makes GetRegistry read the 64-bit HKLM
                    // view.
                    Platform = Bitness.x64;
                }
            }

            // The test reads the property, not a local, so a value left true by an earlier call
            // also counts as found.
            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                // The support folder is created and recorded in directoryCreated only when this
                // call made it, so repeated checks add no duplicate entry.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, Name)))
                {
                    // we should only create the directory if we found something
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name));
                }
            }
            else
            {
                // Clearing InstallPath and Version leaves a known empty state when the service or
                // its executable isn't found.
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
                InstallPath = string.Empty;
                IsInstalled = false;
                Version = string.Empty;
            }
        }

        /// <summary>
        /// Returns an empty string for a blank path, a missing file or a missing version node. Any
        /// load or parse failure is thrown.
        /// </summary>
        private string GetVersion(string path)
        {
            // The blank check short-circuits, so File.Exists and Load never see an empty path.
            if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
            {
                // Setting XmlResolver to null stops Load from resolving external DTDs or entities
                // the file refers to.
                var doc = new XmlDocument {XmlResolver = null};
                doc.Load(path);
                var version = doc.SelectSingleNode("/root/version");
                if (version == null) return string.Empty;
                // InnerText joins all descendant text, so a version node with child elements
                // returns their text run together.
                return version.InnerText;
            }
            return string.Empty;
        }

        public override void AntiVirusExclusionCheck()
        {
        }

        /// <summary>
        /// Four top-directory entries: serverconfig.xml and the jobs XML files from the conf tree,
        /// and two named files from etc, each copied to a matching subfolder under Name.
        /// </summary>
        public override void GetConfiguration()
        {
            WorkSiteUtil.PrintLine("\t\tGathering Ravn Pipeline settings", _settings.IsVerbose);
            var logInfos = new List<LogInfo>();
            logInfos.Add(new LogInfo
            {
                Message = "Ravn Pipeline",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, @"ravn-pipeline\conf\"),
                FolderName = Path.Combine(Name, "conf"),
                LogName = "serverconfig.xml",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // The wildcard takes every .xml file directly in conf\jobs and copies it to
            // Name\conf\jobs.
            logInfos.Add(new LogInfo
            {
                Message = "Ravn Pipeline",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, @"ravn-pipeline\conf\jobs\"),
                FolderName = Path.Combine(Name, @"conf\jobs"),
                LogName = "*.xml",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // The two etc entries share source and destination and differ only by file name.
            logInfos.Add(new LogInfo
            {
                Message = "Ravn Pipeline",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, @"etc\"),
                FolderName = Path.Combine(Name, "etc"),
                LogName = "org.ops4j.pax.logging.cfg",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            logInfos.Add(new LogInfo
            {
                Message = "Ravn Pipeline",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, @"etc\"),
                FolderName = Path.Combine(Name, @"etc"),
                LogName = "ravn-pipeline-wrapper.conf",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // Passes the entries together with the support root and the shared filesCopied and
            // directoryCreated lists to the inherited GetLogInfo.
            GetLogInfo(logInfos, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering Ravn Pipeline Logs", _settings.IsVerbose);
            var logInfos = new List<LogInfo>();
            // wrapper.log is taken straight from InstallPath into the top of the product folder.
            logInfos.Add(new LogInfo
            {
                Message = "Ravn Pipeline",
                Type = LogType.Folder,
                Location = InstallPath,
                FolderName = Name,
                LogName = "wrapper.log",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // A missing logs\jobs folder, as before any job has run, gives no job folders.
            var jobsFolder = Path.Combine(InstallPath, @"ravn-pipeline\logs\jobs\");
            // Directory.GetDirectories throws DirectoryNotFoundException for a missing path, so
            // the Exists test substitutes an empty array; each subfolder found becomes its own
            // entry.
            var directories = Directory.Exists(jobsFolder) ? Directory.GetDirectories(jobsFolder) : new string[0];
            foreach (var directory in directories)
            {
                // Example: a job folder logs\jobs\nightly is copied with all its subfolders to
                // Name\logs\nightly; the jobs level is dropped from the destination.
                logInfos.Add(new LogInfo
                {
                    Message = "Ravn Pipeline",
                    Type = LogType.Folder,
                    Location = directory,
                    FolderName = Path.Combine(Name, "logs", Path.GetFileName(directory)),
                    LogName = "*.*",
                    DisplayMessage = false,
                    SearchOption = SearchOption.AllDirectories
                });
            }

            // The source is data\log but the destination is data\logs; the *.log* pattern also
            // matches rolled names such as app.log.1.
            logInfos.Add(new LogInfo
            {
                Message = "Ravn Pipeline",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, "data\\log\\"),
                FolderName = Path.Combine(Name, "data", "logs"),
                LogName = "*.log*",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // Server logs land beside the per-job folders under Name\logs.
            logInfos.Add(new LogInfo
            {
                Message = "Ravn Pipeline Server logs",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, @"ravn-pipeline\logs\server\"),
                FolderName = Path.Combine(Name, "logs", "server"),
                LogName = "*.log*",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            // The data and logs parents of the destinations above are added to directoryCreated
            // before GetLogInfo runs.
            _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, "data"));
            _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, "logs"));

            GetLogInfo(logInfos, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetRegistry()
        {
            WorkSiteUtil.PrintLine("\t\tCapturing Ravn Pipeline Registry Information", _settings.IsVerbose);
            // Only a successful CheckInstallation sets Platform to x64; any other value selects
            // the 32-bit view.
            var view = Platform == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;

            // The HKCU subkeys are read without a view argument, unlike the HKLM read, which uses
            // the view chosen above.
            CurrentUserRegistry = RegKeyUtil.GetCurrentUserSubKeys(@"SOFTWARE\RAVN\RAVN Pipeline");
            LocalMachineRegistry = RegKeyUtil.GetLocalMachineSubKeys(@"SOFTWARE\RAVN\RAVN Pipeline", view);

            WorkSiteUtil.RegistryExport(CurrentUserRegistry,
                Path.Combine(_settings.SupportPath, Name, "HKCU.txt"), Environment.Is64BitOperatingSystem, false);
            // Each export path is added to filesCopied right after its export call.
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKCU.txt"));

            WorkSiteUtil.RegistryExport(LocalMachineRegistry,
                Path.Combine(_settings.SupportPath, Name, "HKLM.txt"), Environment.Is64BitOperatingSystem, true);
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKLM.txt"));
        }

        public override void CheckPrerequisites()
        {
        }

        public override void GetFileInformation(bool runHash)
        {
            // The inherited file scan runs first, then FileSummary.txt is written from this object
            // and recorded in filesCopied.
            WorkSiteUtil.PrintLine("\t\tCapturing Ravn Pipeline File Information", _settings.IsVerbose);
            // now run regular plugin file information
            base.GetFileInformation(runHash);

            // after this is done, write our file summary
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
        }

        public override void RunHealthCheck()
        {
        }
    }
}
