/*
 * Detects a locally installed daldaTia Drive and collects its configuration and log files into a
 * support folder. CheckInstallation must run first. It looks for go_drive.exe under the 64-bit
 * Program Files folder, fills in InstallPath, IsInstalled, Version and Platform, and creates the
 * product's folder under the settings' SupportPath. GetConfiguration and GetLogs each build a list
 * of source folders and file patterns under the user's local application data. Each passes its
 * list to GetLogInfo, together with the Settings lists of copied files and created directories.
 * GetFileInformation runs the base step and then writes FileSummary.txt into that same product
 * folder.
 */
using SupportTool;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace SupportToolLib.Models.v2
{
    /// <summary>
    /// This class holds the information about the daldaTia Drive Version
    /// </summary>
    [DataContract()]
    public class DriveVersion
    {
        /// <summary>
        /// Maps the lowercase "version" key of the JSON file onto this property. A file such as
        /// {"version":"1.2.3"} yields "1.2.3", and a file without that key leaves it null.
        /// </summary>
        [DataMember(Name = "version")]
        public string Version { get; set; }

    }

    /// <summary>
    /// Product handler for daldaTia Drive. Name, InstallPath, IsInstalled, Version and Platform are
    /// inherited from Client, and CheckInstallation fills them in.
    /// </summary>
    public class Drive : Client, IProduct
    {
        /// <summary>
        /// Holds verbosity, SupportPath and the filesCopied and directoryCreated lists that the
        /// gathering methods append to. Because it is readonly, only a constructor can set it.
        /// NonSerialized keeps it out of binary serialization of this object.
        /// </summary>
        [NonSerialized] private readonly SupportTool.Models.Settings _settings;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Drive()
        {
            Name = "daldaTia Drive";
        }

        /// <summary>
        /// Constructor. 
        /// </summary>
        /// <param name="settings"></param>
        public Drive(SupportTool.Models.Settings settings)
        {
            // The working methods below read _settings for verbosity, SupportPath and the tracking
            // lists, and this constructor supplies it.
            _settings = settings;
            // Name also serves as the subfolder name under SupportPath and as the root of every
            // FolderName below. Changing it moves where everything for this product is written.
            Name = "daldaTia Drive";
        }

        /// <summary>
        /// This function checks for installation of daldaTia Drive product on the machine.
        /// </summary>
        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for daldaTia Drive: ", _settings.IsVerbose);
            // Reads ProgramFilesDir through the 64-bit registry view. That way a 32-bit process
            // still gets the native Program Files folder rather than the x86 one, which is why
            // Platform is set to x64 below.
            string programfiles = RegKeyUtil.GetLocalMachineString("SOFTWARE\\Microsoft\\Windows\\CurrentVersion", "ProgramFilesDir", Microsoft.Win32.RegistryView.Registry64);
            // The presence of go_drive.exe in the install subfolder is the only test for
            // installation. The same relative folder becomes InstallPath.
            if (File.Exists(Path.Combine(programfiles, @"daldaTia\daldaTiaDrive\program\install", "go_drive.exe")))
            {
                this.InstallPath = Path.Combine(programfiles, @"daldaTia\daldaTiaDrive\program\install");
                this.IsInstalled = true;
                // The version comes from the per-user metadata folder under local application
                // data, not from the install folder. GetVersion returns "Unknown" when that file
                // is missing.
                this.Version = GetVersion(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "GoDrive", "metadata", "version.json"));
                this.Platform = Bitness.x64;
            }

            if (this.IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);

                // The product folder is created at most once. Its path is added to
                // directoryCreated only when this call created it, so the list holds just folders
                // made by this code.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, this.Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, this.Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, this.Name));
                }
            }
            else
            {
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
                // Resets the install fields to empty strings and false so later steps see a
                // consistent not-installed state.
                this.InstallPath = string.Empty;
                this.IsInstalled = false;
                this.Version = string.Empty;
            }
        }


        /// <summary>
        /// Reads the whole file into memory and deserializes it as DriveVersion. A missing file
        /// gives "Unknown" and a file lacking the version key gives null. Malformed JSON makes
        /// ReadObject throw, and nothing here catches it.
        /// </summary>
        private string GetVersion(string filename)
        {
            string ver;
            if (File.Exists(filename))
            {
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(DriveVersion));
                using (MemoryStream memoryStream = new MemoryStream(File.ReadAllBytes(filename)))
                {
                    ver = ((DriveVersion)ser.ReadObject(memoryStream)).Version;
                }
            }
            else
            {
                return "Unknown";
            }
            return ver;
        }

        /// <summary>
        /// This functions check for Anti virus excultions on the machine for the product. 
        /// </summary>
        public override void AntiVirusExclusionCheck()
        {
        }

        /// <summary>
        /// This function gathers only the configurations of daldaTia Drive products
        /// </summary>
        public override void GetConfiguration()
        {
            WorkSiteUtil.PrintLine("\t\tGathering daldaTia Drive settings", _settings.IsVerbose);
            // Four folder sources. The config folder contributes only config.db. The metadata
            // folder is read twice, once for *.db and once for *.json, and both land in the same
            // Local\Metadata target. metadata_persistent keeps its own target.
            List<LogInfo> daldaTiaDrive = new List<LogInfo>()
            {
                new LogInfo()
                {
                    // TopDirectoryOnly means subfolders of each Location are not searched, so
                    // every folder to collect needs its own entry.
                    Message = "daldaTia Drive Config",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "GoDrive", "config"),
                    FolderName = Path.Combine(this.Name, "Local", "Config"),
                    LogName = "config.db",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "daldaTia Drive Metadata Config",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "GoDrive", "metadata"),
                    FolderName = Path.Combine(this.Name, "Local", "Metadata"),
                    LogName = "*.db",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "daldaTia Drive Metadata Version",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "GoDrive", "metadata"),
                    FolderName = Path.Combine(this.Name, "Local", "Metadata"),
                    LogName = "*.json",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "daldaTia Drive Metadata Persistent Config",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "GoDrive", "metadata_persistent"),
                    FolderName = Path.Combine(this.Name, "Local", "Metadata_Persistent"),
                    LogName = "*.db",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                }
            };

            // Hands the list to GetLogInfo with SupportPath and the shared filesCopied and
            // directoryCreated lists, so collected items are recorded in the same Settings object
            // that CheckInstallation updated.
            GetLogInfo(daldaTiaDrive, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        /// <summary>
        /// This function gathers only the logs of daldaTia Drive Products
        /// </summary>
        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering daldaTia Drive Logs", _settings.IsVerbose);
            // Each entry searches only its top directory, so the three archive folders under Stats
            // are listed separately. Without those entries their .csv files would be skipped.
            List<LogInfo> daldaTiaDrive = new List<LogInfo>()
            {
                new LogInfo()
                {
                    // Logs gets *.log and Stats gets *.csv. Targets mirror the source layout
                    // beneath Name\Local; for example, Stats\archive_gui becomes daldaTia
                    // Drive\Local\Stats\archive_gui.
                    Message = "daldaTia Drive Logs",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "GoDrive", "Logs"),
                    FolderName = Path.Combine(this.Name, "Local", "Logs"),
                    LogName = "*.log",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "daldaTia Drive Stats",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "GoDrive", "Stats"),
                    FolderName = Path.Combine(this.Name, "Local", "Stats"),
                    LogName = "*.csv",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "daldaTia Drive Stats Archive",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "GoDrive", "Stats", "archive_go_drive_mgr"),
                    FolderName = Path.Combine(this.Name, "Local", "Stats", "archive_go_drive_mgr"),
                    LogName = "*.csv",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "daldaTia Drive Stats Archive",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "GoDrive", "Stats", "archive_gui"),
                    FolderName = Path.Combine(this.Name, "Local", "Stats", "archive_gui"),
                    LogName = "*.csv",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                },
                new LogInfo()
                {
                    Message = "daldaTia Drive Stats Archive",
                    Type = LogType.Folder,
                    Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "GoDrive", "Stats", "archive_webdav"),
                    FolderName = Path.Combine(this.Name, "Local", "Stats", "archive_webdav"),
                    LogName = "*.csv",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly
                }
            };

            // Same hand-off as in GetConfiguration, so logs and configuration share one set of
            // tracking lists.
            GetLogInfo(daldaTiaDrive, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        /// <summary>
        /// Not Used
        /// </summary>
        public override void GetRegistry()
        {
        }

        /// <summary>
        /// Not Used
        /// </summary>
        public override void CheckPrerequisites()
        {
        }

        /// <summary>
        /// This function zips the gathered logs, findes hashes of the file, and creates File Summary for each file captured.
        /// </summary>
        /// <param name="runHash">Finds sh1 and sha256 hash of files</param>
        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing daldaTia Drive File Information", _settings.IsVerbose);
            // The base step runs first with the hash flag passed through unchanged, and the
            // summary is written only after it returns.
            base.GetFileInformation(runHash);
            // The summary goes into the product folder under SupportPath, the same folder
            // CheckInstallation creates.
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, this.Name, "FileSummary.txt"));
            // The summary is added to filesCopied here by hand because it is written directly, not
            // through GetLogInfo.
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, this.Name, "FileSummary.txt"));
        }

        /// <summary>
        /// Not Used
        /// </summary>
        public override void RunHealthCheck()
        {
        }


    }

}
