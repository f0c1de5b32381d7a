/*
 * Detects one Windows service from its ImagePath registry value and, once found, copies its
 * configuration files, logs, registry keys and a file summary into a folder for this product under
 * the support path. CheckInstallation must run first: it sets InstallPath, Version, IsInstalled
 * and Platform, and it creates SupportPath\Name, which the other collectors read from or write
 * into. GetConfiguration and GetLogs build LogInfo entries for GetLogInfo. GetRegistry and
 * GetFileInformation write their own files and add them to the settings' filesCopied list. The
 * antivirus, prerequisite and health-check overrides do nothing.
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
    public class RavnInsight : Server, IProduct
    {
        /// <summary>
        /// Every collector reads IsVerbose, SupportPath and the shared filesCopied and
        /// directoryCreated lists from this object, and NonSerialized leaves it out of binary
        /// serialization of the model.
        /// </summary>
        [NonSerialized] private readonly Settings _settings;

        /// <summary>
        /// Initializes a new instance of the <see cref="RavnInsight" /> class.
        /// </summary>
        public RavnInsight()
        {
            // This constructor sets only Name and leaves _settings null; every collection method
            // dereferences _settings, so those methods need the constructor that takes Settings.
            Name = "Ravn Insight";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RavnInsight" /> class.
        /// </summary>
        /// <param name="settings">SupportToolSettings to use with the Product.</param>
        public RavnInsight(Settings settings)
        {
            _settings = settings;                   // Set Settings
            Name = "Ravn Insight";
        }
       
        /// <summary>
        /// Checks installation of Ravn Insight.
        /// </summary>
        public override void CheckInstallation()
        {
            // Check for Regsitry setting for the install location
            WorkSiteUtil.PrintStatus("Checking for Ravn Insight: ",_settings.IsVerbose);
            // The service's ImagePath in the 64-bit registry view is the only detection signal; a
            // missing, empty or blank value skips to the Not Found branch.
            if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\RAVN-Insight", "ImagePath", RegistryView.Registry64)))
            {
                var RegistryImagePath = RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\RAVN-Insight", "ImagePath", RegistryView.Registry64);
                // The raw ImagePath value is passed through GetFilePathFromServiceImagePath, and
                // detection succeeds only if File.Exists confirms the resulting path.
                RegistryImagePath = WorkSiteUtil.GetFilePathFromServiceImagePath(RegistryImagePath);

                if (File.Exists(RegistryImagePath))
                {
                    // The install root is the executable's own folder, so for C:\App\svc.exe
                    // InstallPath is C:\App and the jar search looks in C:\App\lib.
                    InstallPath = Path.GetDirectoryName(RegistryImagePath);
                    IsInstalled = true;
                    // A missing lib folder leaves the version unset.
                    string[] fpaths = Directory.Exists(Path.Combine(InstallPath, @"lib")) ? Directory.GetFiles(Path.Combine(InstallPath, @"lib"), @"com.ravn.connect.connect-*-sans-externalized.jar") : new string[0];		
		            if (fpaths.Length > 0)
		            {				
			            // The version is the wildcard part of the jar name: with 2.1.0 in the
			            // wildcard, removing the extension, the prefix and the suffix leaves
			            // 2.1.0. When several jars match, the first entry that GetFiles returns
			            // decides.
			            string filename = Path.GetFileNameWithoutExtension(fpaths[0]).Replace("com.ravn.connect.connect-", "").Replace("-sans-externalized", "");				
			            Version = filename;			
		            }	                    
                    // Platform is set to x64 and is not read from the executable, so GetRegistry
                    // reads the product key from the 64-bit view.
                    Platform = Bitness.x64;
                }
            }

            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                // The output folder SupportPath\Name is added to directoryCreated only when this
                // call creates it, so a folder that already exists is not recorded.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath,Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath,Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath,Name));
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
            WorkSiteUtil.PrintLine("\t\tGathering Ravn Insight settings", _settings.IsVerbose);

            // Both entries read the top level of InstallPath\conf and differ only in their file
            // pattern; FolderName is Name\conf, and SupportPath is passed to GetLogInfo
            // separately.
            var LogInfo = new List<LogInfo>
            {
                new LogInfo
                {
                    Message = "Ravn Insight",
                    Type = LogType.Folder,
                    Location = Path.Combine(InstallPath, "conf"),
                    FolderName = Path.Combine(Name, "conf"),
                    LogName = "*.conf",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                }               
            };
            LogInfo.Add(
                new LogInfo
                {
                    Message = "Ravn Insight",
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
        /// Collects the Support Log files for Insight.
        /// </summary>
        public override void GetLogs()
        {
            // Get the Log Files
            WorkSiteUtil.PrintLine("\t\tGathering Ravn Insight Logs", _settings.IsVerbose);

            // The *.log* pattern matches plain names such as service.log and also names with text
            // after .log, such as service.log.1; the second entry adds the .txt files from the
            // same folder.
            var LogInfo = new List<LogInfo>
            {
                new LogInfo
                {
                    Message = "Ravn Insight",
                    Type = LogType.Folder,
                    Location = Path.Combine(InstallPath,"logs"),
                    FolderName = Path.Combine(Name, "logs"),
                    LogName = "*.log*",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                }
            };

            LogInfo.Add(new LogInfo
            {
                Message = "Ravn Insight",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath,"logs"),
                FolderName = Path.Combine(Name, "logs"),
                LogName = "*.txt",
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
            WorkSiteUtil.PrintLine("\t\tCapturing Ravn Insight Registry Information", _settings.IsVerbose);

            // An x86 Platform reads the product key from the 32-bit view; any other value,
            // including the x64 that CheckInstallation sets, reads the 64-bit view.
            var appRegistryView = Platform == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;
            //Gather Key Values
            CurrentUserRegistry = RegKeyUtil.GetCurrentUserSubKeys(@"SOFTWARE\RAVN\RAVN Insight");
            LocalMachineRegistry = RegKeyUtil.GetLocalMachineSubKeys(@"SOFTWARE\RAVN\RAVN Insight", appRegistryView);
            // A second key under a different path is always read from the 32-bit view and added to
            // the same list, so HKLM.txt holds both keys.
            LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"Software\Apache Software Foundation\Procrun 2.0\ravn-connect", RegistryView.Registry32));

            WorkSiteUtil.RegistryExport(CurrentUserRegistry,Path.Combine(_settings.SupportPath,Name,"HKCU.txt"), Environment.Is64BitOperatingSystem, false);
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath,Name,"HKCU.txt"));

            WorkSiteUtil.RegistryExport(LocalMachineRegistry, Path.Combine(_settings.SupportPath,Name,"HKLM.txt"), Environment.Is64BitOperatingSystem, true);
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
            WorkSiteUtil.PrintLine("\t\tCapturing Ravn Insight File Information", _settings.IsVerbose);
            // The base implementation runs first with runHash; after it, the summary is written
            // from this instance to FileSummary.txt in the product folder.
            base.GetFileInformation(runHash);
            // Write the File Listing
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath,Name,"FileSummary.txt"));
        }
        /// <summary>
        /// Checks health for Ravn Insight.
        /// </summary>
        public override void RunHealthCheck()
        {
        }
    }
}
