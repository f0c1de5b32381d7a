/*
 * Detects a WorkSite Web 8.0 install from the Web Components InstallPath registry value, trying
 * the 64-bit view before the 32-bit one, and accepts it only where bin\iManage.WorkSite.Web.dll
 * exists. CheckInstallation must run first: it sets InstallPath, Version and Platform and creates
 * the product folder under SupportPath that later methods write into. Platform then picks the
 * registry view for copying web.config and options.xml through the inherited GetLogInfo, for
 * reading HKLM keys, and for choosing prerequisite checks. The shared _settings supplies verbosity
 * and the output root, and gathers every produced file and folder in filesCopied and
 * directoryCreated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using Microsoft.Win32;
using SupportToolLib.Models.Common;
using SupportTool;
using SupportTool.Framework;
using SupportTool.Models;

namespace SupportToolLib.Models.v2
{
    /// <summary>
    /// Basic WorkSite Web 8.0 class to hold information about the application
    /// </summary>
    public class WorkSiteWeb : Server, IProduct
    {
        /// <summary>
        /// Set only by the Settings constructor, and read by every collecting method for verbosity,
        /// SupportPath and the filesCopied and directoryCreated lists it appends to.
        /// </summary>
        [NonSerialized] private readonly Settings _settings;

        /// <summary>
        /// Creates a default version of the WorkSiteWeb type
        /// </summary>
        public WorkSiteWeb()
        {
            // Parameterless form for XmlSerializer, which reaches this type through the XmlInclude
            // list on Server; it leaves _settings unset.
            Name = "WorkSite Web";
        }

        public WorkSiteWeb(Settings settings)
        {
            _settings = settings;
            // Name doubles as the folder name under SupportPath for every file this product
            // writes.
            Name = "WorkSite Web";
        }

        /// <summary>
        /// Checks to see if WorkSite Web is installed on the machine
        /// </summary>
        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for WorkSite Web: ", _settings.IsVerbose);

            // Check to see if 64 bit detection has data
            if (!string.IsNullOrEmpty(
                    RegKeyUtil.GetLocalMachineString("Software\\Interwoven\\WorkSite\\8.0\\Web Components",
                        "InstallPath", RegistryView.Registry64))
                &&
                File.Exists(Path.Combine(RegKeyUtil.GetLocalMachineString("Software\\Interwoven\\WorkSite\\8.0\\Web Components",
                            "InstallPath", RegistryView.Registry64),
                        "bin\\iManage.WorkSite.Web.dll")
                )
            )
            {
                // The 64-bit registry view wins when its InstallPath is set and the dll exists
                // below it; the 32-bit view is consulted only otherwise.
                InstallPath = RegKeyUtil.GetLocalMachineString("Software\\Interwoven\\WorkSite\\8.0\\Web Components",
                    "InstallPath", RegistryView.Registry64);
                IsInstalled = true;
                var info =
                    FileVersionInfo.GetVersionInfo(Path.Combine(InstallPath,
                        "bin\\iManage.WorkSite.Web.dll"));
                Version = string.Format("{0}.{1}.{2}.{3}", info.FileMajorPart, info.FileMinorPart, info.FileBuildPart,
                    info.FilePrivatePart);
                // Platform later selects the registry view in GetConfiguration and GetRegistry and
                // the x64 prerequisite set in CheckPrerequisites.
                Platform = Bitness.x64;
            }
            else if (
                !string.IsNullOrEmpty(
                    RegKeyUtil.GetLocalMachineString("Software\\Interwoven\\WorkSite\\8.0\\Web Components",
                        "InstallPath", RegistryView.Registry32))
                &&
                File.Exists(Path.Combine(RegKeyUtil.GetLocalMachineString("Software\\Interwoven\\WorkSite\\8.0\\Web Components",
                            "InstallPath", RegistryView.Registry32),
                        "bin\\iManage.WorkSite.Web.dll")
                )
            )
            {
                string tempStr =
                    RegKeyUtil.GetLocalMachineString("Software\\Interwoven\\WorkSite\\8.0\\Web Components",
                        "InstallPath",
                        RegistryView.Registry32);
                // A trailing backslash is trimmed, so "C:\Web\Components\" and "C:\Web\Components"
                // both become "C:\Web\Components".
                InstallPath = tempStr.TrimEnd('\\');
                IsInstalled = true;
                var info =
                    FileVersionInfo.GetVersionInfo(Path.Combine(InstallPath, "bin\\iManage.WorkSite.Web.dll"));
                Version = string.Format("{0}.{1}.{2}.{3}", info.FileMajorPart, info.FileMinorPart, info.FileBuildPart,
                    info.FilePrivatePart);
                // A 32-bit-view install is recorded as x86, which makes later registry reads use
                // the 32-bit view and picks the x86 prerequisite set.
                Platform = Bitness.x86;
            }

            // On success the per-product output folder is created once and recorded in
            // directoryCreated; later exports and summaries write into it.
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
                // Clearing Version here makes CheckPrerequisites skip every prerequisite check
                // while still writing its summary file.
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
        /// Gathers configuration information for WorkSite Web
        /// </summary>
        public override void GetConfiguration()
        {
            WorkSiteUtil.PrintLine("\t\tGathering WorkSite Web settings", _settings.IsVerbose);
            // Any Platform other than x86 maps to the 64-bit view.
            var view = Platform == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;
            // Both entries resolve the folder from the same InstallPath registry value and copy
            // into Name\conf: web.config from the install folder only, options.xml from it and
            // every subfolder.
            var info = new List<LogInfo>
            {
                new LogInfo
                {
                    Message = "WorkSite Web web.config",
                    Type = LogType.Registry,
                    Location =
                        "SOFTWARE\\Interwoven\\Worksite\\8.0\\Web Components",
                    RegistryName = "InstallPath",
                    FolderName = Path.Combine(Name, "conf"),
                    LogName = "web.config",
                    DisplayMessage = false,
                    SearchOption = SearchOption.TopDirectoryOnly,
                    RegistryBitness = view
                }, new LogInfo
                {
                    Message = "WorkSite Web options.xml",
                    Type = LogType.Registry,
                    Location =
                        "SOFTWARE\\Interwoven\\Worksite\\8.0\\Web Components",
                    RegistryName = "InstallPath",
                    FolderName = Path.Combine(Name, "conf"),
                    LogName = "options.xml",
                    DisplayMessage = false,
                    SearchOption = SearchOption.AllDirectories,
                    RegistryBitness = view
                },
            };
            // GetLogInfo enumerates each pattern, creates the target folder when something
            // matches, and renames an existing copy with its last-write time before copying,
            // adding every path to the shared lists.
            GetLogInfo(info, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        /// <summary>
        /// Gathers logs for WorkSite Web
        /// </summary>
        public override void GetLogs()
        {
            //Logs for issues with the web server will be on the Web Server, not the machine with the Web application
        }

        /// <summary>
        /// Gathers Registry information for WorkSite Web
        /// </summary>
        public override void GetRegistry()
        {
            WorkSiteUtil.PrintLine("\t\tCapturing WorkSite Web Registry Information", _settings.IsVerbose);

            var view = Platform == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;
            // Assignment replaces any earlier HKLM list, then the Web Components subkeys are
            // appended to the WorkSite\Web subkeys.
            LocalMachineRegistry = RegKeyUtil.GetLocalMachineSubKeys("Software\\Interwoven\\WorkSite\\Web", view);
            LocalMachineRegistry.AddRange(RegKeyUtil.GetLocalMachineSubKeys(
                "Software\\Interwoven\\WorkSite\\8.0\\Web Components", view));

            //Resave Files, after the password is removed
            SanitizeRegistry();
            // CurrentUserRegistry is exported as it stands, since this method does not fill it;
            // both exports go into the product folder and each path is recorded in filesCopied.
            WorkSiteUtil.RegistryExport(CurrentUserRegistry, Path.Combine(_settings.SupportPath, Name, "HKCU.txt"),
                Environment.Is64BitOperatingSystem, false);
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKCU.txt"));

            WorkSiteUtil.RegistryExport(LocalMachineRegistry, Path.Combine(_settings.SupportPath, Name, "HKLM.txt"),
                Environment.Is64BitOperatingSystem, true);
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKLM.txt"));
        }

        /// <summary>
        /// Removes or masks the Impersonation password from the HKLM Worksite Web registry key
        /// </summary>
        public override void SanitizeRegistry()
        {
            // Removes every value named Impersonation Password, ignoring case, from the first key
            // named HKEY_LOCAL_MACHINE\SOFTWARE\Interwoven\WorkSite\Web; the Any check guarantees
            // FirstOrDefault finds that key. For example, a key holding Impersonation User and
            // impersonation password keeps only Impersonation User.
            if (LocalMachineRegistry.Any(c => c.RegistryKeyName.Equals("HKEY_LOCAL_MACHINE\\SOFTWARE\\Interwoven\\WorkSite\\Web", StringComparison.CurrentCultureIgnoreCase)))
            {
                LocalMachineRegistry.FirstOrDefault(o => o.RegistryKeyName.Equals("HKEY_LOCAL_MACHINE\\SOFTWARE\\Interwoven\\WorkSite\\Web", StringComparison.CurrentCultureIgnoreCase)).RegistryKeyValues.RemoveAll(p => p.Name.Equals("Impersonation Password", StringComparison.CurrentCultureIgnoreCase));
            }
        }

        /// <summary>
        /// Caputres required prerequisite information for WorkSite Web
        /// </summary>
        public override void CheckPrerequisites()
        {
            WorkSiteUtil.PrintLine("\t\tChecking WorkSite Web Prerequisites", _settings.IsVerbose);
            // Checks run only when CheckInstallation set a Version; WSE3 is checked for both
            // platforms, the rest by Platform.
            if (!string.IsNullOrWhiteSpace(Version))
            {
                PrerequisitesUtil.WSE3(this);
                if (Platform == Bitness.x86)
                {
                    PrerequisitesUtil.MSVisualCPP2005SP1x86(this);
                    PrerequisitesUtil.MSVisualJSharp2x86(this);
                    PrerequisitesUtil.Net20x86(this);
                }
                else if (Platform == Bitness.x64)
                {
                    PrerequisitesUtil.MSVisualCPP2005SP1x64(this);
                    PrerequisitesUtil.MSVisualJSharp2x64(this);
                    PrerequisitesUtil.Net20x64(this);
                }
            }

            // The summary is written and recorded in filesCopied even when no checks ran.
            WorkSiteUtil.WriteMissingPrerequisiteSummary(this, Path.Combine(_settings.SupportPath, Name, "MissingPrereqSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "MissingPrereqSummary.txt"));
        }

        /// <summary>
        /// Retrieves hashes and version for WorkSite Web files
        /// </summary>
        /// <param name="runHash">Ability to cancel hash option</param>
        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing WorkSite Web File Information", _settings.IsVerbose);
            // Server's version hands InstallPath to WorkSiteUtil.CheckForFiles, passing runHash
            // through.
            base.GetFileInformation(runHash);

            // Written after the scan, into the product folder, and recorded in filesCopied.
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
        }

        /// <summary>
        /// No items for WorkSite Web
        /// </summary>
        public override void RunHealthCheck()
        {
            //Nothing to Check
        }
    }
}
