/*
 * Finds an installed desktop client through the registry and then collects support data about it
 * into a per-product folder under the settings' SupportPath: antivirus exclusion results,
 * configuration files, logs, registry dumps, prerequisite and file summaries, and health checks.
 * CheckInstallation has to run first. It fills InstallPath, Version and Platform and creates the
 * output folder, and the later methods read those values and write their text files into that
 * folder. Files this class writes or probes directly are appended to the shared filesCopied list,
 * and the folder it creates is appended to directoryCreated. The same two lists are passed to the
 * inherited GetLogInfo, which does the work for the LogInfo entries built in GetConfiguration and
 * GetLogs. RunHealthCheck gates most checks on version ranges and ends by calling GetLogLevel and
 * CsarCheck.
 */
using Microsoft.Win32;
using SupportTool;
using SupportTool.Framework;
using SupportToolLib.Models.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace SupportToolLib.Models.v2
{
    /// <summary>
    /// Fills the members it inherits (InstallPath, Version, Platform, IsInstalled, the registry
    /// lists, HealthCheck and the exclusion list), which this file does not declare. Name is fixed
    /// in both constructors, so every output path here is SupportPath combined with the same folder
    /// name.
    /// </summary>
    public class DeskSite : Client, IProduct
    {
        /// <summary>
        /// Holds the run's verbosity flag, the output root SupportPath and the shared filesCopied
        /// and directoryCreated lists. The attribute keeps it out of serializers that honour
        /// NonSerializedAttribute. Being readonly, it can only be set by a constructor.
        /// </summary>
        [NonSerialized]
        private readonly SupportTool.Models.Settings _settings;

        /// <summary>
        /// Leaves _settings null. Every public override except SanitizeRegistry reads
        /// _settings.IsVerbose as its first step, so calling those on an instance built here throws
        /// NullReferenceException.
        /// </summary>
        public DeskSite()
        {
            this.Name = "DeskSite";
        }

        /// <summary>
        /// This is the constructor the collection steps need. settings must be non-null, because
        /// each override except SanitizeRegistry reads it immediately.
        /// </summary>
        public DeskSite(SupportTool.Models.Settings settings)
        {
            _settings = settings;
            this.Name = "DeskSite";
        }

        /// <summary>
        /// Tries four registry value and executable pairs in a fixed priority and keeps the first
        /// hit. On a 64-bit OS it first tries the 64-bit view (the Client key with thinclient.exe,
        /// then the 8.0 key with manage32.exe), then the 32-bit view in the same order. A candidate
        /// counts only when its path value is non-empty and the named executable exists in that
        /// folder. A hit sets InstallPath, IsInstalled, Version and Platform.
        /// </summary>
        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for DeskSite: ", _settings.IsVerbose);

            // This branch and the next are skipped on a 32-bit OS. Such machines can only match
            // the Registry32 branches, so they always end with Platform x86.
            if (Environment.Is64BitOperatingSystem && !string.IsNullOrEmpty(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\Client\Common\Installroot", "path", RegistryView.Registry64)) && File.Exists(Path.Combine(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\Client\Common\Installroot", "path", RegistryView.Registry64), "thinclient.exe")))
            {
                this.InstallPath = RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\Client\Common\Installroot", "path", RegistryView.Registry64);
                this.IsInstalled = true;
                FileVersionInfo details = FileVersionInfo.GetVersionInfo(Path.Combine(this.InstallPath, "thinclient.exe"));
                this.Version = string.Format("{0}.{1}.{2}.{3}", details.FileMajorPart, details.FileMinorPart, details.FileBuildPart, details.FilePrivatePart);
                // Platform follows the registry view that matched, not the bitness of the
                // executable file itself.
                this.Platform = Bitness.x64;
            }
            else if (Environment.Is64BitOperatingSystem && !string.IsNullOrEmpty(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\8.0\Common\Installroot", "path", RegistryView.Registry64)) && File.Exists(Path.Combine(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\8.0\Common\Installroot", "path", RegistryView.Registry64), "manage32.exe")))
            {
                this.InstallPath = RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\8.0\Common\Installroot", "path", RegistryView.Registry64);
                this.IsInstalled = true;
                FileVersionInfo details = FileVersionInfo.GetVersionInfo(Path.Combine(this.InstallPath, "manage32.exe"));
                this.Version = string.Format("{0}.{1}.{2}.{3}", details.FileMajorPart, details.FileMinorPart, details.FileBuildPart, details.FilePrivatePart);
                this.Platform = Bitness.x64;
            }
            else if (!string.IsNullOrEmpty(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\Client\Common\Installroot", "path", RegistryView.Registry32)) && File.Exists(Path.Combine(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\Client\Common\Installroot", "path", RegistryView.Registry32), "thinclient.exe")))
            {
                this.InstallPath = RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\Client\Common\Installroot", "path", RegistryView.Registry32);
                this.IsInstalled = true;
                FileVersionInfo details = FileVersionInfo.GetVersionInfo(Path.Combine(this.InstallPath, "thinclient.exe"));
                this.Version = string.Format("{0}.{1}.{2}.{3}", details.FileMajorPart, details.FileMinorPart, details.FileBuildPart, details.FilePrivatePart);
                // A match in the 32-bit view yields x86 even on a 64-bit OS, because the 64-bit
                // branches above did not match first.
                this.Platform = Bitness.x86;
            }
            else if (!string.IsNullOrEmpty(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\8.0\Common\Installroot", "path", RegistryView.Registry32)) && File.Exists(Path.Combine(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\8.0\Common\Installroot", "path", RegistryView.Registry32), "manage32.exe")))
            {
                this.InstallPath = RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\8.0\Common\Installroot", "path", RegistryView.Registry32);
                this.IsInstalled = true;
                FileVersionInfo details = FileVersionInfo.GetVersionInfo(Path.Combine(this.InstallPath, "manage32.exe"));
                this.Version = string.Format("{0}.{1}.{2}.{3}", details.FileMajorPart, details.FileMinorPart, details.FileBuildPart, details.FilePrivatePart);
                this.Platform = Bitness.x86;
            }

            // On success, creates SupportPath\Name when it is missing and records it in
            // directoryCreated. A folder that already existed is used as it is and not added to
            // the list. Every report written later in this class goes into this folder.
            if (this.IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, this.Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, this.Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, this.Name));
                }
            }
            else
            {
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
                // Resetting to empty matters downstream. CheckPrerequisites skips its version
                // checks on an empty Version, and Directory.Exists on the empty InstallPath
                // returns false, so GetConfiguration skips the install-folder entries. Platform
                // keeps whatever value it already had.
                this.InstallPath = string.Empty;
                this.IsInstalled = false;
                this.Version = string.Empty;
            }
        }

        /// <summary>
        /// Checks three candidate folders and adds one AntiVirusExclusion for each folder that
        /// exists. IsExcluded comes from FileUtil.AntiVirusExclusionCheck on an eicar.cmd path
        /// inside that folder. The list is only appended to, so a second call adds a second set of
        /// entries.
        /// </summary>
        public override void AntiVirusExclusionCheck()
        {
            WorkSiteUtil.PrintLine("\t\tChecking DeskSite AntiVirus exclusions", _settings.IsVerbose);

            AntiVirusExclusion exclusion;

            // Each folder is tested for existence first, so no probe path is built inside a folder
            // that is missing.
            if (Directory.Exists(Path.Combine(Path.GetTempPath(), "NetRight")))
            {
                exclusion = new AntiVirusExclusion()
                {
                    Product = "DeskSite",
                    Path = Path.Combine(Path.GetTempPath(), "NetRight"),
                    IsExcluded = FileUtil.AntiVirusExclusionCheck(Path.Combine(Path.GetTempPath(), "NetRight\\eicar.cmd"))
                };
                // The probe file path is recorded in filesCopied just like the reports this class
                // writes.
                _settings.filesCopied.Add(Path.Combine(Path.GetTempPath(), "NetRight\\eicar.cmd"));
                this.AntiVirusExclusions.Add(exclusion);
            }
            if (Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Interwoven\\WorkSite\\Integration\\FileMRU")))
            {
                exclusion = new AntiVirusExclusion()
                {
                    Product = "DeskSite",
                    Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Interwoven\\WorkSite\\Integration\\FileMRU"),
                    IsExcluded = FileUtil.AntiVirusExclusionCheck(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Interwoven\\WorkSite\\Integration\\FileMRU\\eicar.cmd"))
                };
                _settings.filesCopied.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Interwoven\\WorkSite\\Integration\\FileMRU\\eicar.cmd"));
                this.AntiVirusExclusions.Add(exclusion);
            }
            // The folder under the roaming application-data path gets a different Product label
            // from the two local ones, although it goes into the same exclusion list.
            if (Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Interwoven\\WorkSite")))
            {
                exclusion = new AntiVirusExclusion()
                {
                    Product = "EM Toolbar",
                    Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Interwoven\\WorkSite"),
                    IsExcluded = FileUtil.AntiVirusExclusionCheck(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Interwoven\\WorkSite\\eicar.cmd"))
                };
                _settings.filesCopied.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Interwoven\\WorkSite\\eicar.cmd"));
                this.AntiVirusExclusions.Add(exclusion);
            }

            // Written even when none of the three folders existed and the list is empty. It needs
            // the product folder from CheckInstallation to be in place.
            WorkSiteUtil.WriteAntiVirusExclusions(this, Path.Combine(_settings.SupportPath, this.Name, "AntivirusExclusions.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, this.Name, "AntivirusExclusions.txt"));
        }

        /// <summary>
        /// Describes configuration sources as Folder-type LogInfo entries. Each entry gives a
        /// source folder, a file name or wildcard in LogName, an output subfolder under this
        /// product's folder and a top-directory-only search. The inherited GetLogInfo then does the
        /// copying using the shared lists.
        /// </summary>
        public override void GetConfiguration()
        {
            WorkSiteUtil.PrintLine("\t\tGathering DeskSite settings", _settings.IsVerbose);

            List<LogInfo> locations = new();

            // This file is looked up in the local application-data folder, so the entry is added
            // whether or not an install was found.
            locations.Add(new()
            {
                Message = "NrtDDE.ini",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Interwoven\\WorkSite"),
                FolderName = Path.Combine(this.Name, "NRTDDE"),
                LogName = "nrtdde.ini",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // When CheckInstallation found nothing, InstallPath is empty and Directory.Exists
            // returns false, so both entries that hang off the install folder are left out.
            if (Directory.Exists(this.InstallPath))
            {
                locations.Add(new()
                {
                    Message = "IntegrationCustomUI",
                    Type = LogType.Folder,
                    Location = Path.Combine(this.InstallPath, "IntegrationCustomUI"),
                    FolderName = Path.Combine(this.Name, "IntegrationCustomUI"),
                    LogName = "*.xml",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });
                // DisplayMessage is true only for this entry in this list; the other three set it
                // to false.
                locations.Add(new()
                {
                    Message = "NRS Scripts",
                    Type = LogType.Folder,
                    Location = Path.Combine(this.InstallPath, "scripts"),
                    FolderName = Path.Combine(this.Name, "NRS Scripts"),
                    LogName = "*.nrs",
                    DisplayMessage = true,
                    SearchOption = SearchOption.TopDirectoryOnly,
                });
            }
            // Uses the same EM_Filing output subfolder as the iwovEFSDB.log entry in GetLogs, so
            // the database file and its log are gathered into one place.
            locations.Add(new()
            {
                Message = "EM Filing DB",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Interwoven\\WorkSite"),
                FolderName = Path.Combine(this.Name, "EM_Filing"),
                LogName = "iwovEFSDB.sdf",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            // Passes the entries with the output root and the two tracking lists. No summary file
            // is written by this method itself.
            GetLogInfo(locations, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        /// <summary>
        /// Lists log sources in two forms. Folder entries name a directory in Location. Registry
        /// entries give a key path in Location, a value name in RegistryName, a hive in
        /// RegistryHive and, for most, a view in RegistryBitness. Many patterns embed
        /// Environment.MachineName, so only files from this machine match.
        /// </summary>
        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering DeskSite Logs", _settings.IsVerbose);

            List<LogInfo> locations = new();
            // The first two entries read the same DebugLogPath value and feed the same Logs
            // subfolder, and they differ only in the file suffix. For a machine named PC01 the
            // patterns become *PC01-MANAGE32.txt and *PC01-THINCLIENT.txt.
            locations.Add(new()
            {
                Message = "DeskSite Logs (manage32)",
                Type = LogType.Registry,
                Location = @"SOFTWARE\Interwoven\Worksite\8.0\DeskSite",
                RegistryName = "DebugLogPath",
                FolderName = Path.Combine(this.Name, "Logs"),
                LogName = $"*{Environment.MachineName}-MANAGE32.txt",
                DisplayMessage = true,
                RegistryHive = RegistryHive.LocalMachine,
                SearchOption = SearchOption.TopDirectoryOnly,
                RegistryBitness = RegistryView.Registry32
            });
            locations.Add(new()
            {
                Message = "DeskSite Logs (thinclient)",
                Type = LogType.Registry,
                Location = @"SOFTWARE\Interwoven\Worksite\8.0\DeskSite",
                RegistryName = "DebugLogPath",
                FolderName = Path.Combine(this.Name, "Logs"),
                LogName = $"*{Environment.MachineName}-THINCLIENT.txt",
                DisplayMessage = false,
                RegistryHive = RegistryHive.LocalMachine,
                SearchOption = SearchOption.TopDirectoryOnly,
                RegistryBitness = RegistryView.Registry32
            });
            // With machine name PC01 the pattern is *PC01*.txt, which matches any .txt file whose
            // name contains the machine name anywhere.
            locations.Add(new()
            {
                Message = "iManExt Logs",
                Type = LogType.Registry,
                Location = @"SOFTWARE\Interwoven\Worksite\8.0\iManExt",
                RegistryName = "DebugLogPath",
                FolderName = Path.Combine(this.Name, "iManExt"),
                LogName = $"*{Environment.MachineName}*.txt",
                DisplayMessage = true,
                RegistryHive = RegistryHive.LocalMachine,
                SearchOption = SearchOption.TopDirectoryOnly,
                RegistryBitness = RegistryView.Registry32
            });
            // Uses InstallPath directly without the existence test that GetConfiguration applies,
            // so it relies on CheckInstallation having set that path.
            locations.Add(new()
            {
                Message = "iManExtDebug Log",
                Type = LogType.Folder,
                Location = this.InstallPath,
                FolderName = Path.Combine(this.Name, "iManExt"),
                LogName = "imanExtDebug?.log",
                DisplayMessage = true,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            locations.Add(new()
            {
                Message = "iManExtUser Log",
                Type = LogType.Folder,
                Location = this.InstallPath,
                FolderName = Path.Combine(this.Name, "iManExt"),
                LogName = "iManExtUser?.log",
                DisplayMessage = true,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // Unlike the other registry entries that set a view, this one reads HKEY_CURRENT_USER,
            // so the folder it finds belongs to the user running the tool.
            locations.Add(new()
            {
                Message = "iIntegration Logs",
                Type = LogType.Registry,
                Location = @"SOFTWARE\Interwoven\Worksite\8.0\Integration",
                RegistryName = "DebugLogPath",
                FolderName = Path.Combine(this.Name, "iIntegration"),
                LogName = $"*{Environment.MachineName}*.txt",
                DisplayMessage = true,
                RegistryHive = RegistryHive.CurrentUser,
                SearchOption = SearchOption.TopDirectoryOnly,
                RegistryBitness = RegistryView.Registry32
            });
            // The key sits under Client\Common rather than the 8.0 tree, and the value name
            // contains spaces. It is read from the 32-bit view like the entries above.
            locations.Add(new()
            {
                Message = "Middleware Logs",
                Type = LogType.Registry,
                Location = @"SOFTWARE\Interwoven\Worksite\Client\Common",
                RegistryName = "Middleware Log Path",
                FolderName = Path.Combine(this.Name, "Middleware"),
                LogName = "*.log",
                DisplayMessage = true,
                RegistryHive = RegistryHive.LocalMachine,
                SearchOption = SearchOption.TopDirectoryOnly,
                RegistryBitness = RegistryView.Registry32
            });
            // IWL*.log keeps only files whose names begin with IWL in that folder.
            locations.Add(new()
            {
                Message = "IWL Logs",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Interwoven\\WorkSite\\IWL\\Logs"),
                FolderName = Path.Combine(this.Name, "IWL"),
                LogName = "IWL*.log",
                DisplayMessage = true,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // Reads from HKEY_CLASSES_ROOT and sets neither LogName nor RegistryBitness, so those
            // fields keep whatever defaults LogInfo gives them.
            locations.Add(new()
            {
                Message = "ODMA Logging",
                Type = LogType.Registry,
                Location = @"ODMA32.ConnectionManager\Logging\File",
                RegistryName = "",
                FolderName = Path.Combine(this.Name, "ODMA"),
                RegistryHive = RegistryHive.ClassesRoot,
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // Three entries (this one, the next and the token file) share the ADFS output
            // subfolder. The two entries with this message search different local application-data
            // folders with different patterns.
            locations.Add(new()
            {
                Message = "SAML Logs",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Interwoven\\WorkSite\\ADFS"),
                LogName = "log.txt",
                FolderName = Path.Combine(this.Name, "ADFS"),
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            locations.Add(new()
            {
                Message = "SAML Logs",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"iManage\work\Logs\ADFS"),
                FolderName = Path.Combine(this.Name, "ADFS"),
                LogName = "*.txt",
                DisplayMessage = true,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            locations.Add(new()
            {
                Message = "SAML Token",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Interwoven\\WorkSite\\ADFS"),
                LogName = "iManage_ADFS_RefreshToken",
                FolderName = Path.Combine(this.Name, "ADFS"),
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // The EM_Toolbar subfolder is filled from two sources: this fixed roaming
            // application-data folder and the registry entry below it.
            locations.Add(new()
            {
                Message = "EM Toolbar Logs",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Interwoven\\FileSite\\Logs"),
                FolderName = Path.Combine(this.Name, "EM_Toolbar"),
                LogName = "*.log",
                DisplayMessage = true,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // This is the only Registry entry in this list that sets no RegistryBitness. It reads
            // HKEY_CURRENT_USER.
            locations.Add(new()
            {
                Message = "EM Toolbar Logs",
                Type = LogType.Registry,
                Location = @"Software\Interwoven\Worksite\8.0\EMM\Config",
                RegistryName = "LogLocation",
                FolderName = Path.Combine(this.Name, "EM_Toolbar"),
                LogName = "*.log",
                DisplayMessage = false,
                RegistryHive = RegistryHive.CurrentUser,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // Path.GetTempPath ends with a separator, so plain string concatenation gives %TEMP%
            // followed by the relative folder. A single-argument Path.Combine returns that string
            // unchanged.
            locations.Add(new()
            {
                Message = "EM MAPI Logs",
                Type = LogType.Folder,
                Location = Path.Combine(Path.GetTempPath() + @"FileSite_EM\Logs"),
                FolderName = Path.Combine(this.Name, "EM_BulkFiler"),
                LogName = "WSMAPIEx*.log",
                DisplayMessage = true,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // Same source folder and output subfolder as the MAPI entry above; the two are told
            // apart only by the file-name prefix.
            locations.Add(new()
            {
                Message = "EM BulkFiler Logs",
                Type = LogType.Folder,
                Location = Path.Combine(Path.GetTempPath() + @"FileSite_EM\Logs"),
                FolderName = Path.Combine(this.Name, "EM_BulkFiler"),
                LogName = "BulkFiler*.log",
                DisplayMessage = true,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            locations.Add(new()
            {
                Message = "EM Filing Logs",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Interwoven\\WorkSite"),
                FolderName = Path.Combine(this.Name, "EM_Filing"),
                LogName = "iwovEFSDB.log",
                DisplayMessage = true,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            // Hands the entries to GetLogInfo in the same way as GetConfiguration does.
            GetLogInfo(locations, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        /// <summary>
        /// Rebuilds both registry lists from scratch and then appends further keys, so repeated
        /// calls do not pile up old entries. The product tree and the add-in keys are read from the
        /// 32-bit view on every OS. On a 64-bit OS the same paths are read again from the 64-bit
        /// view and appended. The method ends by sanitizing and then exporting.
        /// </summary>
        public override void GetRegistry()
        {
            WorkSiteUtil.PrintLine("\t\tCapturing DeskSite Registry Information", _settings.IsVerbose);
            // These two reads are assignments, not AddRange, so anything captured by an earlier
            // call is dropped here. They must come before every append below.
            this.CurrentUserRegistry = RegKeyUtil.GetCurrentUserSubKeys(@"Software\Interwoven\WorkSite");
            this.LocalMachineRegistry = RegKeyUtil.GetLocalMachineSubKeys(@"Software\Interwoven\WorkSite", RegistryView.Registry32);

            //NRL File Association
            this.CurrentUserRegistry.AddRange(RegKeyUtil.GetCurrentUserSubKeys(@"Software\Classes\Nrl"));
            this.CurrentUserRegistry.AddRange(RegKeyUtil.GetCurrentUserSubKeys(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.nrl"));
            // This classes key is read from the 64-bit view only, whatever the OS bitness.
            this.LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"Software\Classes\Nrl", RegistryView.Registry64));

            //Outlook
            this.LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"Software\Microsoft\Office\Outlook\Addins\WorkSiteEmailManagement.Connect", RegistryView.Registry32));

            //Office
            this.LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"Software\Microsoft\Office\Word\Addins\WorkSiteOffice2007Addins.Connect", RegistryView.Registry32));
            this.LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"Software\Microsoft\Office\Excel\Addins\WorkSiteOffice2007Addins.Connect", RegistryView.Registry32));
            this.LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"Software\Microsoft\Office\PowerPoint\Addins\WorkSiteOffice2007Addins.Connect", RegistryView.Registry32));

            // On a 64-bit OS the two views are separate trees, so the same key paths return
            // different data. Their 64-bit results are added after the 32-bit ones in
            // LocalMachineRegistry.
            if (Environment.Is64BitOperatingSystem)
            {
                this.LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"Software\Interwoven\WorkSite", RegistryView.Registry64));

                //Outlook
                this.LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"Software\Microsoft\Office\Outlook\Addins\WorkSiteEmailManagement.Connect", RegistryView.Registry64));

                //Office
                this.LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"Software\Microsoft\Office\Word\Addins\WorkSiteOffice2007Addins.Connect", RegistryView.Registry64));
                this.LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"Software\Microsoft\Office\Excel\Addins\WorkSiteOffice2007Addins.Connect", RegistryView.Registry64));
                this.LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"Software\Microsoft\Office\PowerPoint\Addins\WorkSiteOffice2007Addins.Connect", RegistryView.Registry64));
            }

            // Both exports are written into the product folder that CheckInstallation creates,
            // after the passwords are removed. The last argument is true only for the HKLM export.
            SanitizeRegistry();
            WorkSiteUtil.RegistryExport(this.CurrentUserRegistry, Path.Combine(_settings.SupportPath, Name, "HKCU.txt"), Environment.Is64BitOperatingSystem, false);
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKCU.txt"));
            WorkSiteUtil.RegistryExport(this.LocalMachineRegistry, Path.Combine(_settings.SupportPath, Name, "HKLM.txt"), Environment.Is64BitOperatingSystem, true);
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKLM.txt"));
        }

        /// <summary>
        /// Removes every value named Password, in any letter case, from each captured current-user
        /// key below RegisteredServers, and keeps all other values and keys. For example, a key
        /// ending RegisteredServers\srv1 that holds Password and UserID keeps only UserID. It edits
        /// CurrentUserRegistry in place, so it has to run before RegistryExport, as GetRegistry
        /// arranges.
        /// </summary>
        public override void SanitizeRegistry()
        {
            // The prefix ends in a backslash, so only subkeys below RegisteredServers match, not
            // the RegisteredServers key itself. Comparison ignores case under the current culture.
            if (this.CurrentUserRegistry.Any(c => c.RegistryKeyName.StartsWith(@"HKEY_CURRENT_USER\Software\Interwoven\WorkSite\8.0\Common\Login\RegisteredServers\", StringComparison.CurrentCultureIgnoreCase)))
            {
                foreach (var registrySettings in this.CurrentUserRegistry.Where(c => c.RegistryKeyName.StartsWith(@"HKEY_CURRENT_USER\Software\Interwoven\WorkSite\8.0\Common\Login\RegisteredServers\", StringComparison.CurrentCultureIgnoreCase)))
                {
                    registrySettings.RegistryKeyValues.RemoveAll(c => c.Name.Equals("Password", StringComparison.CurrentCultureIgnoreCase));
                }
            }
        }

        /// <summary>
        /// Runs the prerequisite checks that apply to the found version and platform, then writes
        /// the missing-prerequisite summary. The Net451 check runs for either known platform. The
        /// rest depend on thresholds, which System.Version compares part by part from major to
        /// revision.
        /// </summary>
        public override void CheckPrerequisites()
        {
            WorkSiteUtil.PrintLine("\t\tChecking DeskSite Prerequisites", _settings.IsVerbose);

            // An empty Version means no install was found. No checks run then, but the summary
            // file is still written and recorded.
            if (!string.IsNullOrWhiteSpace(this.Version))
            {
                Version version = System.Version.Parse(this.Version);

                if (this.Platform == Bitness.x86)
                {
                    PrerequisitesUtil.Net451x86(this);

                    if (version > System.Version.Parse("9.3.2.0"))
                    {
                        PrerequisitesUtil.MSVisualCPP2015x86(this);
                    }
                    if (version < System.Version.Parse("9.3.5.31"))
                    {
                        PrerequisitesUtil.MSVisualCPP2005SP1x86(this);
                    }
                    if (version < System.Version.Parse("9.3.6.0"))
                    {
                        PrerequisitesUtil.MSVisualCPP2010x86(this);
                        PrerequisitesUtil.MSVisualCPP2013x86(this);
                    }
                    if (version < System.Version.Parse("9.3.6.300"))
                    {
                        PrerequisitesUtil.MSSQLCE35SP2x86(this);
                        // An x86 install on a 64-bit OS also has the 64-bit SQL CE runtime
                        // checked.
                        if (Environment.Is64BitOperatingSystem)
                        {
                            PrerequisitesUtil.MSSQLCE35SP2x64(this);
                        }
                    }
                    if (version > System.Version.Parse("9.3.6.300"))
                    {
                        PrerequisitesUtil.MSSQLCE40x86(this);
                        if (Environment.Is64BitOperatingSystem)
                        {
                            PrerequisitesUtil.MSSQLCE40x64(this);
                        }
                    }
                    if (version < System.Version.Parse("9.3.6.400"))
                    {
                        PrerequisitesUtil.Net35SP1x86(this);
                    }
                }
                else if (this.Platform == Bitness.x64)
                {
                    PrerequisitesUtil.Net451x64(this);

                    if (version > System.Version.Parse("9.3.2.0"))
                    {
                        PrerequisitesUtil.MSVisualCPP2015x64(this);
                    }
                    if (version < System.Version.Parse("9.3.5.31"))
                    {
                        PrerequisitesUtil.MSVisualCPP2005SP1x64(this);
                    }
                    if (version < System.Version.Parse("9.3.6.0"))
                    {
                        PrerequisitesUtil.MSVisualCPP2010x64(this);
                        PrerequisitesUtil.MSVisualCPP2013x64(this);
                    }
                    if (version < System.Version.Parse("9.3.6.300"))
                    {
                        // No OS test is needed here, because CheckInstallation sets Platform to
                        // x64 only inside its 64-bit OS branches.
                        PrerequisitesUtil.MSSQLCE35SP2x86(this);
                        PrerequisitesUtil.MSSQLCE35SP2x64(this);
                    }
                    if (version > System.Version.Parse("9.3.6.300"))
                    {
                        PrerequisitesUtil.MSSQLCE40x86(this);
                        PrerequisitesUtil.MSSQLCE40x64(this);
                    }
                    if (version < System.Version.Parse("9.3.6.400"))
                    {
                        PrerequisitesUtil.Net35SP1x64(this);
                    }
                }
            }

            //Write Prerequisite summary
            WorkSiteUtil.WriteMissingPrerequisiteSummary(this, Path.Combine(_settings.SupportPath, this.Name, "MissingPrereqSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, this.Name, "MissingPrereqSummary.txt"));
        }

        /// <summary>
        /// Runs the base implementation first and then adds individual files through
        /// CheckForWorkSiteFile, passing runHash on to each. It ends by writing FileSummary.txt and
        /// BlockedFiles.txt into the product folder and recording both paths.
        /// </summary>
        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing DeskSite File Information", _settings.IsVerbose);

            base.GetFileInformation(runHash);

            // nrt.ini is looked for in the Windows folder itself rather than in a system
            // subfolder.
            WorkSiteUtil.CheckForWorkSiteFile(this, Environment.GetFolderPath(Environment.SpecialFolder.Windows), "nrt.ini", runHash);

            if (Environment.Is64BitOperatingSystem)
            {
                // On 64-bit Windows, Sysnative is the alias through which a 32-bit process reaches
                // the real System32 without file-system redirection. The SpecialFolder.System
                // lookups below cover the folder the process sees by default, so the same DLL name
                // can be checked in two places.
                WorkSiteUtil.CheckForWorkSiteFile(this, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Sysnative\\"), "mhdll32.dll", runHash);
                WorkSiteUtil.CheckForWorkSiteFile(this, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Sysnative\\"), "odma32.dll", runHash);
                WorkSiteUtil.CheckForWorkSiteFile(this, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Sysnative\\"), "rulecls.dll", runHash);
                WorkSiteUtil.CheckForWorkSiteFile(this, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Sysnative\\"), "nrtms32.dll", runHash);
            }

            WorkSiteUtil.CheckForWorkSiteFile(this, Environment.GetFolderPath(Environment.SpecialFolder.System), "nrtms32.dll", runHash);
            WorkSiteUtil.CheckForWorkSiteFile(this, Environment.GetFolderPath(Environment.SpecialFolder.System), "rulecls.dll", runHash);
            WorkSiteUtil.CheckForWorkSiteFile(this, Environment.GetFolderPath(Environment.SpecialFolder.System), "mhdll32.dll", runHash);
            WorkSiteUtil.CheckForWorkSiteFile(this, Environment.GetFolderPath(Environment.SpecialFolder.System), "odma32.dll", runHash);

            // Both reports go into the folder created by CheckInstallation and are added to
            // filesCopied right after being written.
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, this.Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, this.Name, "FileSummary.txt"));

            WorkSiteUtil.WriteZoneIdentifier(this, Path.Combine(_settings.SupportPath, this.Name, "BlockedFiles.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, this.Name, "BlockedFiles.txt"));
        }

        /// <summary>
        /// Appends health-check results to HealthCheck in a fixed order and adds version-specific
        /// checks by comparing Version with thresholds. Every Version.Parse call here needs Version
        /// to hold a version string, so this method assumes CheckInstallation found the product. It
        /// finishes with GetLogLevel and CsarCheck.
        /// </summary>
        public override void RunHealthCheck()
        {
            WorkSiteUtil.PrintLine("\t\tRunning DeskSite Health Check", _settings.IsVerbose);

            //DeskSite
            HealthCheck.Add(HealthCheckUtil.CheckLegacyGridView(this.Platform));
            HealthCheck.Add(HealthCheckUtil.CheckBrowserSetting(this.Platform));
            if (System.Version.Parse(this.Version) > System.Version.Parse("9.0.6.0"))
            {
                HealthCheck.Add(HealthCheckUtil.CheckUseAttributeSelections(this.Platform));
            }
            HealthCheck.Add(HealthCheckUtil.CheckMaximumRows());
            HealthCheck.Add(HealthCheckUtil.CheckMaxRowsNonSearch());
            HealthCheck.Add(HealthCheckUtil.CheckMaxSelectionRows(this.Platform));
            HealthCheck.Add(HealthCheckUtil.CheckDelayedLogin(this.Platform));
            if (System.Version.Parse(this.Version) > System.Version.Parse("9.3.5.0"))
            {
                HealthCheck.Add(HealthCheckUtil.CheckUseAutomationOverDDE935(this.Platform));
                HealthCheck.Add(HealthCheckUtil.CheckEnableShellOpen(this.Platform));
                HealthCheck.Add(HealthCheckUtil.CheckDisableDefaultSuggestions935());
            }
            HealthCheck.Add(HealthCheckUtil.CheckUseSimpleMapi(this.Platform));
            HealthCheck.Add(HealthCheckUtil.CheckAlwaysUploadNewDocuments(this.Platform));
            HealthCheck.Add(HealthCheckUtil.CheckDoNotUseWildCards());
            HealthCheck.Add(HealthCheckUtil.CheckRestrictLeadingWildcardDescriptionSearch(this.Platform));
            HealthCheck.Add(HealthCheckUtil.CheckUpdateDatabaseFormsCaptions(this.Platform));
            HealthCheck.Add(HealthCheckUtil.CheckOrphanedDocs());
            if (System.Version.Parse(this.Version) < System.Version.Parse("9.3.5.0"))
            {
                HealthCheck.Add(HealthCheckUtil.CheckUseAutomationOverDDE(this.Platform));
            }
            if (System.Version.Parse(this.Version) > System.Version.Parse("9.3.3.0") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.5.0") && CsarUtil.Has934CSAR2557(this))
            {
                HealthCheck.Add(HealthCheckUtil.CheckDisableDefaultSuggestions935());
            }
            if (System.Version.Parse(this.Version) > System.Version.Parse("9.3.3.0") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.5.0") && !CsarUtil.Has934CSAR2557(this))
            {
                HealthCheck.Add(HealthCheckUtil.CheckDisableDefaultSuggestions());
            }
            if (System.Version.Parse(this.Version) < System.Version.Parse("9.3.0.0"))
            {
                HealthCheck.Add(HealthCheckUtil.CheckCacheHistory(this.Platform));
                HealthCheck.Add(HealthCheckUtil.CheckCacheRows(this.Platform));
            }

            //Outlook
            HealthCheck.Add(HealthCheckUtil.CheckOutlookBitness());
            HealthCheck.Add(HealthCheckUtil.CheckOutlookCacheMode());
            HealthCheck.Add(HealthCheckUtil.CheckDisableInboxFiler());
            HealthCheck.Add(HealthCheckUtil.CheckDisableSentFiler());

            //Middleware
            HealthCheck.Add(HealthCheckUtil.CheckMaxPaintRunCycle());
            HealthCheck.Add(HealthCheckUtil.CheckThreshold(this.Platform));

            //Components
            HealthCheck.Add(HealthCheckUtil.CheckShowEMToolbarOnReadEMail());
            HealthCheck.Add(HealthCheckUtil.CheckSearchInterval(this.Platform));

            if (System.Version.Parse(this.Version) > System.Version.Parse("9.3.1.0"))
            {
                HealthCheck.Add(HealthCheckUtil.CheckServerTimeOut(this.Platform));
            }
            if (System.Version.Parse(this.Version) > System.Version.Parse("9.3.2.0"))
            {
                HealthCheck.Add(HealthCheckUtil.CheckSuppressUserConnectionPrompt(this.Platform));
                HealthCheck.Add(HealthCheckUtil.CheckSavetoSaveAs(this.Platform));
            }
            if (System.Version.Parse(this.Version) > System.Version.Parse("9.3.6.0"))
            {
                HealthCheck.Add(HealthCheckUtil.CheckZeroByteGate(this.Platform));
                HealthCheck.Add(HealthCheckUtil.CheckEnableSaveSyncOnSave(this.Platform));
                HealthCheck.Add(HealthCheckUtil.CheckUnSyncedSentItemsInterval(this.Platform));
            }
            if (System.Version.Parse(this.Version) < System.Version.Parse("9.3.6.500"))
            {
                HealthCheck.Add(HealthCheckUtil.CheckUseNewAdobeAPIAndCSAR(this.Platform, CsarUtil.Has936CSAR2731(this)));
            }
            if (System.Version.Parse(this.Version) > System.Version.Parse("9.3.6.500"))
            {
                HealthCheck.Add(HealthCheckUtil.CheckUseNewAdobeAPI(this.Platform));
            }
            if (System.Version.Parse(this.Version) > System.Version.Parse("9.3.6.700"))
            {
                HealthCheck.Add(HealthCheckUtil.CheckSMIMEInMessageClass(this.Platform));
            }

            HealthCheck.Add(HealthCheckUtil.CheckOpenAsReadOnlyTypes(this.Platform));
            HealthCheck.Add(HealthCheckUtil.CheckRenderForMonitorDPI());

            //Adobe
            if (!string.IsNullOrWhiteSpace(WorkSiteUtil.GetVersionFromAppPath("AcroRd32.exe")))
            {
                // Added only when WorkSiteUtil.GetVersionFromAppPath returns a non-blank version
                // for AcroRd32.exe.
                HealthCheck.Add(HealthCheckUtil.CheckAdobeProtectedMode(this.Platform));
            }

            //Outlook Add-in
            HealthCheck.Add(HealthCheckUtil.CheckUseHiFiDocVe(this.Platform));

            //Office Add-in
            HealthCheck.Add(HealthCheckUtil.Check9xWordLoadBehavior(this.Platform));
            HealthCheck.Add(HealthCheckUtil.Check9xExcelLoadBehavior(this.Platform));
            HealthCheck.Add(HealthCheckUtil.Check9xPowerPointLoadBehavior(this.Platform));

            // E-Mail Addin
            HealthCheck.Add(HealthCheckUtil.Check9xEMLoadBehavior(this.Platform));
            HealthCheck.Add(HealthCheckUtil.Check9xWordDoNotDisable());
            HealthCheck.Add(HealthCheckUtil.Check9xExcelDoNotDisable());
            HealthCheck.Add(HealthCheckUtil.Check9xPowerPointDoNotDisable());
            HealthCheck.Add(HealthCheckUtil.Check9xEMDoNotDisable());

            // Runs after every check above has been added. GetLogLevel may set HasVerboseLogging,
            // and CsarCheck calls the CsarUtil methods for the version's range.
            GetLogLevel();
            CsarCheck();
        }

        private void CsarCheck()
        {
            RegistryView rv = this.Platform == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;

            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.6.800") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.6.820"))
            {
                CsarUtil.Has936CSAR2781(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.6.700") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.6.738"))
            {
                CsarUtil.Has936CSAR2748(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.6.600") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.6.603"))
            {
                CsarUtil.Has936CSAR2746(this);
                CsarUtil.Has936CSAR2738(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.6.500") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.6.505"))
            {
                CsarUtil.Has936CSAR2770(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.6.400") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.6.424"))
            {
                CsarUtil.Has936CSAR2731(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.6.300") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.6.323"))
            {
                CsarUtil.Has936CSAR2747(this);
                CsarUtil.Has936CSAR2743(this);
                // Checked only when the key exists, the value exists and the value reads as 1. The
                // existence tests come first, so the UInt32 read only happens on a value that is
                // present. All three calls use the view taken from Platform.
                if (RegKeyUtil.HKLMExists(@"SOFTWARE\Interwoven\WorkSite\Client\Coauthoring", rv) && RegKeyUtil.HKLMValueExists(@"SOFTWARE\Interwoven\WorkSite\Client\Coauthoring", "Is Coauthoring Installed", rv) && RegKeyUtil.GetLocalMachineUInt32(@"SOFTWARE\Interwoven\WorkSite\Client\Coauthoring", "Is Coauthoring Installed", rv) == 1)
                {
                    CsarUtil.Has936CSAR2742(this);
                }
                CsarUtil.HasDS936CSAR2732(this);
                CsarUtil.Has936CSAR2731(this);
                CsarUtil.Has936CSAR2730(this);
                CsarUtil.Has936CSAR2727v2(this);
                CsarUtil.Has936CSAR2726(this);
                CsarUtil.Has936CSAR2725(this);
                CsarUtil.Has936CSAR2723v2(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.6.86") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.6.97"))
            {
                CsarUtil.Has936CSAR2731(this);
                CsarUtil.Has936CSAR2722(this);
                CsarUtil.Has936CSAR2717(this);
                CsarUtil.Has936CSAR2713(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.6.76") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.6.86"))
            {
                CsarUtil.Has936CSAR2731(this);
                CsarUtil.Has936CSAR2707(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.6.0") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.6.76"))
            {
                CsarUtil.Has936CSAR2731(this);
                CsarUtil.Has936CSAR2715(this);
                CsarUtil.Has936CSAR2703(this);
                CsarUtil.Has936CSAR2695(this);
                CsarUtil.Has936CSAR2691(this);
                CsarUtil.Has936CSAR2684(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.5.0") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.6.0"))
            {
                CsarUtil.Has936CSAR2731(this);
                CsarUtil.Has935CSAR2729(this);
                CsarUtil.Has935CSAR2728(this);
                CsarUtil.Has935CSAR2709(this);
                CsarUtil.Has935CSAR2685(this);
                CsarUtil.Has935CSAR2667(this);
                CsarUtil.Has935CSAR2665(this);
                CsarUtil.Has935CSAR2657(this);
                CsarUtil.Has935CSAR2645v2(this);
                CsarUtil.Has935CSAR2627(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.4.0") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.5.0"))
            {
                CsarUtil.Has934CSAR2739(this);
                CsarUtil.Has936CSAR2731(this);
                CsarUtil.Has934CSAR2725(this);
                CsarUtil.HasDS934CSAR2721(this);
                CsarUtil.Has934CSAR2676(this);
                CsarUtil.Has934CSAR2658(this);
                CsarUtil.Has934CSAR2634(this);
                CsarUtil.Has934CSAR2596(this);
                CsarUtil.Has934CSAR2574(this);
                CsarUtil.Has934CSAR2560(this);
                CsarUtil.Has934CSAR2557(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.3.39") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.4.0"))
            {
                CsarUtil.Has936CSAR2731(this);
                CsarUtil.Has933CSAR2695(this);
                CsarUtil.Has933CSAR2639(this);
                CsarUtil.Has933CSAR2581(this);
                CsarUtil.Has933CSAR2580(this);
                CsarUtil.Has933CSAR2578(this);
                CsarUtil.Has933CSAR2575(this);
                CsarUtil.Has934CSAR2574(this);
                CsarUtil.Has934CSAR2557(this);
                CsarUtil.Has933CSAR2552(this);
                CsarUtil.Has933CSAR2527(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.3.0") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.3.27"))
            {
                CsarUtil.Has936CSAR2731(this);
                CsarUtil.Has933CSAR2575(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.2.0") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.3.0"))
            {
                CsarUtil.Has936CSAR2731(this);
                CsarUtil.Has932CSAR2628(this);
                CsarUtil.Has932CSAR2597(this);
                CsarUtil.Has933CSAR2575(this);
                CsarUtil.Has932CSAR2493(this);
                CsarUtil.Has932CSAR2472(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.1.0") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.2.0"))
            {
                CsarUtil.Has936CSAR2731(this);
                CsarUtil.Has931CSAR2693(this);
                CsarUtil.Has931CSAR2653(this);
                CsarUtil.Has931CSAR2644(this);
                CsarUtil.Has933CSAR2575(this);
                CsarUtil.HasDS931CSAR2548(this);
                CsarUtil.Has931CSAR2523(this);
                CsarUtil.Has931CSAR2516(this);
                CsarUtil.Has931CSAR2515(this);
                CsarUtil.Has931CSAR2511(this);
                CsarUtil.Has931CSAR2490(this);
                CsarUtil.Has931CSAR2448(this);
                CsarUtil.Has931CSAR2423(this);
                CsarUtil.Has931CSAR2413(this);
                CsarUtil.Has931CSAR2404(this);
                CsarUtil.Has931CSAR2336(this);
                CsarUtil.Has931CSAR2266v2(this);
                CsarUtil.Has931CSAR2228(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.0.0") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.1.0"))
            {
                CsarUtil.Has933CSAR2575(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.0.6.136") && System.Version.Parse(this.Version) < System.Version.Parse("9.1.0.0"))
            {
                CsarUtil.Has90U6MRCSAR2655(this);
                CsarUtil.Has90U6MRCSAR2462(this);
                CsarUtil.Has90U6MRCSAR2412(this);
                CsarUtil.Has90U6MRCSAR2388(this);
                CsarUtil.Has90U6MRCSAR2368(this);
                CsarUtil.Has90U6MRCSAR2363(this);
                CsarUtil.Has90U6MRCSAR2336(this);
                CsarUtil.Has90U6MRCSAR2326(this);
                CsarUtil.Has90U6MRCSAR2297(this);
                CsarUtil.Has90U6MRCSAR2271(this);
                CsarUtil.Has90U6MRCSAR2265(this);
                CsarUtil.Has90U6MRCSAR2221(this);
                CsarUtil.Has90U6MRCSAR2184(this);
                CsarUtil.HasDS90U6MRCSAR2174(this);
                CsarUtil.Has90U6MRCSAR2171(this);
                CsarUtil.Has90U6MRCSAR2170(this);
            }
            // The third part compares as a number, so only 8.5.3006 builds from revision 93 upward
            // match.
            if (System.Version.Parse(this.Version) >= System.Version.Parse("8.5.3006.93") && System.Version.Parse(this.Version) < System.Version.Parse("8.5.3007.0"))
            {
                CsarUtil.Has85SP3CSAR2377(this);
                CsarUtil.Has85SP3CSAR2257(this);
                CsarUtil.Has85SP3CSAR2214(this);
                CsarUtil.Has85SP3CSAR2037(this);
                CsarUtil.Has85SP3CSAR2006(this);
                CsarUtil.Has85SP3CSAR1911(this);
                CsarUtil.Has85SP3CSAR1839(this);
                CsarUtil.Has85SP3CSAR1663(this);
                CsarUtil.Has85SP3CSAR1630(this);
            }
        }

        /// <summary>
        /// Sets HasVerboseLogging when any of three client logging values, or any of six
        /// WorkSiteUtil component checks, reports verbose logging. It only ever sets the flag to
        /// true, and never resets it to false.
        /// </summary>
        private void GetLogLevel()
        {
            RegistryView rv = this.Platform == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;
            bool IsEnabled = false;
            bool IsTrace = false;
            bool IsVere = false;

            //DeskSite
            if (RegKeyUtil.HKCUValueExists(@"Software\Interwoven\WorkSite\8.0\DeskSite", "DebugLog"))
            {
                // For each value, the current-user setting wins. When it exists, the machine value
                // is not read at all, so user 0 with machine 1 leaves the flag false. Only a
                // stored 1 counts; 2 does not. Current-user reads take no view, while machine
                // reads use rv.
                IsEnabled = RegKeyUtil.GetCurrentUserUInt32(@"Software\Interwoven\WorkSite\8.0\DeskSite", "DebugLog") == 1;
            }
            else if (RegKeyUtil.HKLMValueExists(@"Software\Interwoven\WorkSite\8.0\DeskSite", "DebugLog", rv))
            {
                IsEnabled = RegKeyUtil.GetLocalMachineUInt32(@"Software\Interwoven\WorkSite\8.0\DeskSite", "DebugLog", rv) == 1;
            }

            if (RegKeyUtil.HKCUValueExists(@"Software\Interwoven\WorkSite\8.0\DeskSite", "ToFile"))
            {
                IsTrace = RegKeyUtil.GetCurrentUserUInt32(@"Software\Interwoven\WorkSite\8.0\DeskSite", "ToFile") == 1;
            }
            else if (RegKeyUtil.HKLMValueExists(@"Software\Interwoven\WorkSite\8.0\DeskSite", "ToFile", rv))
            {
                IsTrace = RegKeyUtil.GetLocalMachineUInt32(@"Software\Interwoven\WorkSite\8.0\DeskSite", "ToFile", rv) == 1;
            }

            if (RegKeyUtil.HKCUValueExists(@"Software\Interwoven\WorkSite\8.0\DeskSite", "LogMessage"))
            {
                IsVere = RegKeyUtil.GetCurrentUserUInt32(@"Software\Interwoven\WorkSite\8.0\DeskSite", "LogMessage") == 1;
            }
            else if (RegKeyUtil.HKLMValueExists(@"Software\Interwoven\WorkSite\8.0\DeskSite", "LogMessage", rv))
            {
                IsVere = RegKeyUtil.GetLocalMachineUInt32(@"Software\Interwoven\WorkSite\8.0\DeskSite", "LogMessage", rv) == 1;
            }

            // || stops at the first true operand, so once a registry flag is set the WorkSiteUtil
            // checks after it are not called.
            if (IsEnabled || IsTrace || IsVere ||
                WorkSiteUtil.IsMiddlewareVerbose(this.Platform) ||
                WorkSiteUtil.IsIManExtVerbose(this.Platform) ||
                WorkSiteUtil.IsIntegrationVerbose(this.Platform) ||
                WorkSiteUtil.IsNrlVerbose(this.Platform) ||
                WorkSiteUtil.IsEMVerbose(this.Platform) ||
                WorkSiteUtil.IsEFSVerbose(this.Platform))
            {
                // Nothing in this method clears the flag, so a true value from an earlier call
                // stays true.
                this.HasVerboseLogging = true;
            }
        }
    }
}
