/*
 * Detects the Communications Server for Exchange from the 32-bit registry and collects its OAuth
 * config, logs, registry keys, prerequisite results and file summary into SupportPath\Name.
 * CheckInstallation must run first, because it sets InstallPath, Version and Platform, which the
 * other methods use to find files, choose the registry view and pick the prerequisite checks.
 * GetRegistry loads the current-user and local-machine key lists and calls SanitizeRegistry to
 * strip credential values before writing HKCU.txt and HKLM.txt. Each output file is added to the
 * shared Settings.filesCopied list. The antivirus and health-check steps have empty bodies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using SupportTool;
using SupportTool.Framework;
using SupportTool.Models;
using SupportToolLib.Models.Common;

namespace SupportToolLib.Models.v2
{
    public class Wcse : Server, IProduct
    {
        /// <summary>
        /// Excluded from serialization; it is null after the parameterless constructor, and every
        /// non-empty method reads it.
        /// </summary>
        [NonSerialized]
        private readonly Settings _settings;

        public Wcse()
        {
            Name = "Communications Server for Exchange";
        }

        public Wcse(Settings settings)
        {
            _settings = settings;
            Name = "Communications Server for Exchange";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for Work Communications Server for Exchange: ", _settings.IsVerbose);


            // First layout: the imEmailSvc "Install Path" value is a folder, and it counts only if
            // imEmailSvc.exe exists in it.
            if (
                    !string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString("Software\\Interwoven\\WorkSite\\imEmailSvc", "Install Path",
                        RegistryView.Registry32))
                    &&
                    File.Exists(Path.Combine(RegKeyUtil.GetLocalMachineString("Software\\Interwoven\\WorkSite\\imEmailSvc", "Install Path",
                        RegistryView.Registry32), "imEmailSvc.exe")))
            {
                InstallPath =
                    RegKeyUtil.GetLocalMachineString("Software\\Interwoven\\WorkSite\\imEmailSvc", "Install Path",
                        RegistryView.Registry32);
                IsInstalled = true;
                var versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(Path.Combine(InstallPath, "imEmailSvc.exe"));
                Version = $"{versionInfo.FileMajorPart}.{versionInfo.FileMinorPart}.{versionInfo.FileBuildPart}.{versionInfo.FilePrivatePart}";
                Platform = Bitness.x86;
            }
            else if (
                    !string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString("Software\\Interwoven\\WorkSite\\imEMSSvc", "Service Path",
                        RegistryView.Registry32))
                    &&
                    File.Exists(
                        RegKeyUtil.GetLocalMachineString("Software\\Interwoven\\WorkSite\\imEMSSvc", "Service Path",
                            RegistryView.Registry32)))
            {
                // The folder of the service file becomes InstallPath, and the version is read from
                // imEMSSvc.exe inside that folder.
                InstallPath = Path.GetDirectoryName(RegKeyUtil.GetLocalMachineString("Software\\Interwoven\\WorkSite\\imEMSSvc", "Service Path",
                        RegistryView.Registry32));
                IsInstalled = true;
                var versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(Path.Combine(InstallPath, "imEMSSvc.exe"));
                Version = $"{versionInfo.FileMajorPart}.{versionInfo.FileMinorPart}.{versionInfo.FileBuildPart}.{versionInfo.FilePrivatePart}";
                Platform = Bitness.x86;
            }
            

            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                // Create directory for this server
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name));
                }
            }
            else
            {
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
                // Clears the detection fields when neither registry layout matches.
                InstallPath = string.Empty;
                IsInstalled = false;
                Version = string.Empty;
            }
        }

        public override void AntiVirusExclusionCheck()
        {
            // Not Implemented (No known Anti Virus Exclusions at this time)
        }

        public override void GetConfiguration()
        {
            WorkSiteUtil.PrintLine("\t\tGathering Work Communications Server for Exchange configs", _settings.IsVerbose);
            var logPath = new List<LogInfo>();
            logPath.Add(new LogInfo
            {
                Message = "WorkSite Communication Server (Exchange) OAuth config",
                Type = LogType.Folder,
                Location = InstallPath,
                FolderName = Path.Combine(Name, "config"),
                LogName = "OAuthConfig.config",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            GetLogInfo(logPath, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering Work Communications Server for Exchange Logs", _settings.IsVerbose);

            RegistryView regView;
            // CheckInstallation sets Platform to x86 on both detection paths, so after it runs
            // this picks the 32-bit view.
            if (Platform == Bitness.x64)
            {
                regView = RegistryView.Registry64;
            }
            else
            {
                regView = RegistryView.Registry32;
            }

            var logPath = new List<LogInfo>();

            // Unlike the folder entries, this one names a registry key and the value "Log File
            // Path" rather than a folder, and carries regView as RegistryBitness.
            logPath.Add(new LogInfo
            {
                Message = "WorkSite Communication Server (Exchange) Logs",
                Type = LogType.Registry,
                Location = @"SOFTWARE\Interwoven\Worksite\imEmailSvc",
                RegistryName = "Log File Path",
                FolderName = Path.Combine(Name, "logs"),
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly,
                RegistryBitness = regView
            });

            logPath.Add(new LogInfo
            {
                Message = "WorkSite Communication Server (Exchange) OAuth Log",
                Type = LogType.Folder,
                Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Temp", "EWS"),
                FolderName = Path.Combine(Name, "logs"),
                LogName = "WCSOauth.log",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            // The two text files in the install folder go to the same logs subfolder as the
            // registry-located and OAuth logs.
            logPath.Add(new LogInfo
            {
                Message = "WorkSite Communication Server (Exchange) FailedToStamp Log",
                Type = LogType.Folder,
                Location = InstallPath,
                FolderName = Path.Combine(Name, "logs"),
                LogName = "FailedToStampEmails.txt",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            logPath.Add(new LogInfo
            {
                Message = "WorkSite Communication Server (Exchange) SearchFolderFixCompletedUsers Log",
                Type = LogType.Folder,
                Location = InstallPath,
                FolderName = Path.Combine(Name, "logs"),
                LogName = "SearchFolderFixCompletedUsers.txt",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            // All four entries go to GetLogInfo in one call, together with the shared lists for
            // copied files and created folders.
            GetLogInfo(logPath, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetRegistry()
        {
            WorkSiteUtil.PrintLine("\t\tCapturing Work Communications Server for Exchange Registry Information", _settings.IsVerbose);

            RegistryView regView;
            if (Platform == Bitness.x64)
            {
                regView = RegistryView.Registry64;
            }
            else
            {
                regView = RegistryView.Registry32;
            }

            // Assigning the first call's result replaces any earlier list, and the later calls
            // append, so running this twice does not duplicate entries. The current-user keys take
            // no view argument.
            CurrentUserRegistry = RegKeyUtil.GetCurrentUserSubKeys(@"SOFTWARE\Interwoven\WorkSite\imEmailSvc");
            CurrentUserRegistry.AddRange(RegKeyUtil.GetCurrentUserSubKeys(@"Software\Interwoven\WorkSite\imSvcMgr"));
            CurrentUserRegistry.AddRange(RegKeyUtil.GetCurrentUserSubKeys(@"Software\Interwoven\WorkSite\imEMSSvc"));
            LocalMachineRegistry = RegKeyUtil.GetLocalMachineSubKeys(@"SOFTWARE\Interwoven\WorkSite\imEmailSvc", regView);
            LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"SOFTWARE\Interwoven\WorkSite\MIMETranslator", regView));
            LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"SOFTWARE\Interwoven\WorkSite\imEMSSvc", regView));
            // The MailboxAgent key sits under a separate vendor path but lands in the same HKLM
            // list.
            LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(@"SOFTWARE\Autonomy\Worksite\8.0\MailboxAgent", regView));

            // The final flag differs between the two exports, so the HKCU and HKLM files are
            // written with different export options. Credentials are removed first.
            SanitizeRegistry();
            WorkSiteUtil.RegistryExport(CurrentUserRegistry, Path.Combine(_settings.SupportPath, Name, "HKCU.txt"), Environment.Is64BitOperatingSystem, false);
            _settings.filesCopied.Add(
                   Path.Combine(_settings.SupportPath, Name, "HKCU.txt"));
            WorkSiteUtil.RegistryExport(LocalMachineRegistry, Path.Combine(_settings.SupportPath, Name, "HKLM.txt"), Environment.Is64BitOperatingSystem, true);
            _settings.filesCopied.Add(
                    Path.Combine(_settings.SupportPath, Name, "HKLM.txt"));
        }

        /// <summary>
        /// Removes credential values from the loaded HKLM entries in place, so it must run after
        /// the lists are filled and before they are exported. Key names are compared without regard
        /// to case, so the "Software" and "SOFTWARE" spellings below match the same entries. Only
        /// LocalMachineRegistry is changed.
        /// </summary>
        public override void SanitizeRegistry()
        {
            // The Any guard ensures the FirstOrDefault lookups below find an entry instead of
            // returning null.
            if (LocalMachineRegistry.Any(c => c.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imEmailSvc", StringComparison.CurrentCultureIgnoreCase)))
            {
                // Only the first entry with this exact key name has its values filtered; each call
                // removes every value whose name matches, ignoring case.
                LocalMachineRegistry.FirstOrDefault(o => o.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imEmailSvc", StringComparison.CurrentCultureIgnoreCase)).RegistryKeyValues.RemoveAll(p => p.Name.Equals("LogonID", StringComparison.CurrentCultureIgnoreCase));

                LocalMachineRegistry.FirstOrDefault(o => o.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imEmailSvc", StringComparison.CurrentCultureIgnoreCase)).RegistryKeyValues.RemoveAll(p => p.Name.Equals("Password", StringComparison.CurrentCultureIgnoreCase));

                LocalMachineRegistry.FirstOrDefault(o => o.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imEmailSvc", StringComparison.CurrentCultureIgnoreCase)).RegistryKeyValues.RemoveAll(p => p.Name.Equals("Exchange Administrator Password", StringComparison.CurrentCultureIgnoreCase));

                LocalMachineRegistry.FirstOrDefault(o => o.RegistryKeyName.Equals(@"HKEY_LOCAL_MACHINE\Software\Interwoven\WorkSite\imEmailSvc", StringComparison.CurrentCultureIgnoreCase)).RegistryKeyValues.RemoveAll(p => p.Name.Equals("SMTP Password", StringComparison.CurrentCultureIgnoreCase));
            }

            // StartsWith with a trailing backslash matches only subkeys below Databases, such as
            // ...\imEmailSvc\Databases\Main, not the Databases key itself.
            if (LocalMachineRegistry.Any(c => c.RegistryKeyName.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\Interwoven\WorkSite\imEmailSvc\Databases\", StringComparison.CurrentCultureIgnoreCase)))
            {
                foreach (var reg in LocalMachineRegistry.Where(c => c.RegistryKeyName.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\Interwoven\WorkSite\imEmailSvc\Databases\", StringComparison.CurrentCultureIgnoreCase)))
                {
                    // Removes both the username and the password value from each database subkey.
                    reg.RegistryKeyValues.RemoveAll(c => c.Name.Equals("Username", StringComparison.CurrentCultureIgnoreCase));
                    reg.RegistryKeyValues.RemoveAll(c => c.Name.Equals("Password", StringComparison.CurrentCultureIgnoreCase));
                }
            }
        }

        public override void CheckPrerequisites()
        {
            WorkSiteUtil.PrintLine("\t\tChecking  Work Communications Server for Exchange Prerequisites", _settings.IsVerbose);

            // Version is empty when the product was not found, so no checks run, but the summary
            // file is still written.
            if (!string.IsNullOrWhiteSpace(Version))
            {
                // The type is written as System.Version because the inherited Version property
                // hides the type name here.
                Version v = System.Version.Parse(Version);
                // 9.1.0.0+
                if (v >= System.Version.Parse("9.1.0.0"))
                {
                    PrerequisitesUtil.Net40x86(this);
                }
                else if (v < System.Version.Parse("9.1.0.0"))
                {
                    PrerequisitesUtil.MSVisualCPP2008SP1x86(this);
                    PrerequisitesUtil.Net35SP1x86(this);
                }
            }

            // The checks above take this product as their argument, and the summary written from
            // it goes into the SupportPath\Name folder.
            WorkSiteUtil.WriteMissingPrerequisiteSummary(this, Path.Combine(_settings.SupportPath, Name, "MissingPrereqSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "MissingPrereqSummary.txt"));
        }

        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing Work Communications Server for Exchange File Information", _settings.IsVerbose);
            base.GetFileInformation(runHash);
            // Written after base.GetFileInformation so the summary reflects the file data that
            // call has just gathered.
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
        }

        public override void RunHealthCheck()
        {
            // Not Implemented for Exchange
        }
    }
}
