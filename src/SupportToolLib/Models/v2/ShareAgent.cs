/*
 * Detects a Share Agent install from the SHARE_AGENT_HOME environment variable and collects its
 * config file, Apache logs, environment variables and file summary into a per-product folder under
 * the support path. CheckInstallation must run first: it sets InstallPath and IsInstalled and
 * creates the SupportPath\Name folder that the later writers put their files in. Every copied file
 * and created directory is recorded in the shared Settings lists, filesCopied and
 * directoryCreated. The registry, prerequisite, antivirus and health-check steps have empty
 * bodies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SupportTool;
using SupportTool.Models;
using SupportToolLib.Models.Common;

namespace SupportToolLib.Models.v2
{
    public class ShareAgent : Server, IProduct
    {
        /// <summary>
        /// Marked NonSerialized so the settings object is kept out of any serialization of the
        /// product; the parameterless constructor leaves it null, and every non-empty method reads
        /// it.
        /// </summary>
        [NonSerialized]
        private readonly Settings _settings;

        public ShareAgent()
        {
            Name = "Share Agent";
        }

        public ShareAgent(Settings settings)
        {
            _settings = settings;
            Name = "Share Agent";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for Share Agent: ", _settings.IsVerbose);

            string dir = string.Empty;

            dir = WorkSiteUtil.GetPathFromEnvironmentVariable("SHARE_AGENT_HOME");

            // A blank or unset variable skips detection, so the else branch below reports Not
            // Found.
            if (!string.IsNullOrWhiteSpace(dir))
            {
                // The folder counts as an install only if shareagent.wsgi sits directly in it;
                // Version is not set on this path.
                if (File.Exists(Path.Combine(dir, "shareagent.wsgi")))
                {
                    InstallPath = dir;
                    IsInstalled = true;
                    Platform = Bitness.x64;
                }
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
                // Resets the detection fields so a stale earlier result cannot leave the product
                // marked as installed.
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
            WorkSiteUtil.PrintLine("\t\tGathering Share Agent settings", _settings.IsVerbose);
            var logPath = new List<LogInfo>();
            var dir = WorkSiteUtil.GetPathFromEnvironmentVariable("SHARE_AGENT_HOME");
            // When SHARE_AGENT_HOME is blank the list stays empty, yet GetLogInfo is still called
            // and the environment variable file is still written.
            if (!string.IsNullOrWhiteSpace(dir))
            {
                logPath.Add(new LogInfo
                {
                    Message = "Share Agent Config",
                    Type = LogType.Folder,
                    Location = dir,
                    FolderName = Path.Combine(Name, "Conf"),
                    LogName = "shareagent.conf",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });
            }


            GetLogInfo(logPath, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
            GetEnvironmentVariables();
            WorkSiteUtil.WriteEnvironmentVariables(this, Path.Combine(_settings.SupportPath, Name, "EnvironmentVariables.txt"));
            // The summary file is recorded in filesCopied by hand because
            // WriteEnvironmentVariables is given only a path, not the shared lists.
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "EnvironmentVariables.txt"));
        }

        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering Share Agent Logs", _settings.IsVerbose);
            var logPath = new List<LogInfo>();

            string dir = string.Empty;

            dir = WorkSiteUtil.GetPathFromEnvironmentVariable("APACHE_SERVER_ROOT");

            if (!string.IsNullOrWhiteSpace(dir))
            {
                logPath.Add(new LogInfo
                {
                    Message = "Share Agent Logs",
                    Type = LogType.Folder,
                    Location = Path.Combine(dir, @"logs\"),
                    FolderName = Path.Combine(Name, "Apache", "Logs"),
                    LogName = "shareagent*.log*",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });

                // Only the Apache parent folder is recorded here; the deeper Apache\Logs folder is
                // passed to GetLogInfo through FolderName.
                _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, "Apache"));
            }
            

            GetLogInfo(logPath, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetRegistry()
        {
            // Not Implemented for Share
        }

        public override void CheckPrerequisites()
        {
            // Not Implemented for this server
        }

        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing Share Agent File Information", _settings.IsVerbose);
            base.GetFileInformation(runHash);
            // Runs after base.GetFileInformation so the summary is written from the file data that
            // call has just gathered.
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
        }

        public override void RunHealthCheck()
        {
            // Not Implemented for this server
        }
    }
}
