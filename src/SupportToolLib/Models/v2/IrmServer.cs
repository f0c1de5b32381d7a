/*
 * Detects the server through a Windows service's ImagePath in the 64-bit registry view and sets
 * InstallPath two folder levels above the binary's folder. It then gathers configuration and logs
 * relative to that root into a folder under SupportPath named after Name. CheckInstallation must
 * run before GetConfiguration and GetLogs, because both build every source path from InstallPath.
 * Each of those methods fills a list of LogInfo descriptors and passes it to GetLogInfo with the
 * filesCopied and directoryCreated lists from Settings.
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
    /// Detects IRM Server from the daldatiapmservice service entry it shares with the IRM Indexer;
    /// it counts as installed only when imcms.exe sits beside the service binary.
    /// </summary>
    public class IrmServer : Server, IProduct
    {
        /// <summary>
        /// Null after the parameterless constructor, and every non-empty override would then
        /// dereference it.
        /// </summary>
        [NonSerialized] private readonly Settings _settings;

        public IrmServer()
        {
            Name = "IRM Server";
        }

        public IrmServer(Settings settings)
        {
            _settings = settings;
            Name = "IRM Server";
        }

        public override void CheckInstallation()
        {
            PrintStatus("Checking for IRM Server: ", _settings.IsVerbose);
            
            // The value is read from the 64-bit registry view, once for this non-blank test and
            // again below to build the file path.
            if (!string.IsNullOrWhiteSpace(GetLocalMachineString("SYSTEM\\CurrentControlSet\\Services\\imanagepmservice", "ImagePath",
                RegistryView.Registry64)))
            {
                var filepath = GetFilePathFromServiceImagePath(
                    GetLocalMachineString("SYSTEM\\CurrentControlSet\\Services\\imanagepmservice", "ImagePath",
                        RegistryView.Registry64));
                // directorypath is computed before the existence check, but it is used only when
                // the service binary exists.
                var directorypath = Path.GetDirectoryName(filepath);
                if (File.Exists(filepath))
                {
                    // This class and IrmIndexer read the same service key; if imcms.exe and
                    // imindexer.exe both sit in the binary's folder, both report installed with
                    // the same InstallPath.
                    if (File.Exists(Path.Combine(directorypath, "imcms.exe")))
                    {
                        // Example: a binary at C:\R\a\b\svc.exe gives directorypath C:\R\a\b,
                        // GetDirectoryName then gives C:\R\a, and GetParent gives InstallPath
                        // C:\R.
                        InstallPath =
                            Directory.GetParent(Path.GetDirectoryName(directorypath)).ToString();
                        IsInstalled = true;
                        // Version comes from imcms.exe, not from the service binary, and Platform
                        // is fixed to x64.
                        var fileversinfo =
                            FileVersionInfo.GetVersionInfo(Path.Combine(directorypath, "imcms.exe"));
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
        /// empty, so the server adds nothing to those steps.
        /// </summary>
        public override void AntiVirusExclusionCheck()
        {
        }

        public override void GetConfiguration()
        {
            PrintLine("\t\tGathering IRM Server settings", _settings.IsVerbose);

            var logInfo = new List<LogInfo>();
            // Process .properties files keep their config\programs layout in the output.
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
                Message = "IRM Server yml config",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, "config"),
                FolderName = Path.Combine(Name, "config"),
                LogName = "application.yml",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            // TopDirectoryOnly stops this *.properties pattern from picking up config\programs
            // again.
            logInfo.Add(new LogInfo
            {
                Message = "IRM Server miscellaneous config",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, "config"),
                FolderName = Path.Combine(Name, "config"),
                LogName = "*.properties",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            logInfo.Add(new LogInfo
            {
                Message = "IRM Server Library Manager config",
                Type = LogType.Folder,
                Location = Path.Combine(InstallPath, "config"),
                FolderName = Path.Combine(Name, "config"),
                LogName = "libmgr.xml",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });

            // manifest.mf is read from the root of InstallPath and written into a META-INF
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
            PrintLine("\t\tGathering IRM Server Logs", _settings.IsVerbose);
            var logInfo = new List<LogInfo>();
            // The source uses Environment.MachineName as returned and the destination uses its
            // lowercase form, so on HOST01 logs\HOST01 is copied to logs\host01; the *.log*
            // pattern also catches rolled files such as app.log.1.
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
            // The parent folders above both machine-name destinations are recorded before
            // GetLogInfo runs.
            _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, "logs"));
            _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, "logs", "stdout"));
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
            PrintLine("\t\tCapturing IRM Server File Information", _settings.IsVerbose);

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
