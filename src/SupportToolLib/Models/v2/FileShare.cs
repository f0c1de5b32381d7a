/*
 * Detects a FileShare install from the CIFS "Service Path" registry value and, when one is found,
 * gathers its config files, logs, registry keys, prerequisite results and file details into a
 * folder named after the product under the support path. CheckInstallation has to run before the
 * other methods. It sets InstallPath, Version and Platform, and it creates the output folder that
 * GetRegistry, CheckPrerequisites and GetFileInformation write into. Platform then chooses the 32-
 * or 64-bit registry view for the later registry lookups. The paths produced are appended to the
 * shared lists held in Settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using SupportTool;
using SupportTool.Framework;
using SupportTool.Models;

namespace SupportToolLib.Models.v2
{
    public class FileShare : Server, IProduct
    {
        /// <summary>
        /// NonSerialized keeps the settings object out of the serialized form. The parameterless
        /// constructor leaves it null, and every non-empty method dereferences it, so calling those
        /// methods on such an instance throws NullReferenceException.
        /// </summary>
        [NonSerialized]
        private readonly Settings _settings;

        public FileShare()
        {
            Name = "FileShare";
        }

        public FileShare(Settings settings)
        {
            _settings = settings;
            Name = "FileShare";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for FileShare: ", _settings.IsVerbose);

            // The 64-bit registry view is tried first. The 32-bit view is consulted only when the
            // 64-bit value is empty or names a file that does not exist. To count as found, the
            // value must be non-empty and must also point to an existing file.
            if (!string.IsNullOrEmpty(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\CIFS", "Service Path", Microsoft.Win32.RegistryView.Registry64)) && File.Exists(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\CIFS", "Service Path", Microsoft.Win32.RegistryView.Registry64)))
            {
                var exe = RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\CIFS", "Service Path", Microsoft.Win32.RegistryView.Registry64);
                // Cuts the string at the last backslash to get the folder. For example,
                // "C:\Apps\FS\imFileShare.exe" becomes "C:\Apps\FS".
                InstallPath = exe.Remove(exe.LastIndexOf('\\'));
                IsInstalled = true;
                var version = System.Diagnostics.FileVersionInfo.GetVersionInfo(Path.Combine(InstallPath, "imFileShare.exe"));
                Version = string.Format("{0}.{1}.{2}.{3}", version.FileMajorPart, version.FileMinorPart, version.FileBuildPart, version.FilePrivatePart);
                // Platform records which registry view held the value, not the bitness of the
                // executable.
                Platform = Bitness.x64;
            }
            else if (!string.IsNullOrEmpty(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\CIFS", "Service Path", Microsoft.Win32.RegistryView.Registry32)) && File.Exists(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\CIFS", "Service Path", Microsoft.Win32.RegistryView.Registry32)))
            {
                var exe = RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\CIFS", "Service Path", Microsoft.Win32.RegistryView.Registry32);
                InstallPath = exe.Remove(exe.LastIndexOf('\\'));
                IsInstalled = true;
                var version = System.Diagnostics.FileVersionInfo.GetVersionInfo(Path.Combine(InstallPath, "imFileShare.exe"));
                Version = string.Format("{0}.{1}.{2}.{3}", version.FileMajorPart, version.FileMinorPart, version.FileBuildPart, version.FilePrivatePart);
                Platform = Bitness.x86;
            }

            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                // The output folder is added to directoryCreated only when this call creates it,
                // so a folder that already existed is not listed.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name));
                }
            }
            else
            {
                // On a miss, InstallPath and Version are reset to empty so later steps see no
                // install. Platform is left as it was.
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
                InstallPath = string.Empty;
                IsInstalled = false;
                Version = string.Empty;
            }
        }

        public override void AntiVirusExclusionCheck()
        {
        }

        public override void GetConfiguration()
        {
            WorkSiteUtil.PrintLine("\t\tGathering FileShare settings", _settings.IsVerbose);

            // Any Platform other than x86, including one never set by CheckInstallation, maps to
            // the 64-bit view. For example, x86 gives Registry32 and x64 gives Registry64.
            var fileShareHighestBitness = Platform == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;

            var logInfoList = new List<LogInfo>();

            // Both config entries are of type Registry. Instead of a folder, they name the CIFS
            // key and its "Service Path" value, and GetLogInfo turns that value into a search
            // location. The files are placed under "<Name>\conf" in the support path.
            logInfoList.Add(new LogInfo
            {
                Message = "WorkSite FileShare Logs",
                Type = LogType.Registry,
                Location = @"SOFTWARE\Interwoven\Worksite\CIFS",
                RegistryName = "Service Path",
                FolderName = Path.Combine(Name, "conf"),
                LogName = "config.xml",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly,
                RegistryBitness = fileShareHighestBitness
            });
            
            logInfoList.Add(new LogInfo
            {
                Message = "WorkSite FileShare Logs",
                Type = LogType.Registry,
                Location = @"SOFTWARE\Interwoven\Worksite\CIFS",
                RegistryName = "Service Path",
                FolderName = Path.Combine(Name, "conf"),
                LogName = "DmsSettings.config",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly,
                RegistryBitness = fileShareHighestBitness
            });
            
            // GetLogInfo receives the support path and both shared lists, so what it produces is
            // tracked together with the files this class records itself.
            GetLogInfo(logInfoList, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering FileShare Logs", _settings.IsVerbose);

            var fileShareHighestBitness = Platform == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;

            var logInfoList = new List<LogInfo>();

            // The three log entries share the "<Name>\logs" destination and differ only in their
            // file pattern. Each one searches the top folder only.
            logInfoList.Add(new LogInfo
            {
                Message = "WorkSite FileShare Logs",
                Type = LogType.Registry,
                Location = @"SOFTWARE\Interwoven\Worksite\CIFS",
                RegistryName = "Service Path",
                FolderName = Path.Combine(Name, "logs"),
                LogName = "imFileShare*.log",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly,
                RegistryBitness = fileShareHighestBitness
            });

            logInfoList.Add(new LogInfo
            {
                Message = "WorkSite FileShare Logs",
                Type = LogType.Registry,
                Location = @"SOFTWARE\Interwoven\Worksite\CIFS",
                RegistryName = "Service Path",
                FolderName = Path.Combine(Name, "logs"),
                LogName = "WFSExceptions.txt",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly,
                RegistryBitness = fileShareHighestBitness
            });

            logInfoList.Add(new LogInfo
            {
                Message = "WorkSite FileShare Logs",
                Type = LogType.Registry,
                Location = @"SOFTWARE\Interwoven\Worksite\CIFS",
                RegistryName = "Service Path",
                FolderName = Path.Combine(Name, "logs"),
                LogName = "WFSException-?????.pcap",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly,
                RegistryBitness = fileShareHighestBitness
            });
            
            GetLogInfo(logInfoList, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetRegistry()
        {
            WorkSiteUtil.PrintLine("\t\tCapturing FileShare Registry Information", _settings.IsVerbose);

            var fileShareHighestBitness = Platform == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;

            // The current-user key is read without a registry view argument. The local-machine key
            // uses the view chosen from Platform.
            CurrentUserRegistry = RegKeyUtil.GetCurrentUserSubKeys(@"Software\Interwoven\WorkSite\CIFS");
            LocalMachineRegistry = RegKeyUtil.GetLocalMachineSubKeys(@"Software\Interwoven\WorkSite\CIFS", fileShareHighestBitness);
            // Both exports are written into the product folder that CheckInstallation created, and
            // each path is added to filesCopied after it is written.
            WorkSiteUtil.RegistryExport(CurrentUserRegistry, Path.Combine(_settings.SupportPath, Name, "HKCU.txt"), Environment.Is64BitOperatingSystem, false);
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKCU.txt"));
            WorkSiteUtil.RegistryExport(LocalMachineRegistry, Path.Combine(_settings.SupportPath, Name, "HKLM.txt"), Environment.Is64BitOperatingSystem, true);
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKLM.txt"));
        }

        public override void CheckPrerequisites()
        {
            WorkSiteUtil.PrintLine("\t\tChecking FileShare Prerequisites", _settings.IsVerbose);

            // The VC++ 2013 check matching Platform is run. If Platform is neither x86 nor x64, no
            // check runs, but the summary file is still written and recorded.
            if (Platform == Bitness.x86)
            {
                PrerequisitesUtil.MSVisualCPP2013x86(this);
            }
            else if ((Platform == Bitness.x64))
            {
                PrerequisitesUtil.MSVisualCPP2013x64(this);
            }

            WorkSiteUtil.WriteMissingPrerequisiteSummary(this, Path.Combine(_settings.SupportPath, Name, "MissingPrereqSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "MissingPrereqSummary.txt"));
        }

        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing FileShare File Information", _settings.IsVerbose);
            // The base implementation runs first with the same runHash flag, and only then is
            // FileSummary.txt written for this product.
            base.GetFileInformation(runHash);

            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
        }

        public override void RunHealthCheck()
        {

        }
    }
}
