/*
 * Detects the WorkSite email integration for Lotus Notes by finding iManLND.exe in the 32-bit
 * WorkSite client install root. It records the install path, version and x86 platform, then
 * creates a product folder under the support path. Later steps write into that folder: an
 * antivirus exclusion report, a file summary that adds Notes-side add-in DLLs, a missing
 * prerequisite summary and collected logs. The report and summary paths are appended to the shared
 * filesCopied list. Every step reads the Settings given to the constructor, and the health check
 * expects Version to hold the four-part string set by CheckInstallation.
 */
using System;
using Microsoft.Win32;
using SupportTool;
using SupportTool.Framework;
using SupportTool.Models;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using SupportToolLib.Models.v2;
using assemblyConst = System.Reflection.Assembly;
using CommonModel = SupportToolLib.Models.Common;

namespace SupportToolLib.Models.v2
{
    public class LotusNotes : SupportToolLib.Models.v2.Client, IProduct
    {
        /// <summary>
        /// NonSerialized keeps binary serialization from including the settings. The field is set
        /// only by the Settings constructor.
        /// </summary>
        [NonSerialized]
        private readonly Settings _settings;

        /// <summary>
        /// Leaves _settings null, so every step that reads it needs the other constructor.
        /// </summary>
        public LotusNotes()
        {
            Name = "Lotus Notes";
        }

        public LotusNotes(Settings settings)
        {
            _settings = settings;
            Name = "Lotus Notes";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for EM for Lotus Notes: ", _settings.IsVerbose);

            // Only the 32-bit registry view is consulted, and the executable must sit directly in
            // the install root rather than in a subfolder. With no 64-bit branch, Platform is
            // always x86 when the product is found.
            if ((String.IsNullOrEmpty(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\Client\Common\Installroot", "path", RegistryView.Registry32)) == false) && (File.Exists(Path.Combine(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\Client\Common\Installroot", "path", RegistryView.Registry32), "iManLND.exe"))))
            {
                // InstallPath is the install root itself here, not a product subfolder.
                InstallPath = RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\Client\Common\Installroot", "path", RegistryView.Registry32);

                IsInstalled = true;

                FileVersionInfo verInfo = FileVersionInfo.GetVersionInfo(Path.Combine(InstallPath, @"iManLND.exe"));
                Version = string.Format("{0}.{1}.{2}.{3}", verInfo.FileMajorPart, verInfo.FileMinorPart, verInfo.FileBuildPart, verInfo.FilePrivatePart);

                Platform = Bitness.x86;
            }

            if (IsInstalled == true)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);

                // The product folder is created at most once, and only a folder created here is
                // recorded in directoryCreated.
                if (Directory.Exists(Path.Combine(_settings.SupportPath, Name)) == false)
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name));
                }
            }
            else
            {
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);

                // On not-found, the path and version are cleared to empty strings so no earlier
                // values remain.
                InstallPath = String.Empty;
                IsInstalled = false;
                Version = String.Empty;
            }
        }

        public override void AntiVirusExclusionCheck()
        {
            WorkSiteUtil.PrintLine("\t\tChecking EM for Lotus Notes AntiVirus exclusions", _settings.IsVerbose);

            // The check runs only when an imanem folder exists in the current user's temp
            // directory. Otherwise no entry is added, but the report is still written.
            if (Directory.Exists(Path.Combine(Path.GetTempPath(), "imanem")))
            {
                CommonModel.AntiVirusExclusion avException = new CommonModel.AntiVirusExclusion();
                avException.Product = "EM for Lotus Notes";
                avException.Path = Path.Combine(Path.GetTempPath(), "imanem");
                // FileUtil.AntiVirusExclusionCheck is given a file path inside that folder, and
                // its result sets IsExcluded. That file path is then recorded in filesCopied.
                avException.IsExcluded = FileUtil.AntiVirusExclusionCheck(Path.Combine(Path.GetTempPath(), "imanem\\eicar.cmd"));
                _settings.filesCopied.Add(Path.Combine(Path.GetTempPath(), "imanem\\eicar.cmd"));

                AntiVirusExclusions.Add(avException);
            }

            // The report is written from this product's AntiVirusExclusions list whether or not an
            // entry was added above.
            WorkSiteUtil.WriteAntiVirusExclusions(this, Path.Combine(_settings.SupportPath, Name, "AntivirusExclusions.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "AntivirusExclusions.txt"));
        }

        public override void GetConfiguration()
        {
        }

        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing EM for Lotus Notes File Information", _settings.IsVerbose);

            // The base class gathers its file information first. The Notes-side files below are
            // added before the summary is written.
            base.GetFileInformation(runHash);

            // Runs only when the 32-bit Lotus Notes key exists. Its path value names the Notes
            // program folder that is searched for the four add-in DLLs, with runHash passed
            // through to each check.
            if (RegKeyUtil.HKLMExists(@"SOFTWARE\Lotus\Notes", RegistryView.Registry32))
            {
                string lotusNotesDir = RegKeyUtil.GetLocalMachineString(@"SOFTWARE\Lotus\Notes", "path", RegistryView.Registry32);
                WorkSiteUtil.CheckForWorkSiteFile(this, lotusNotesDir, "imanext.worksite.interop.dll", runHash);
                WorkSiteUtil.CheckForWorkSiteFile(this, lotusNotesDir, "imanNetGridEx.dll", runHash);
                WorkSiteUtil.CheckForWorkSiteFile(this, lotusNotesDir, "iManNetGridExRes.dll", runHash);
                WorkSiteUtil.CheckForWorkSiteFile(this, lotusNotesDir, "iManNotesExt.dll", runHash);
            }
            // The summary is written even when the Lotus Notes key is absent.
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
        }

        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering EM for Lotus Notes Logs", _settings.IsVerbose);

            List<LogInfo> logsInfo = new List<LogInfo>();

            // All five entries use one Message and one Logs folder under Name. The first four read
            // the LotusNotes subfolder and the last reads its parent WorkSite folder. Only this
            // first entry sets DisplayMessage to true.
            logsInfo.Add(new LogInfo { Message = "Lotus Notes Logs", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Interwoven\WorkSite\LotusNotes"), FolderName = Path.Combine(Name, "Logs"), LogName = "IManEMLNLibrary?.log", DisplayMessage = true, SearchOption = System.IO.SearchOption.TopDirectoryOnly });
            logsInfo.Add(new LogInfo { Message = "Lotus Notes Logs", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Interwoven\WorkSite\LotusNotes"), FolderName = Path.Combine(Name, "Logs"), LogName = "TreeFramework?.log", DisplayMessage = false, SearchOption = System.IO.SearchOption.TopDirectoryOnly });
            logsInfo.Add(new LogInfo { Message = "Lotus Notes Logs", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Interwoven\WorkSite\LotusNotes"), FolderName = Path.Combine(Name, "Logs"), LogName = "iManLND?.log", DisplayMessage = false, SearchOption = System.IO.SearchOption.TopDirectoryOnly });
            logsInfo.Add(new LogInfo { Message = "Lotus Notes Logs", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Interwoven\WorkSite\LotusNotes"), FolderName = Path.Combine(Name, "Logs"), LogName = "iManNotesCmds?.log", DisplayMessage = false, SearchOption = System.IO.SearchOption.TopDirectoryOnly });
            logsInfo.Add(new LogInfo { Message = "Lotus Notes Logs", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Interwoven\WorkSite"), FolderName = Path.Combine(Name, "Logs"), LogName = "DocViewCtrl?.log", DisplayMessage = false, SearchOption = System.IO.SearchOption.TopDirectoryOnly });

            GetLogInfo(logsInfo, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void CheckPrerequisites()
        {
            WorkSiteUtil.PrintLine("\t\tChecking EM for Lotus Notes Prerequisites", _settings.IsVerbose);

            // Only one prerequisite is tested. The summary written next reports what that test
            // recorded as missing.
            PrerequisitesUtil.MSVisualCPP2008SP1x86(this);

            WorkSiteUtil.WriteMissingPrerequisiteSummary(this, Path.Combine(_settings.SupportPath, Name, "MissingPrereqSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "MissingPrereqSummary.txt"));
        }

        /// <summary>
        /// The health check consists only of the version-gated CsarCheck.
        /// </summary>
        public override void RunHealthCheck()
        {
            CsarCheck();
        }

        private void CsarCheck()
        {
            if (System.Version.Parse(Version) >= System.Version.Parse("9.3.1.0") && System.Version.Parse(Version) < System.Version.Parse("9.3.2.0"))
            {
                CsarUtil.Has931CSAR2638v2(this);
            }
        }
    }
}
