using System;
using System.Collections.Generic;
using System.IO;
using SupportToolLib.Models.Common;
using SupportTool;
using SupportTool.Models;
using System.Xml;
using Microsoft.Win32;

namespace SupportToolLib.Models.v2
{
    /// <summary>
    /// Detects the Manage service and copies its properties and XML config, both log folders,
    /// registry keys and a file summary under the support path.
    /// </summary>
    public class RavnManage : Server, IProduct
    {
        /// <summary>
        /// Left null by the parameterless constructor, so every override that reads it needs the
        /// settings constructor.
        /// </summary>
        [NonSerialized] private readonly Settings _settings;

        /// <summary>
        /// Initializes a new instance of the <see cref="RavnManage" /> class.
        /// </summary>
        public RavnManage()
        {
            Name = "Ravn Manage";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RavnManage" /> class.
        /// </summary>
        /// <param name="settings">SupportToolSettings to use with the Product.</param>
        public RavnManage(Settings settings)
        {
            _settings = settings;                   // Set Settings
            Name = "Ravn Manage";
        }        

        /// <summary>
        /// Checks installation of Ravn Manage.
        /// </summary>
        public override void CheckInstallation()
        {
            // Check for Regsitry setting for the install location
            WorkSiteUtil.PrintStatus("Checking for Ravn Manage: ", _settings.IsVerbose);
            // An ImagePath that is null, empty or only whitespace counts as not installed.
            if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\ravn-manage", "ImagePath", RegistryView.Registry64)))
            {
                var RegistryImagePath = RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\ravn-manage", "ImagePath", RegistryView.Registry64);
                // Keeps only the executable path from an ImagePath that can hold quotes or
                // arguments.
                RegistryImagePath = WorkSiteUtil.GetFilePathFromServiceImagePath(RegistryImagePath);

                if (File.Exists(RegistryImagePath))
                {
                    var parentDir = Path.GetDirectoryName(RegistryImagePath);
                    // The install root is one level above the executable's folder, for example
                    // "C:\X\bin\svc.exe" gives "C:\X".
                    InstallPath = Directory.GetParent(parentDir).ToString();
                    IsInstalled = true;
                    // Empty when pom.xml is missing; throws if it is not valid XML, because the
                    // load is not guarded.
                    Version = GetVersion(InstallPath + @"\webapps\ravn-manage\META-INF\maven\com.ravn\ravn-manage-webapp\pom.xml");                
                    // Always 64-bit here, so GetRegistry reads the 64-bit registry view.
                    Platform = Bitness.x64;
                }
            }

            // Only an installed product gets a folder under the support path, and the later Get
            // methods write into that folder.
            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                if (!Directory.Exists(Path.Combine(_settings.SupportPath,Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath,Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath,Name));
                }

            }
            else
            {
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
                // Resetting these fields stops values from an earlier check from leading the later
                // steps into a stale install.
                InstallPath = string.Empty;
                IsInstalled = false;
                Version = string.Empty;
            }
        }

        /// <summary>
        /// Reads the parent version from a Maven POM. Gives an empty string for a blank path, a
        /// missing file or a missing node.
        /// </summary>
        private string GetVersion(string path)
        {
            if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
            {
                // With no resolver, external DTDs and entities in the file are not fetched.
                var xmlDoc = new XmlDocument { XmlResolver = null };
                xmlDoc.Load(path);
                // Matching by local name finds the node with or without the POM's default XML
                // namespace.
                XmlNode versionNode = xmlDoc.SelectSingleNode("/*[local-name()='project']/*[local-name()='parent']/*[local-name()='version']");
                if (versionNode == null)
                {
                    return string.Empty;
                }

                var apiVersion = versionNode.InnerText;
                return apiVersion;
            }
            return string.Empty;
        }

        /// <summary>
        /// Checks AntiVirus Exclusions for Appropriate Directories.
        /// </summary>
        public override void AntiVirusExclusionCheck()
        {

        }

        /// <summary>
        /// Documents the service configuration.
        /// </summary>
        public override void GetConfiguration()
        {
            // Get the Service Wrapper configuration
            // Get the Service configuration.
            WorkSiteUtil.PrintLine("\t\tGathering Ravn Manage settings", _settings.IsVerbose);
            
            // Properties and XML files from the same conf folder are copied into a single output
            // folder.
            var LogInfo = new List<LogInfo>
            {
                new LogInfo
                {
                    Message = "Ravn Manage",
                    Type = LogType.Folder,
                    Location = Path.Combine(InstallPath, "conf"),
                    FolderName = Path.Combine(Name, "conf"),
                    LogName = "*.properties",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                }               
            };
            LogInfo.Add(
                new LogInfo
                {
                    Message = "Ravn Manage",
                    Type = LogType.Folder,
                    Location = Path.Combine(InstallPath, "conf"),
                    FolderName = Path.Combine(Name, "conf"),
                    LogName = "*.xml",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });
            GetLogInfo(LogInfo, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        /// <summary>
        /// Collects the Support Log files for Manage.
        /// </summary>
        public override void GetLogs()
        {
            // Get the Log Files
            WorkSiteUtil.PrintLine("\t\tGathering Ravn Manage Logs", _settings.IsVerbose);
            var LogInfo = new List<LogInfo>
            {
                new LogInfo
                {
                    Message = "Ravn Manage",
                    Type = LogType.Folder,
                    Location = Path.Combine(InstallPath,"logs"),
                    FolderName = Path.Combine(Name,"logs"),
                    LogName = "*.log*",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                }
            };
            // The ravnmanage subfolder is listed separately because each entry searches only the
            // top level of its folder.
            LogInfo.Add(new LogInfo
            {
                Message = "Ravn Manage",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, "logs\\ravnmanage"),
                FolderName = Path.Combine(Name, "logs\\ravnmanage"),
                LogName = "*.log*",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            GetLogInfo(LogInfo, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        /// <summary>
        /// Documents all Registry settings.
        /// </summary>
        public override void GetRegistry()
        {
            WorkSiteUtil.PrintLine("\t\tCapturing Ravn Manage Registry Information", _settings.IsVerbose);

            // Platform is always x64 after a successful check, so the 32-bit view is used only if
            // Platform was set some other way.
            var appRegistryView = Platform == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;
            //Gather Key Values
            CurrentUserRegistry = RegKeyUtil.GetCurrentUserSubKeys(@"SOFTWARE\RAVN\RAVN Manage");
            LocalMachineRegistry = RegKeyUtil.GetLocalMachineSubKeys(@"SOFTWARE\RAVN\RAVN Manage", appRegistryView);

            // HKCU.txt and HKLM.txt go in the product folder, which CheckInstallation must already
            // have created.
            WorkSiteUtil.RegistryExport(CurrentUserRegistry,Path.Combine(_settings.SupportPath,Name,"HKCU.txt"),Environment.Is64BitOperatingSystem,false);
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath,Name,"HKCU.txt"));

            WorkSiteUtil.RegistryExport(LocalMachineRegistry,Path.Combine(_settings.SupportPath,Name,"HKLM.txt"),Environment.Is64BitOperatingSystem,true);
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath,Name,"HKLM.txt"));
        }

        /// <summary>
        /// Validates if the system supports Version 2 Checks
        /// </summary>
        public override void CheckPrerequisites()
        {
        }

        /// <summary>
        /// Gets the file information.
        /// </summary>
        /// <param name="runHash">if set to <c>true</c> [run hash].</param>
        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing Ravn Manage File Information", _settings.IsVerbose);
            // The base class gathers the file details first, and the summary is written from them,
            // so this order matters.
            base.GetFileInformation(runHash);
            // Write the File Listing
            WorkSiteUtil.WriteFileSummary(this,Path.Combine(_settings.SupportPath,Name,"FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath,Name,"FileSummary.txt"));
        }
        /// <summary>
        /// Checks health for Ravn Manage.
        /// </summary>
        public override void RunHealthCheck()
        {
        }
    }
}
