/*
 * Detects a Windows service from its ImagePath registry value and, once found, copies named
 * configuration files, logs, registry keys and a file summary into SupportPath\Name.
 * CheckInstallation must run first: it sets InstallPath, Version, IsInstalled and Platform, and it
 * creates the output folder that the later exports write into. The install root here is one level
 * above the executable's folder, and the version comes from the name of a jar file.
 * GetConfiguration and GetLogs build LogInfo entries for GetLogInfo, while GetRegistry and
 * GetFileInformation add the files they write to the shared filesCopied list. The antivirus,
 * prerequisite and health-check overrides do nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SupportToolLib.Models.Common;
using SupportTool;
using SupportTool.Models;
using Microsoft.Win32;

namespace SupportToolLib.Models.v2
{
    public class RavnManageProxy : Server, IProduct
    {
        /// <summary>
        /// Every collector reads IsVerbose, SupportPath and the shared output lists from this
        /// object; NonSerialized leaves it out of binary serialization.
        /// </summary>
        [NonSerialized] private readonly Settings _settings;

        /// <summary>
        /// Initializes a new instance of the <see cref="RavnManageProxy" /> class.
        /// </summary>
        public RavnManageProxy()
        {
            // Only Name is set here; _settings stays null, and every collection method
            // dereferences it.
            Name = "Ravn Manage Proxy";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RavnManageProxy" /> class.
        /// </summary>
        /// <param name="settings">SupportToolSettings to use with the Product.</param>
        public RavnManageProxy(Settings settings)
        {
            _settings = settings;                   // Set Settings
            Name = "Ravn Manage Proxy";
        }
        
        /// <summary>
        /// Checks installation of Ravn Manage Proxy.
        /// </summary>
        public override void CheckInstallation()
        {
            // Check for Regsitry setting for the install location
            WorkSiteUtil.PrintStatus("Checking for Ravn Manage Proxy: ", _settings.IsVerbose);
            // Detection depends only on the ImagePath value in the 64-bit view; a missing or blank
            // value goes straight to the Not Found branch.
            if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\ravn-manage-proxy", "ImagePath", RegistryView.Registry64)))
            {
                var RegistryImagePath = RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\ravn-manage-proxy", "ImagePath", RegistryView.Registry64);
                RegistryImagePath = WorkSiteUtil.GetFilePathFromServiceImagePath(RegistryImagePath);

                // Detection succeeds only if the path returned by GetFilePathFromServiceImagePath
                // names an existing file.
                if (File.Exists(RegistryImagePath))
                {
                    var parentDir = Path.GetDirectoryName(RegistryImagePath);
                    // For C:\App\bin\svc.exe, parentDir is C:\App\bin and InstallPath becomes
                    // C:\App, so lib, conf and logs are looked up as siblings of bin.
                    InstallPath = Directory.GetParent(parentDir).ToString();
                    IsInstalled = true;
                    // A missing lib folder under the install root leaves the version unset.
                    string[] fpaths = Directory.Exists(Path.Combine(InstallPath, @"lib")) ? Directory.GetFiles(Path.Combine(InstallPath, @"lib"), @"ravn-manage-proxy-server-*.jar") : new string[0];		
		            if (fpaths.Length > 0)
		            {				
			            // Only the prefix and the extension are removed: a matching jar with 3.4.1
			            // in the wildcard gives Version 3.4.1, and with several matches the first
			            // entry returned decides.
			            string filename = Path.GetFileNameWithoutExtension(fpaths[0]).Replace("ravn-manage-proxy-server-", "");				
			            Version = filename;			
		            }             
                    // Platform is set to x64 and is not read from the executable, so GetRegistry
                    // uses the 64-bit view.
                    Platform = Bitness.x64;
                }
            }

            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                // The output folder is added to directoryCreated only when this call creates it.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath,Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath,Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath,Name));
                }

            }
            else
            {
                // The Not Found branch clears InstallPath and Version, so the instance reports
                // nothing for a service that is absent or has no executable.
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
                InstallPath = string.Empty;
                IsInstalled = false;
                Version = string.Empty;
            }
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
            WorkSiteUtil.PrintLine("\t\tGathering Ravn Manage Proxy settings", _settings.IsVerbose);

            // These three entries name exact files instead of patterns; each one is read from the
            // top level of InstallPath\conf and copied under Name\conf.
            var LogInfo = new List<LogInfo>
            {
                new LogInfo
                {
                    Message = "Ravn Manage Proxy",
                    Type = LogType.Folder,
                    Location = Path.Combine(InstallPath, "conf"),
                    FolderName = Path.Combine(Name, "conf"),
                    LogName = "logback.xml",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                }               
            };
            LogInfo.Add(
                new LogInfo
                {
                    Message = "Ravn Manage Proxy",
                    Type = LogType.Folder,
                    Location = Path.Combine(InstallPath, "conf"),
                    FolderName = Path.Combine(Name, "conf"),
                    LogName = "proxy.properties",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });
            LogInfo.Add(
                new LogInfo
                {
                    Message = "Ravn Manage Proxy",
                    Type = LogType.Folder,
                    Location = Path.Combine(InstallPath, "conf"),
                    FolderName = Path.Combine(Name, "conf"),
                    LogName = "wrapper.conf",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });
            // GetLogInfo receives the shared lists, so the files it copies and the folders it
            // creates are recorded with those from the other collectors.
            GetLogInfo(LogInfo, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        /// <summary>
        /// Collects the Support Log files for Manage Proxy.
        /// </summary>
        public override void GetLogs()
        {
            // Get the Log Files
            WorkSiteUtil.PrintLine("\t\tGathering Ravn Manage Proxy Logs", _settings.IsVerbose);
            var LogInfo = new List<LogInfo>
            {
                new LogInfo
                {
                    // Only the top level of InstallPath\logs is searched; subfolders are not.
                    Message = "Ravn Manage Proxy",
                    Type = LogType.Folder,
                    Location = Path.Combine(InstallPath,"logs"),
                    FolderName = Path.Combine(Name, "logs"),
                    LogName = "*.log",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                }
            };            
            GetLogInfo(LogInfo, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        /// <summary>
        /// Documents all Registry settings.
        /// </summary>
        public override void GetRegistry()
        {
            WorkSiteUtil.PrintLine("\t\tCapturing Ravn Manage Proxy Registry Information", _settings.IsVerbose);

            // An x86 Platform selects the 32-bit view and any other value selects the 64-bit view;
            // after CheckInstallation, Platform is x64.
            var appRegistryView = Platform == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;
            //Gather Key Values
            CurrentUserRegistry = RegKeyUtil.GetCurrentUserSubKeys(@"SOFTWARE\RAVN\RAVN-Manage-Proxy");
            // Only the product key is gathered, with no second key added to the list, so HKLM.txt
            // holds just this key.
            LocalMachineRegistry = RegKeyUtil.GetLocalMachineSubKeys(@"SOFTWARE\RAVN\RAVN-Manage-Proxy", appRegistryView);

            WorkSiteUtil.RegistryExport(CurrentUserRegistry,Path.Combine(_settings.SupportPath,Name,"HKCU.txt"),Environment.Is64BitOperatingSystem,false);
            // Each export path is added to filesCopied after its export, so the shared list names
            // the HKCU.txt and HKLM.txt this method writes.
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
            WorkSiteUtil.PrintLine("\t\tCapturing Ravn Manage Proxy File Information", _settings.IsVerbose);
            // The base call runs with runHash before the summary is written from this instance to
            // FileSummary.txt.
            base.GetFileInformation(runHash);
            // Write the File Listing
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath,Name,"FileSummary.txt"));
        }
        /// <summary>
        /// Checks health for Ravn Manage Proxy.
        /// </summary>
        public override void RunHealthCheck()
        {
        }
    }
}
