/*
 * Detects a desktop utility from the file system alone, with no registry lookup, then gathers its
 * configuration, user settings and logs into a folder under SupportPath named after Name.
 * CheckInstallation must run first, because it sets InstallPath, IsInstalled, Version and Platform
 * and creates the output folder that the later steps read or write into. GetConfiguration and
 * GetLogs build LogInfo descriptors and pass them to GetLogInfo with the filesCopied and
 * directoryCreated lists held in Settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using SupportTool;
using SupportTool.Models;
using static SupportTool.WorkSiteUtil;
// ReSharper disable ClassCanBeSealed
// ReSharper disable InconsistentNaming

namespace SupportToolLib.Models.v2
{
    public class IrmDataModelMergeUtility : Server, IProduct
    {
        /// <summary>
        /// Excluded from serialization, so it is null after the parameterless constructor or after
        /// deserialization; every non-empty override reads it and would then throw
        /// NullReferenceException.
        /// </summary>
        [NonSerialized] private readonly Settings _settings;

        public IrmDataModelMergeUtility()
        {
            Name = "IRM Data Model Merge Utility";
        }

        public IrmDataModelMergeUtility(Settings settings)
        {
            _settings = settings;
            Name = "IRM Data Model Merge Utility";
        }

        public override void CheckInstallation()
        {
            PrintStatus("Checking for IRM Data Model Merge Utility: ", _settings.IsVerbose);

            // Both the folder and the executable inside it must exist; a folder without the
            // executable does not count as an installation.
            if (Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                "daldaTia", "Records Manager", "Data Model Merge Utility")))
            {
                var installpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                    "daldaTia", "Records Manager", "Data Model Merge Utility");
                if (File.Exists(Path.Combine(installpath, "DataModelUpgradeUtility.exe")))
                {

                    InstallPath = installpath;
                    IsInstalled = true;
                    var fileversinfo =
                        FileVersionInfo.GetVersionInfo(Path.Combine(installpath, "DataModelUpgradeUtility.exe"));
                    // Version comes from the executable's ProductVersion resource, and Platform is
                    // fixed to x86 to match the Program Files (x86) location searched above.
                    Version = fileversinfo.ProductVersion;
                    Platform = Bitness.x86;
                }
            }

            if (IsInstalled)
            {
                PrintStatusLine("Found", true, _settings.IsVerbose);
                // The output folder goes into directoryCreated only when this call creates it, so
                // a folder that already existed is not recorded.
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
        /// empty, so this product contributes nothing to those steps.
        /// </summary>
        public override void AntiVirusExclusionCheck()
        {
        }

        public override void GetConfiguration()
        {
            PrintLine("\t\tGathering IRM Data Model Merge Utility settings", _settings.IsVerbose);

            // Relies on InstallPath from CheckInstallation; this first descriptor takes top-level
            // *.config files from the install folder into the Name folder itself.
            var logInfo = new List<LogInfo>();
            logInfo.Add(new LogInfo
            {
                Message = "IRM Data Model Merge Utility config",
                Type = LogType.Folder,
                Location = InstallPath,
                FolderName = Name,
                LogName = "*.config",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            // ApplicationData resolves to the roaming profile of the account running the tool, so
            // only that user's settings are collected, and they go to Name\AppData.
            logInfo.Add(new LogInfo
            {
                Message = "IRM Data Model Merge Utility user settings",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "daldatia",
                    "DataModelUpgradeUtility"),
                FolderName = Path.Combine(Name, "AppData"),
                LogName = "*.xml",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            // Same source and destination as the previous entry; only the *.config pattern
            // differs.
            logInfo.Add(new LogInfo
            {
                Message = "IRM Data Model Merge Utility user settings",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "daldatia",
                    "DataModelUpgradeUtility"),
                FolderName = Path.Combine(Name, "AppData"),
                LogName = "*.config",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            GetLogInfo(logInfo, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetLogs()
        {
            PrintLine("\t\tGathering IRM Data Model Merge Utility Logs", _settings.IsVerbose);

            var logInfo = new List<LogInfo>();
            // The trailing * also matches rolled-over files, for example
            // DataModelUpgradeUtility.log.txt.1.
            logInfo.Add(new LogInfo
            {
                Message = "IRM Data Model Merge Utility logs",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "daldatia",
                    "DataModelUpgradeUtility", "logs"),
                FolderName = Path.Combine(Name, "AppData", "logs"),
                LogName = "DataModelUpgradeUtility.log.txt*",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            // Name\AppData, the parent of this descriptor's Name\AppData\logs destination, is
            // added to directoryCreated before GetLogInfo runs, on every call and whether or not
            // the folder existed.
            _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, "AppData"));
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
            PrintLine("\t\tCapturing IRM Data Model Merge Utility File Information", _settings.IsVerbose);

            base.GetFileInformation(runHash);
            // The summary is written straight into the output folder rather than through
            // GetLogInfo, so its path is appended to filesCopied here.
            WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
        }

        public override void RunHealthCheck()
        {
        }
    }
}
