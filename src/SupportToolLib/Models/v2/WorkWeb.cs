/*
 * Detects a Work Web install from the WORKSITE_HOME environment path, accepting it only when
 * WorkWebServer\workwebserver.wsgi and the client's static index.html both exist, and reads the
 * version from a marker comment in that index.html. CheckInstallation must run first: it sets
 * InstallPath, Version and a fixed x64 Platform, and creates the product folder under SupportPath.
 * GetConfiguration copies the server's .py, .yaml and workwebserver.conf files, and GetLogs copies
 * Apache logs found under APACHE_SERVER_ROOT, both through the inherited GetLogInfo. Registry
 * capture and prerequisite checks do nothing here. The collecting methods share _settings for
 * verbosity, the output root, and the filesCopied and directoryCreated lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SupportToolLib.Models.Common;
using SupportTool;
using SupportTool.Models;

namespace SupportToolLib.Models.v2
{
    /// <summary>
    /// Basic Work Web 10.2 class to hold information about the application
    /// </summary>
    public class WorkWeb : Server, IProduct
    {
        /// <summary>
        /// Set only by the Settings constructor and read by every collecting method; its lists grow
        /// with each file and folder this product produces.
        /// </summary>
        [NonSerialized] private readonly Settings _settings;

        /// <summary>
        /// Creates a default version of the WorkWeb type
        /// </summary>
        public WorkWeb()
        {
            // Parameterless form for XmlSerializer via Server's XmlInclude list; _settings stays
            // unset.
            Name = "Work Web";
        }

        public WorkWeb(Settings settings)
        {
            _settings = settings;
            // Name is also the output folder under SupportPath.
            Name = "Work Web";
        }

        #region Common Members

        /// <summary>
        /// Checks to see if Work Web is installed on the machine
        /// </summary>
        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for Work Web: ", _settings.IsVerbose);

            var webPath = string.Empty;
            // The same WORKSITE_HOME path later anchors GetConfiguration; detection needs both the
            // wsgi file and the static index.html beneath it.
            webPath = WorkSiteUtil.GetPathFromEnvironmentVariable("WORKSITE_HOME");
            if (!string.IsNullOrWhiteSpace(webPath) &&
                File.Exists(Path.Combine(webPath, "WorkWebServer", "workwebserver.wsgi")) &&
                File.Exists(Path.Combine(webPath, "WorkWebServer\\venv\\Lib\\site-packages\\workclient\\static",
                    "index.html")))
            {
                // InstallPath is the WorkWebServer subfolder, which the inherited
                // GetFileInformation scans.
                InstallPath = Path.Combine(webPath, "WorkWebServer");
                IsInstalled = true;
                // ReadLines reads lazily and stops at the first line holding the version marker;
                // with no such line indexFile is null, so Version becomes null while IsInstalled
                // stays true.
                var indexFile =
                    File.ReadLines(Path.Combine(webPath, "WorkWebServer\\venv\\Lib\\site-packages\\workclient\\static",
                        "index.html"))
                        .SkipWhile(line => !line.Contains("<!-- version: "))
                        .FirstOrDefault();
                // 14 is the length of "<!-- version: "; the version runs from there to the next
                // space, so "<!-- version: 10.2.1 built on ..." yields "10.2.1" wherever the marker
                // sits in the line.
                Version = indexFile?.Substring(indexFile.IndexOf("<!-- version: ") + 14).Split(' ')[0];
                // x64 is set unconditionally; no 32-bit form is detected.
                Platform = Bitness.x64;
            }

            // Only a detected install gets its SupportPath\Name folder created and recorded in
            // directoryCreated.
            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name));
                }
            }
            else
            {
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
                // The not-found branch clears InstallPath and Version so nothing from an earlier
                // detection remains.
                InstallPath = string.Empty;
                IsInstalled = false;
                Version = string.Empty;
            }
        }

        public override void AntiVirusExclusionCheck()
        {
            //No Anti Virus Exceptions for this Product
        }

        /// <summary>
        /// Gathers configuration information for Work Web
        /// </summary>
        public override void GetConfiguration()
        {
            WorkSiteUtil.PrintLine("\t\tGathering Work Web settings", _settings.IsVerbose);
            // With WORKSITE_HOME unset the list stays empty and GetLogInfo copies nothing.
            var info = new List<LogInfo>();

            var webPath = string.Empty;
            webPath = WorkSiteUtil.GetPathFromEnvironmentVariable("WORKSITE_HOME");
            if (!string.IsNullOrWhiteSpace(webPath))
            {
                // The location ends in a backslash, which GetLogInfo strips so the WorkWebServer
                // folder itself is searched, top level only, with each entry's pattern; all three
                // land in Name\Conf.
                info.Add(new LogInfo

                {
                    Message = "Work Web Settings File",
                    Type = LogType.Folder,
                    Location = Path.Combine(webPath, "WorkWebServer\\"),
                    FolderName = Path.Combine(Name, "Conf"),
                    LogName = "*.py",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });

                info.Add(new LogInfo

                {
                    Message = "Work Web Log Settings",
                    Type = LogType.Folder,
                    Location = Path.Combine(webPath, "WorkWebServer\\"),
                    FolderName = Path.Combine(Name, "Conf"),
                    LogName = "*.yaml",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });

                // An exact file name works as a pattern, so only workwebserver.conf is taken.
                info.Add(new LogInfo

                {
                    Message = "Work Web Apache Settings",
                    Type = LogType.Folder,
                    Location = Path.Combine(webPath, "WorkWebServer\\"),
                    FolderName = Path.Combine(Name, "Conf"),
                    LogName = "workwebserver.conf",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });
            }
            GetLogInfo(info, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        /// <summary>
        /// Gathers logs for Work Web
        /// </summary>
        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering Work Web Logs", _settings.IsVerbose);
            var info = new List<LogInfo>();

            var apachePath = string.Empty;
            // APACHE_SERVER_ROOT locates the web server; without it no logs are gathered.
            apachePath = WorkSiteUtil.GetPathFromEnvironmentVariable("APACHE_SERVER_ROOT");
            if (!string.IsNullOrWhiteSpace(apachePath))
            {
                // Each pattern ends in *, so rotated files go along too, e.g. error.log* takes
                // error.log and error.log.1.
                info.Add(new LogInfo
                {
                    Message = "Work Web Apache Logs",
                    Type = LogType.Folder,
                    Location = Path.Combine(apachePath, "logs\\"),
                    FolderName = Path.Combine(Name, "Apache", "Logs"),
                    LogName = "workwebserver.log*",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });
                info.Add(new LogInfo
                {
                    Message = "Work Web Apache Logs",
                    Type = LogType.Folder,
                    Location = Path.Combine(apachePath, "logs\\"),
                    FolderName = Path.Combine(Name, "Apache", "Logs"),
                    LogName = "error.log*",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });
                info.Add(new LogInfo
                {
                    Message = "Work Web Apache Logs",
                    Type = LogType.Folder,
                    Location = Path.Combine(apachePath, "logs\\"),
                    FolderName = Path.Combine(Name, "Apache", "Logs"),
                    LogName = "im_error.log*",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly
                });
                // Name\Apache is recorded here before any copy; GetLogInfo itself records only the
                // Name\Apache\Logs folder it creates, and CreateDirectory makes the Apache parent
                // along with it.
                _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name, "Apache"));
            }
            // Each matching log is copied into Name\Apache\Logs, an existing copy first being
            // renamed with its last-write time.
            GetLogInfo(info, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        /// <summary>
        /// Gathers Registry information for Work Web
        /// </summary>
        public override void GetRegistry()
        {
            //No need for registry as Work Web does not use it
        }

        /// <summary>
        /// Caputres required prerequisite information for Work Web
        /// </summary>
        public override void CheckPrerequisites()
        {
            //For Work Web, Apache is needed and is installed with the product install/upgrade
        }

        /// <summary>
        /// Retrieves hashes and version for Work Web files
        /// </summary>
        /// <param name="runHash">Ability to cancel hash option</param>
        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing Work Web File Information", _settings.IsVerbose);
            // Runs Server's file scan over InstallPath, passing runHash through.
            base.GetFileInformation(runHash);

            // The summary goes into the product folder and its path is recorded in filesCopied.
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
        }

        /// <summary>
        /// No items for Work Web
        /// </summary>
        public override void RunHealthCheck()
        {
            //Nothing to Check
        }

        #endregion Common Members
    }
}
