/*
 * Detects a ZooKeeper Windows service registered as zookeeper and collects its conf files, logs,
 * registry keys and a file summary into SupportPath\Name. CheckInstallation must run first. It
 * sets InstallPath and Platform, reads Version from build.xml through GetVersion, and creates the
 * per-product support folder that the later methods write into. Files and folders created along
 * the way go into the shared Settings lists filesCopied and directoryCreated. Because these
 * methods read _settings, the instance has to come from the Settings constructor.
 */
using Microsoft.Win32;
using SupportToolLib;
using System;
using System.IO;
using System.Xml;
using SupportTool;
using SupportTool.Models;

namespace SupportToolLib.Models.v2
{
    public class RavnZookeeper : Server, IProduct
    {
        /// <summary>
        /// Excluded from serialization and set only by the Settings constructor.
        /// </summary>
        [NonSerialized]
        private readonly Settings _settings;

        public RavnZookeeper()
        {
            Name = "Ravn Zookeeper";
        }

        public RavnZookeeper(Settings settings)
        {
            this._settings = settings;
            Name = "Ravn Zookeeper";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for Ravn Zookeeper: ", _settings.IsVerbose);
            // Only the 64-bit view of the zookeeper service key is queried; a missing or blank
            // ImagePath means not installed.
            if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\zookeeper", "ImagePath", RegistryView.Registry64)))
            {
                string filePath = RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\zookeeper", "ImagePath", RegistryView.Registry64);
                filePath = WorkSiteUtil.GetFilePathFromServiceImagePath(filePath);
                if (File.Exists(filePath))
                {
                    // InstallPath is two levels above the executable, e.g. C:\zk\bin\zkServer.exe
                    // yields C:\zk, the root from which build.xml and conf are read.
                    InstallPath = Directory.GetParent(Path.GetDirectoryName(filePath)).ToString();
                    IsInstalled = true;
                    // Version comes from build.xml at the install root rather than from a jar
                    // name; an absent file yields an empty version.
                    Version = GetVersion(InstallPath + "\\build.xml");
                    Platform = Bitness.x64;
                }
            }
            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                // Later methods write HKCU.txt, HKLM.txt and FileSummary.txt here; the folder is
                // recorded in directoryCreated only when this call creates it.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name));
                }
            }
            else
            {
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
                // Clears detection results so a product that was not found carries no path or
                // version.
                InstallPath = string.Empty;
                IsInstalled = false;
                Version = string.Empty;
            }
        }

        /// <summary>
        /// Returns the value attribute of the project root's property named version, e.g.
        /// &lt;property name="version" value="3.4.14"/&gt; gives 3.4.14. An empty path, a missing
        /// file or no such property gives an empty string, and a malformed file makes Load throw
        /// into CheckInstallation.
        /// </summary>
        private string GetVersion(string path)
        {
            if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
            {
                // A null XmlResolver stops Load from fetching external DTDs or entities referenced
                // by the file.
                XmlDocument xlmDoc = new XmlDocument { XmlResolver = null };
                xlmDoc.Load(path);
                XmlNode xmlNode = xlmDoc.SelectSingleNode("/project/property[@name='version']");
                if (xmlNode == null)
                {
                    return string.Empty;
                }
                return xmlNode.Attributes["value"].Value;
            }

            return string.Empty;
        }

        public override void AntiVirusExclusionCheck()
        {
            return;
        }

        public override void GetConfiguration()
        {
            WorkSiteUtil.PrintLine("\t\tGathering Ravn Zookeeper settings", _settings.IsVerbose);

            var list = new System.Collections.Generic.List<LogInfo>();

            //Zookeeper file
            list.Add(new LogInfo { Message = "Ravn Zookeeper Conf", Type = LogType.Folder, Location = Path.Combine(InstallPath, "conf"), FolderName = Path.Combine(Name, "conf"), LogName = "zoo.cfg", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });
            list.Add(new LogInfo { Message = "Ravn Zookeeper Java Environment", Type = LogType.Folder, Location = Path.Combine(InstallPath, "conf"), FolderName = Path.Combine(Name, "conf"), LogName = "java.env", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });

            GetLogInfo(list, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering Ravn Zookeeper Logs", _settings.IsVerbose);

            var list = new System.Collections.Generic.List<LogInfo>();

            // The *.log* pattern takes current and rotated files from the logs folder, not its
            // subfolders.
            list.Add(new LogInfo { Message = "Ravn Zookeeper", Type = LogType.Folder, Location = Path.Combine(InstallPath, "logs"), FolderName = Path.Combine(Name, "logs"), LogName = "*.log*", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });

            GetLogInfo(list, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetRegistry()
        {
            WorkSiteUtil.PrintLine("\t\tCapturing Ravn Zookeeper Registry Information", _settings.IsVerbose);

            // CheckInstallation sets Platform to x64 when it finds the service; any other Platform
            // value selects the 32-bit view.
            RegistryView view = Platform == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;

            CurrentUserRegistry = RegKeyUtil.GetCurrentUserSubKeys(@"SOFTWARE\RAVN\ravn-zookeeper");
            LocalMachineRegistry = RegKeyUtil.GetLocalMachineSubKeys(@"SOFTWARE\RAVN\ravn-zookeeper", view);

            // Both exports go into the folder created by CheckInstallation and are added to
            // filesCopied once written.
            WorkSiteUtil.RegistryExport(CurrentUserRegistry, Path.Combine(_settings.SupportPath, Name, "HKCU.txt"), Environment.Is64BitOperatingSystem, false);
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKCU.txt"));
            WorkSiteUtil.RegistryExport(LocalMachineRegistry, Path.Combine(_settings.SupportPath, Name, "HKLM.txt"), Environment.Is64BitOperatingSystem, true);
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKLM.txt"));
        }

        public override void CheckPrerequisites()
        {
            return;
        }

        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing Ravn Zookeeper File Information", _settings.IsVerbose);
            
            // The base implementation runs before the summary is written from this instance.
            base.GetFileInformation(runHash);
            
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
        }

        public override void RunHealthCheck()
        {
            return;
        }
    }
}
