/*
 * Detects a Windows service from its ImagePath registry value and, once found, copies its
 * configuration files, logs, registry keys and a file summary into SupportPath\Name.
 * CheckInstallation must run first: it sets InstallPath to the folder above the executable, takes
 * Version from the executable's file version resource and sets Platform by inspecting the
 * executable. Because Platform can be x86 here, GetRegistry may read HKLM through the 32-bit view.
 * Each collector records its output in the shared filesCopied and directoryCreated lists held by
 * the settings object, and the antivirus, prerequisite and health-check overrides do nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using SupportToolLib.Models.Common;
using SupportTool;
using SupportTool.Models;
using Microsoft.Win32;

namespace SupportToolLib.Models.v2
{
    public class RavnMongo : Server, IProduct
    {
        /// <summary>
        /// Every collector reads IsVerbose, SupportPath and the shared output lists from this
        /// object; NonSerialized leaves it out of binary serialization.
        /// </summary>
        [NonSerialized] private readonly Settings _settings;

        /// <summary>
        /// Initializes a new instance of the <see cref="RavnMongo" /> class.
        /// </summary>
        public RavnMongo()
        {
            // _settings stays null with this constructor, and every collection method dereferences
            // it.
            Name = "Ravn Mongo";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RavnMongo" /> class.
        /// </summary>
        /// <param name="settings">SupportToolSettings to use with the Product.</param>
        public RavnMongo(Settings settings)
        {
            _settings = settings;                   // Set Settings
            Name = "Ravn Mongo";
        }

        /// <summary>
        /// Checks installation of Ravn Mongo.
        /// </summary>
        public override void CheckInstallation()
        {
            // Check for Regsitry setting for the install location
            WorkSiteUtil.PrintStatus("Checking for Ravn Mongo: ", _settings.IsVerbose);
            // IsNullOrEmpty is used here, so a value made only of spaces passes this test and is
            // then rejected only if the path check fails.
            if (!string.IsNullOrEmpty(RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\mongodb", "ImagePath", RegistryView.Registry64)))
            {
                var RegistryImagePath = RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\mongodb", "ImagePath", RegistryView.Registry64);
                RegistryImagePath = WorkSiteUtil.GetFilePathFromServiceImagePath(RegistryImagePath);

                if (File.Exists(RegistryImagePath))
                {
                    var parentDir = Path.GetDirectoryName(RegistryImagePath);
                    // The install root is one level above the executable's folder: for
                    // C:\Db\bin\svc.exe, InstallPath is C:\Db, and the logs folder is C:\Db\logs.
                    InstallPath = InstallPath = Directory.GetParent(parentDir).ToString();
                    IsInstalled = true;
                    var fInfo = FileVersionInfo.GetVersionInfo(RegistryImagePath);
                    // The four numeric parts of the file version are joined with dots; for major
                    // 4, minor 0, build 12 and private 0, the result is 4.0.12.0.
                    Version =
                        $"{fInfo.FileMajorPart}.{fInfo.FileMinorPart}.{fInfo.FileBuildPart}.{fInfo.FilePrivatePart}";
                    // Platform comes from IsExe64Bit, so GetRegistry reads the 32-bit view when
                    // that check returns false.
                    Platform = WorkSiteUtil.IsExe64Bit(RegistryImagePath) ? Bitness.x64 : Bitness.x86;
                }
            }

            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                if (!Directory.Exists(Path.Combine(_settings.SupportPath,Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath,Name));
                    // The output folder is added to directoryCreated only when this call creates
                    // it, and the later exports write into it.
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
            WorkSiteUtil.PrintLine("\t\tGathering Ravn Mongo settings", _settings.IsVerbose);

            var LogInfo = new List<LogInfo>
            {
                new LogInfo
                {
                    // The configuration files are read from the top level of InstallPath itself,
                    // not from a conf subfolder, but they are copied under Name\conf.
                    Message = "MongoDb Logs",
                    Type = LogType.Folder,
                    Location = InstallPath,
                    FolderName = Path.Combine(Name, "conf"),
                    LogName = "*.conf",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                }               
            };
            GetLogInfo(LogInfo, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        /// <summary>
        /// Collects the Support Log files for Mongo
        /// </summary>
        public override void GetLogs()
        {
            // Get the Log Files
            WorkSiteUtil.PrintLine("\t\tGathering Ravn Mongo Logs", _settings.IsVerbose);

            var LogInfo = new List<LogInfo>
            {
                new LogInfo
                {
                    Message = "MongoDb Logs",
                    Type = LogType.Folder,
                    Location = Path.Combine(InstallPath,"logs"),
                    FolderName = Path.Combine(Name, "logs"),
                    LogName = "mongo*.log.*",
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
            WorkSiteUtil.PrintLine("\t\tCapturing Ravn Mongo Registry Information", _settings.IsVerbose);

            // The registry view follows the Platform found by CheckInstallation: x86 selects the
            // 32-bit view and x64 selects the 64-bit view.
            var appRegistryView = Platform == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;
            //Gather Key Values
            CurrentUserRegistry = RegKeyUtil.GetCurrentUserSubKeys(@"SOFTWARE\MongoDB");
            LocalMachineRegistry = RegKeyUtil.GetLocalMachineSubKeys(@"SOFTWARE\MongoDB", appRegistryView);

            WorkSiteUtil.RegistryExport(CurrentUserRegistry,Path.Combine(_settings.SupportPath,Name,"HKCU.txt"),Environment.Is64BitOperatingSystem,false);
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath,Name,"HKCU.txt"));

            WorkSiteUtil.RegistryExport(LocalMachineRegistry,Path.Combine(_settings.SupportPath,Name,"HKLM.txt"),Environment.Is64BitOperatingSystem,true);
            // Both export paths are added to filesCopied, so the shared list names every file that
            // this method writes.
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
            WorkSiteUtil.PrintLine("\t\tCapturing Ravn Mongo File Information", _settings.IsVerbose);
            // The base call runs with runHash before the summary is written from this instance to
            // FileSummary.txt in the product folder.
            base.GetFileInformation(runHash);
            // Write the File Listing
            WorkSiteUtil.WriteFileSummary(this,Path.Combine(_settings.SupportPath,Name,"FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath,Name,"FileSummary.txt"));

		}
        /// <summary>
        /// Checks health for Ravn Mongo.
        /// </summary>
        public override void RunHealthCheck()
        {
        }
    }
}
