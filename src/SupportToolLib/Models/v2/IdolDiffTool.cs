/*
 * Detects the Diff Tool Windows service by reading the ImagePath value of its service key in the
 * 64-bit registry view. When that path leads to an existing file, it records the install folder,
 * the four-part file version and the bitness. The later steps gather .cfg files, current and
 * archived logs, a missing-prerequisite summary and a file summary into "WorkSite Indexer\<Name>"
 * under the support path, adding each output to the settings' tracking lists. CheckInstallation
 * has to run first, because GetConfiguration, GetLogs and CheckPrerequisites read the InstallPath
 * and Platform it sets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using SupportTool;
using SupportTool.Models;
using Framework = SupportTool.Framework;
namespace SupportToolLib.Models.v2
{
    public class IdolDiffTool : Server, IProduct
    {
        /// <summary>
        /// NonSerialized keeps the settings out of serialized copies; it supplies IsVerbose,
        /// SupportPath and the filesCopied and directoryCreated lists that the working methods use.
        /// </summary>
        [NonSerialized] private readonly Settings _settings;

        public IdolDiffTool()
        {
            Name = "WorkSite Diff Tool";
        }

        public IdolDiffTool(Settings settings)
        {
            _settings = settings;
            Name = "WorkSite Diff Tool";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for WorkSite Diff Tool: ", _settings.IsVerbose);

            //Checking to see if the File path is in the Registry-Services
            if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\WorkSite DiffTool", "ImagePath", Microsoft.Win32.RegistryView.Registry64)))
            {
                // Reached only when ImagePath is non-blank; the value is read again and reduced to
                // a bare file path by GetFilePathFromServiceImagePath.
                var fileName = RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\WorkSite DiffTool", "ImagePath", Microsoft.Win32.RegistryView.Registry64);
                fileName = WorkSiteUtil.GetFilePathFromServiceImagePath(fileName);

                // Install details are recorded only if that file exists, so a service entry
                // pointing at a missing executable leaves these fields untouched.
                if (File.Exists(fileName))
                {
                    InstallPath = Path.GetDirectoryName(fileName);
                    IsInstalled = true;
                    var info = FileVersionInfo.GetVersionInfo(fileName);
                    Version = $"{info.FileMajorPart}.{info.FileMinorPart}.{info.FileBuildPart}.{info.FilePrivatePart}";
                    // A true result from IsExe64Bit gives x64 and anything else gives x86;
                    // CheckPrerequisites chooses its runtime checks from this value.
                    Platform = WorkSiteUtil.IsExe64Bit(fileName) ? Bitness.x64 : Bitness.x86;
                }
            }
            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);

                // The product folder is created only when it is missing, and only then are it and
                // its "WorkSite Indexer" parent added to directoryCreated, so a repeat run records
                // nothing new.
                if (Directory.Exists(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name)) == false)
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer"));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name));
                }
            }
            else
            {
                // Clears InstallPath and Version so later steps see no install; Platform keeps
                // whatever value it already held.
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
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite Diff Tool settings", _settings.IsVerbose);
            var files = new List<LogInfo>();
            files.Add(new LogInfo
            {
                Message = "WorkSite Diff Tool Config",
                Type = LogType.Folder,
                Location = InstallPath,
                FolderName = Path.Combine("WorkSite Indexer", Name, "conf"),
                LogName = "*.cfg",
                DisplayMessage = false,
                SearchOption = SearchOption.AllDirectories
            });

            GetLogInfo(files, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite Diff Tool Logs", _settings.IsVerbose);
            var files = new List<LogInfo>();
            // Reads LogDirectory from the [Logging] section of the product's .cfg file in the
            // install folder; this file name is a literal and is not built from Name.
            var directory = FileUtil.GetIniFileString(Path.Combine(InstallPath, "WorkSite Diff Tool.cfg"), "Logging", "LogDirectory");
            // A relative value is resolved against the install folder, e.g. InstallPath C:\Svc
            // with "logs" gives C:\Svc\logs, while a rooted value such as D:\Logs is kept as is.
            if (!Path.IsPathRooted(directory))
            {
                directory = Path.Combine(InstallPath, directory);
            }
            // Current logs are taken only from the top level of that folder, but the *.zip entry
            // below searches every subfolder; both target the same logs folder.
            files.Add(new LogInfo
            {
                Message = "WorkSite Diff Tool Logs",
                Type = LogType.Folder,
                Location = directory,
                FolderName = Path.Combine("WorkSite Indexer", Name, "logs"),
                LogName = "*.log",
                DisplayMessage = false,
                SearchOption = SearchOption.TopDirectoryOnly
            });
            files.Add(new LogInfo
            {
                Message = "WorkSite Diff Tool Archived Logs",
                Type = LogType.Folder,
                Location = directory,
                FolderName = Path.Combine("WorkSite Indexer", Name, "logs"),
                LogName = "*.zip",
                DisplayMessage = false,
                SearchOption = SearchOption.AllDirectories
            });
            GetLogInfo(files, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void GetRegistry()
        {
        }

        public override void CheckPrerequisites()
        {
            WorkSiteUtil.PrintLine("\t\tChecking WorkSite Diff Tool Prerequisites", _settings.IsVerbose);
            // Each case runs the 2005 SP1 and 2010 C++ runtime checks for its architecture against
            // this product; a Platform outside x86 and x64 matches neither case, so no check runs.
            switch (Platform)
            {
                case Bitness.x86:
                    Framework.PrerequisitesUtil.MSVisualCPP2005SP1x86(this);
                    Framework.PrerequisitesUtil.MSVisualCPP2010x86(this);
                    break;
                case Bitness.x64:
                    Framework.PrerequisitesUtil.MSVisualCPP2005SP1x64(this);
                    Framework.PrerequisitesUtil.MSVisualCPP2010x64(this);
                    break;
            }

            WorkSiteUtil.WriteMissingPrerequisiteSummary(this,
                Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "MissingPrereqSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name,
                "MissingPrereqSummary.txt"));
        }

        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing WorkSite Diff Tool File Information", _settings.IsVerbose);
            // runHash is passed straight to the base implementation; this override adds only
            // FileSummary.txt and its entry in filesCopied.
            base.GetFileInformation(runHash);
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, "WorkSite Indexer", Name, "FileSummary.txt"));
        }
        
        public override void RunHealthCheck()
        {
        }
    }
}
