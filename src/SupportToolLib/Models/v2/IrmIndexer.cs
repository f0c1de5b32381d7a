/*
 * Detects the indexer through a Windows service's ImagePath, read from the 64-bit registry view,
 * then gathers its configuration and logs into a folder under SupportPath named after Name. After
 * the service binary is found, its folder is checked for imindexer.exe, and InstallPath is set two
 * folder levels above that folder. Every source path in GetConfiguration and GetLogs is built from
 * InstallPath, so CheckInstallation must run first. Both collecting methods fill a list of LogInfo
 * descriptors and pass it to GetLogInfo with the filesCopied and directoryCreated lists from
 * Settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using SupportTool;
using SupportTool.Models;
using static SupportTool.Framework.HealthCheckUtil;
using static SupportToolLib.RegKeyUtil;
using static SupportTool.WorkSiteUtil;
// ReSharper disable ClassCanBeSealed
// ReSharper disable InconsistentNaming

namespace SupportToolLib.Models.v2
{
    /// <summary>
    /// Detects the IRM Indexer from the daldatiapmservice service entry, which it shares with IRM
    /// Server; the two are told apart by which executable sits next to the service binary.
    /// </summary>
    public class IrmIndexer : Server, IProduct
    {
        /// <summary>
        /// Null when the parameterless constructor is used; every non-empty override reads it, so
        /// such an instance cannot run the collection steps.
        /// </summary>
        [NonSerialized] private readonly Settings _settings;

        public IrmIndexer()
        {
            Name = "IRM Indexer";
        }

        public IrmIndexer(Settings settings)
        {
            _settings = settings;
            Name = "IRM Indexer";
        }

        public override void CheckInstallation()
        {
            PrintStatus("Checking for IRM Indexer: ", _settings.IsVerbose);

            // The 64-bit registry view is read explicitly, so the service key is found the same
            // way whether the tool runs as a 32-bit or a 64-bit process; the value is read once
            // for this test and again to build the path.
            if (!string.IsNullOrWhiteSpace(GetLocalMachineString("SYSTEM\\CurrentControlSet\\Services\\imanagepmservice",
                "ImagePath", RegistryView.Registry64)))
            {
                // GetFilePathFromServiceImagePath turns the raw ImagePath value into the path that
                // the existence checks below test.
                var filepath = GetFilePathFromServiceImagePath(
                    GetLocalMachineString("SYSTEM\\CurrentControlSet\\Services\\imanagepmservice", "ImagePath",
                        RegistryView.Registry64));
                var directorypath = Path.GetDirectoryName(filepath);
                if (File.Exists(filepath))
                {
                    // This executable is what separates the indexer from IrmServer, which checks
                    // the same folder for imcms.exe; if both files are present, both classes
                    // report installed with the same InstallPath.
                    if (File.Exists(Path.Combine(directorypath, "imindexer.exe")))
                    {
                        // Worked example: a service binary at C:\R\a\b\svc.exe gives directorypath
                        // C:\R\a\b, GetDirectoryName then gives C:\R\a, and GetParent gives
                        // InstallPath C:\R.
                        InstallPath = Directory.GetParent(Path.GetDirectoryName(directorypath)).ToString();
                        IsInstalled = true;
                        // Version is taken from imindexer.exe rather than from the service binary,
                        // and Platform is fixed to x64.
                        var fileversinfo =
                            FileVersionInfo.GetVersionInfo(Path.Combine(directorypath, "imindexer.exe"));
                        Version = fileversinfo.ProductVersion;
                        Platform = Bitness.x64;
                    }
                }
            }

            if (IsInstalled)
            {
                PrintStatusLine("Found", true, _settings.IsVerbose);
                // The output folder goes into directoryCreated only when this call creates it.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name));
                }
            }
            else
            {
                PrintStatusLine("Not Found", false, _settings.IsVerbose);
                InstallPath = string.Empty;
                IsInstalled = false;
                Version = string.Empty;
            }
        }

        /// <summary>
        /// This override and the GetRegistry, CheckPrerequisites and RunHealthCheck overrides are
        /// empty, so the indexer adds nothing to those steps.
        /// </summary>
        public override void AntiVirusExclusionCheck()
        {
        }

        public override void GetConfiguration()
        {
            PrintLine("\t\tGathering IRM Indexer settings", _settings.IsVerbose);

            var logInfo = new List<LogInfo>();
            // Process .properties files keep their config\programs layout inside the output
            // folder.
            logInfo.Add(new LogInfo
            {
                Message = "IRM Process config",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, "config", "programs"),
                FolderName = Path.Combine(Name, "config", "programs"),
                LogName = "*.properties",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            logInfo.Add(new LogInfo
            {
                Message = "IRM Indexer yml config",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, "config"),
                FolderName = Path.Combine(Name, "config"),
                LogName = "application.yml",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            // The .cfg files from the indexer subfolder land directly in the Name folder, not in a
            // matching subfolder.
            logInfo.Add(new LogInfo
            {
                Message = "IRM Indexer RM Content config",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, "indexer"),
                FolderName = Name,
                LogName = "*.cfg",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            // TopDirectoryOnly keeps this *.properties pattern from picking up config\programs
            // again, which the first descriptor already covers.
            logInfo.Add(new LogInfo
            {
                Message = "IRM Indexer miscellaneous config",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, "config"),
                FolderName = Path.Combine(Name, "config"),
                LogName = "*.properties",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            logInfo.Add(new LogInfo
            {
                Message = "IRM Indexer Library Manager config",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, "config"),
                FolderName = Path.Combine(Name, "config"),
                LogName = "libmgr.xml",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            // The manifest is read from the root of InstallPath but written into a META-INF
            // subfolder of the output.
            logInfo.Add(new LogInfo
            {
                Message = "IRM manifest file",
                Type = LogType.Folder,
                Location = InstallPath,
                FolderName = Path.Combine(Name, "META-INF"),
                LogName = "manifest.mf",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, "config"));
            GetLogInfo(logInfo, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetLogs()
        {
            PrintLine("\t\tGathering IRM Indexer Logs", _settings.IsVerbose);

            var logInfo = new List<LogInfo>();
            // The source folder uses Environment.MachineName as returned, while the destination
            // uses its lowercase form, so on a machine named HOST01 logs\HOST01 is copied to
            // logs\host01; the *.log* pattern also matches rolled files such as app.log.1.
            logInfo.Add(new LogInfo
            {
                Message = "IRM Server Logs",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, "logs", Environment.MachineName),
                FolderName = Path.Combine(Name, "logs", Environment.MachineName.ToLower()),
                LogName = "*.log*",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            // The stdout capture folder follows the same machine-name scheme.
            logInfo.Add(new LogInfo
            {
                Message = "IRM Server Logs",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, "logs", "stdout", Environment.MachineName),
                FolderName = Path.Combine(Name, "logs", "stdout", Environment.MachineName.ToLower()),
                LogName = "*.log*",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            logInfo.Add(new LogInfo
            {
                Message = "IRM Indexer Logs",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, "indexer", "logs"),
                FolderName = Path.Combine(Name, "indexer", "logs"),
                LogName = "*.log",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            // These three are the intermediate folders above the log destinations, and they are
            // recorded in directoryCreated before GetLogInfo runs.
            _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, "indexer"));
            _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, "logs", "stdout"));
            _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, "logs"));
            GetLogInfo(logInfo, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetRegistry()
        {
        }

        public override void CheckPrerequisites()
        {
        }

        public override void GetFileInformation(bool runHash)
        {
            PrintLine("\t\tCapturing IRM Indexer File Information", _settings.IsVerbose);

            base.GetFileInformation(runHash);
            // FileSummary.txt is written directly rather than through GetLogInfo, so its path is
            // appended to filesCopied by hand.
            WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
        }

        public override void RunHealthCheck()
        {
        }
    }
}
