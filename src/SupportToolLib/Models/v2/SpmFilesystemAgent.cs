/*
 * Detects the file system agent from a Windows service's ImagePath in the 64-bit registry view and
 * takes InstallPath to be the binary's folder. Version is read from the name of an agent jar file
 * in that folder, not from file version resources. Configuration and logs are collected from the
 * top level of InstallPath into conf and logs subfolders of the Name folder, so CheckInstallation
 * must run first. GetFileInformation adds a jar file check on top of the base file information
 * before it writes the summary.
 */
using System;
using System.Collections.Generic;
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
    public class SpmFilesystemAgent : Server, IProduct
    {
        /// <summary>
        /// Null after the parameterless constructor, and every non-empty override would then
        /// dereference it.
        /// </summary>
        [NonSerialized] private readonly Settings _settings;

        public SpmFilesystemAgent()
        {
            Name = "SPM File System Agent";
        }

        public SpmFilesystemAgent(Settings settings)
        {
            _settings = settings;
            Name = "SPM File System Agent";
        }

        public override void CheckInstallation()
        {
            PrintStatus("Checking for SPM File System Agent: ", _settings.IsVerbose);

            if (!string.IsNullOrWhiteSpace(
                GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\daldatia-agent-Filesystem", "ImagePath",
                    RegistryView.Registry64)))
            {
                var filepath =
                    GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\daldatia-agent-Filesystem", "ImagePath",
                        RegistryView.Registry64);

                filepath = GetFilePathFromServiceImagePath(filepath);

                if (File.Exists(filepath))
                {
                    InstallPath = Path.GetDirectoryName(filepath);
                    // Installation needs only the service binary; when no matching jar is found,
                    // Version is not assigned here.
                    IsInstalled = true;
                    if (Directory.Exists(InstallPath))
                    {
                        // Directory.GetFiles does not guarantee an order, so when several matching
                        // jars exist, any one of them may supply the version.
                        var agentJarFile = Directory.GetFiles(InstallPath, "blocks-agents-*.jar");
                        if (agentJarFile.Length > 0)
                        {
                            // Example: blocks-agents-abc-spm-releases-def.jar becomes
                            // blocks-agents-abc-spm-releases-def without its extension, then
                            // abc-spm-releases-def after Replace, then abc after Remove cuts at
                            // the release marker; without the marker the whole remainder is kept.
                            // Replace removes the prefix text wherever it occurs, not only at the
                            // start.
                            var versionString = Path.GetFileNameWithoutExtension(agentJarFile[0])
                                .Replace("blocks-agents-", "");
                            var releaseIndex = versionString.IndexOf("-spm-releases-");
                            if (releaseIndex >= 0)
                                versionString = versionString.Remove(releaseIndex);
                            Version = versionString;
                        }
                    }

                    // Platform is fixed to x64 whether or not a version was found.
                    Platform = Bitness.x64;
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
        /// empty, so the agent adds nothing to those steps.
        /// </summary>
        public override void AntiVirusExclusionCheck()
        {
        }

        public override void GetConfiguration()
        {
            PrintLine("\t\tGathering SPM File System Agent settings", _settings.IsVerbose);

            var logInfo = new List<LogInfo>();
            // All three configuration patterns read only the top level of InstallPath and land
            // together in Name\conf.
            logInfo.Add(new LogInfo
            {
                Message = "SPM File System Agent config",
                Type = LogType.Folder,
                Location = InstallPath,
                FolderName = Path.Combine(Name, "conf"),
                LogName = "*.cfg",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            logInfo.Add(new LogInfo
            {
                Message = "SPM File System Agent yml config",
                Type = LogType.Folder,
                Location = InstallPath,
                FolderName = Path.Combine(Name, "conf"),
                LogName = "*.yml",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            logInfo.Add(new LogInfo
            {
                Message = "SPM File System Agent xml config",
                Type = LogType.Folder,
                Location = InstallPath,
                FolderName = Path.Combine(Name, "conf"),
                LogName = "*.xml",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            GetLogInfo(logInfo, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetLogs()
        {
            PrintLine("\t\tGathering SPM File System Agent Logs", _settings.IsVerbose);

            var logInfo = new List<LogInfo>();
            // Logs are taken from the top level of InstallPath, not from a subfolder, and this
            // method adds no folders to directoryCreated.
            logInfo.Add(new LogInfo
            {
                Message = "SPM File System Agent Logs",
                Type = LogType.Folder,
                Location = InstallPath,
                FolderName = Path.Combine(Name, "logs"),
                LogName = "*.log",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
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
            PrintLine("\t\tCapturing SPM File System Agent File Information", _settings.IsVerbose);

            base.GetFileInformation(runHash);
            // Path.Combine with a single argument returns the pattern unchanged; the pattern
            // targets release-named agent jars in InstallPath.
            CheckForWorkSiteFile(this, InstallPath, Path.Combine("blocks-agents-*-spm-releases-v*.jar"), true);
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
