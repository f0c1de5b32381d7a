/*
 * Detects a Ravn Solr Windows service and collects its configuration files, logs, registry keys
 * and a file summary into a per-product folder under the support path. CheckInstallation has to
 * run first. It derives InstallPath, Version and Platform from the service's registry entry, and
 * it creates the SupportPath\Name folder that the other methods write into. Files and folders made
 * along the way are added to the shared Settings lists filesCopied and directoryCreated.
 */
using Microsoft.Win32;
using SupportTool;
using SupportTool.Models;
using System;
using System.IO;

namespace SupportToolLib.Models.v2
{
    public class RavnSolr : Server, IProduct
    {
        /// <summary>
        /// Excluded from serialization and set only by the Settings constructor; every method below
        /// reads it, so a parameterless instance cannot run them.
        /// </summary>
        [NonSerialized]
        private readonly Settings _settings;

        public RavnSolr()
        {
            Name = "Ravn Solr";
        }

        public RavnSolr(Settings settings)
        {
            this._settings = settings;
            Name = "Ravn Solr";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for Ravn Solr: ", _settings.IsVerbose);
            // Detection depends on the RAVN-solr service's ImagePath in the 64-bit registry view;
            // a missing or blank value leaves the product reported as not installed.
            if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\RAVN-solr", "ImagePath", RegistryView.Registry64)))
            {
                string filePath = RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\RAVN-solr", "ImagePath", RegistryView.Registry64);
                filePath = WorkSiteUtil.GetFilePathFromServiceImagePath(filePath);
                if (File.Exists(filePath))
                {
                    // InstallPath is the parent of the executable's folder: for
                    // C:\Ravn\solr\bin\solr.exe the folder is C:\Ravn\solr\bin and InstallPath
                    // becomes C:\Ravn\solr.
                    InstallPath = Directory.GetParent(Path.GetDirectoryName(filePath)).ToString();
                    IsInstalled = true;
                    if (Directory.Exists(Path.Combine(InstallPath, @"solrData\lib")))
                    {
                        // The version comes from a jar name, e.g. solr-lib-8.4.1.jar gives 8.4.1;
                        // if several jars match, the first one GetFiles returns is used. With no
                        // lib folder or no match, Version is not assigned here.
                        string[] files = Directory.GetFiles(Path.Combine(InstallPath, @"solrData\lib"), "solr-lib-*.jar");
                        if (files.Length > 0)
                        {
                            string fileName = Path.GetFileNameWithoutExtension(files[0]).Replace("solr-lib-", "");
                            Version = fileName;
                        }
                    }
                    Platform = Bitness.x64;
                }
            }
            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                // Later methods write HKCU.txt, HKLM.txt and FileSummary.txt into this folder; it
                // is recorded in directoryCreated only when this call creates it.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name));
                }
            }
            else
            {
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
                // Clears detection results so a product that was not found carries no path or
                // version.
                InstallPath = string.Empty;
                IsInstalled = false;
                Version = string.Empty;
            }
        }

        public override void AntiVirusExclusionCheck()
        {
            return;
        }

        public override void GetConfiguration()
        {
            WorkSiteUtil.PrintLine("\t\tGathering Ravn Solr settings", _settings.IsVerbose);

            var list = new System.Collections.Generic.List<LogInfo>();

            //Solr files
            list.Add(new LogInfo { Message = "Ravn Solr", Type = LogType.Folder, Location = Path.Combine(InstallPath, "bin"), FolderName = Path.Combine(Name, "bin"), LogName = "solr.ini", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });
            list.Add(new LogInfo { Message = "Ravn Solr", Type = LogType.Folder, Location = Path.Combine(InstallPath, "bin"), FolderName = Path.Combine(Name, "bin"), LogName = "solr.in.cmd", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });

            GetLogInfo(list, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering Ravn Solr Logs", _settings.IsVerbose);
            
            var list = new System.Collections.Generic.List<LogInfo>();

            // The *.log* pattern matches current and rotated logs alike, e.g. solr.log and
            // solr.log.1, from server\logs only and not its subfolders.
            list.Add(new LogInfo { Message = "Ravn Solr", Type = LogType.Folder, Location = Path.Combine(InstallPath, @"server\logs\"), FolderName = Path.Combine(Name, "logs"), LogName = "*.log*", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly });

            GetLogInfo(list, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetRegistry()
        {
            WorkSiteUtil.PrintLine("\t\tCapturing Ravn Solr Registry Information", _settings.IsVerbose);

            // CheckInstallation sets Platform to x64 when it finds the service; any other Platform
            // value selects the 32-bit view.
            RegistryView view = Platform == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;

            CurrentUserRegistry = RegKeyUtil.GetCurrentUserSubKeys(@"SOFTWARE\RAVN\RAVN-solr");
            LocalMachineRegistry = RegKeyUtil.GetLocalMachineSubKeys(@"SOFTWARE\RAVN\RAVN-solr", view);

            // Both exports go into the folder created by CheckInstallation and are added to
            // filesCopied once written.
            WorkSiteUtil.RegistryExport(CurrentUserRegistry, Path.Combine(_settings.SupportPath, Name, "HKCU.txt"), Environment.Is64BitOperatingSystem, false);
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKCU.txt"));
            WorkSiteUtil.RegistryExport(LocalMachineRegistry, Path.Combine(_settings.SupportPath, Name, "HKLM.txt"), Environment.Is64BitOperatingSystem, true);
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKLM.txt"));
        }

        public override void CheckPrerequisites()
        {
            return;
        }

        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing Ravn Solr File Information", _settings.IsVerbose);
            
            // The base implementation runs before the summary is written from this instance.
            base.GetFileInformation(runHash);
            
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
        }

        public override void RunHealthCheck()
        {
            return;
        }
    }
}
