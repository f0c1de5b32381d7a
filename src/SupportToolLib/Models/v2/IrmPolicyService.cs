/*
 * Detects the policy service through a Windows service's ImagePath in the 64-bit registry view,
 * taking InstallPath to be the folder that holds the service binary itself. CheckInstallation must
 * run before GetConfiguration, which reads InstallPath. GetLogs does not use InstallPath and reads
 * only ProgramData and roaming AppData folders. Configuration comes from the install folder and a
 * ProgramData folder, and logs come from ProgramData and the current user's roaming AppData. All
 * of them are passed to GetLogInfo as LogInfo descriptors, together with the filesCopied and
 * directoryCreated lists from Settings.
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
    public class IrmPolicyService : Server, IProduct
    {
        /// <summary>
        /// Null after the parameterless constructor, and every non-empty override would then
        /// dereference it.
        /// </summary>
        [NonSerialized] private readonly Settings _settings;

        public IrmPolicyService()
        {
            Name = "IRM Policy Service";
        }

        public IrmPolicyService(Settings settings)
        {
            _settings = settings;
            Name = "IRM Policy Service";
        }

        public override void CheckInstallation()
        {
            PrintStatus("Checking for IRM Policy Service: ", _settings.IsVerbose);

            // The ImagePath value is read once to test that it is not blank and again to build the
            // path.
            if (!string.IsNullOrWhiteSpace(
                GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\IMFederatedFilingService", "ImagePath",
                    RegistryView.Registry64)))
            {
                var filepath = GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\IMFederatedFilingService",
                    "ImagePath", RegistryView.Registry64);
                filepath = GetFilePathFromServiceImagePath(filepath);

                if (File.Exists(filepath))
                {
                    // Unlike IrmServer and IrmIndexer, which climb two levels above the binary's
                    // folder, InstallPath here is the binary's own folder, and Version is read
                    // from the service binary itself.
                    InstallPath = Path.GetDirectoryName(filepath);
                    IsInstalled = true;
                    var fileversinfo = FileVersionInfo.GetVersionInfo(filepath);
                    Version = fileversinfo.ProductVersion;
                    // Platform is fixed to x86 even though the service key is read through the
                    // 64-bit registry view.
                    Platform = Bitness.x86;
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
        /// empty, so this service adds nothing to those steps.
        /// </summary>
        public override void AntiVirusExclusionCheck()
        {
        }

        public override void GetConfiguration()
        {
            PrintLine("\t\tGathering IRM Policy Service settings", _settings.IsVerbose);

            var logInfo = new List<LogInfo>();
            // The two descriptors that read InstallPath copy top-level *.config files and
            // customupdatesettings.xml straight into the Name folder.
            logInfo.Add(new LogInfo
            {
                Message = "IRM Policy Service config",
                Type = LogType.Folder,
                Location = InstallPath,
                FolderName = Name,
                LogName = "*.config",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            logInfo.Add(new LogInfo
            {
                Message = "IRM Policy Service Delta mapping config",
                Type = LogType.Folder,
                Location = InstallPath,
                FolderName = Name,
                LogName = "customupdatesettings.xml",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            // The bookmark and connection files are read from an autonomy folder under
            // ProgramData, not from the daldatia folder the logs use.
            logInfo.Add(new LogInfo
            {
                Message = "IRM Policy Service Full sync bookmark config",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "autonomy", "recordsmanager"),
                FolderName = Path.Combine(Name, "ProgramData", "Autonomy"),
                LogName = "*.log",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            // Shares its source and destination with the bookmark entry above, adding
            // filingserviceui.config alongside the *.log files.
            logInfo.Add(new LogInfo
            {
                Message = "IRM Policy Service Server connections config",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "autonomy",
                    "recordsmanager"),
                FolderName = Path.Combine(Name, "ProgramData", "Autonomy"),
                LogName = "filingserviceui.config",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            GetLogInfo(logInfo, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetLogs()
        {
            PrintLine("\t\tGathering IRM Policy Service Logs", _settings.IsVerbose);
            
            var logInfo = new List<LogInfo>();
            // The folder names in the ProgramData source path are all lowercase, while the
            // destination uses mixed case; the *.log.txt* pattern also matches rolled files such
            // as service.log.txt.2.
            logInfo.Add(new LogInfo
            {
                Message = "IRM Policy Service logs",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "daldatia", "recordsmanager", "logs"),
                FolderName = Path.Combine(Name, "ProgramData", "daldaTia", "logs"),
                LogName = "*.log.txt*",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // Only files whose names start with FilingService are taken from the running user's
            // roaming AppData logs folder.
            logInfo.Add(new LogInfo
            {
                Message = "IRM Policy Service config logs",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "daldatia",
                    "recordsmanager", "logs"),
                FolderName = Path.Combine(Name, "AppData", "logs"),
                LogName = "FilingService*.log.txt*",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            // These record the intermediate folders above the two log destinations; the
            // ProgramData entry uses the lowercase spelling, which on Windows names the same
            // folder as the mixed-case destination.
            _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, "AppData"));
            _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, "ProgramData", "daldatia"));
            _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, "ProgramData"));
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
            PrintLine("\t\tCapturing IRM Policy Service File Information", _settings.IsVerbose);

            base.GetFileInformation(runHash);
            // FileSummary.txt is written directly rather than through GetLogInfo, so its path is
            // appended to filesCopied here.
            WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
        }

        public override void RunHealthCheck()
        {
        }
    }
}
