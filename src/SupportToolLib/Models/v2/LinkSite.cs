/*
 * Detects the Share Plug-in by reading the WorkSite client install root from the local-machine
 * registry and confirming that LinkSite\linksite.exe exists beneath it. It then fills the
 * inherited InstallPath, Version, Platform and IsInstalled, and creates a product folder under the
 * support path. GetLogs later passes three per-user log locations to the inherited GetLogInfo.
 * Both methods read the Settings given to the constructor, so an instance must be built with it
 * before either runs. The configuration, antivirus and prerequisite overrides do nothing for this
 * product.
 */
using Microsoft.Win32;
using SupportTool;
using SupportTool.Framework;
using SupportTool.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using SupportToolLib.Models.v2;
using assemblyConst = System.Reflection.Assembly;

namespace SupportToolLib.Models.v2
{
    public class LinkSite : SupportToolLib.Models.v2.Client, IProduct
    {
        /// <summary>
        /// NonSerialized keeps runtime binary serialization of the product object from including
        /// the settings. The field is assigned only by the Settings constructor.
        /// </summary>
        [NonSerialized]
        private readonly Settings _settings;

        /// <summary>
        /// Sets only the display name and leaves _settings null, so CheckInstallation and GetLogs,
        /// which read it, need the other constructor.
        /// </summary>
        public LinkSite()
        {
            Name = "Share Plug-in";
        }

        public LinkSite(Settings settings)
        {
            _settings = settings;
            // Name is also the subfolder under SupportPath that CheckInstallation creates and
            // GetLogs uses as its FolderName prefix.
            Name = "Share Plug-in";
        }

        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for Share Plug-in: ", _settings.IsVerbose);

            // The 64-bit registry view is tried first, and only on a 64-bit OS because && stops
            // early. The install root must be non-empty and must contain LinkSite\linksite.exe.
            // Otherwise the 32-bit view gets the same test.
            if ((Environment.Is64BitOperatingSystem) && (String.IsNullOrEmpty(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\Client\Common\Installroot", "path", RegistryView.Registry64)) == false) && (File.Exists(Path.Combine(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\Client\Common\Installroot", "path", RegistryView.Registry64), "LinkSite", "linksite.exe"))))
            {
                InstallPath = Path.Combine(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\Client\Common\Installroot", "path", RegistryView.Registry64), "LinkSite");

                IsInstalled = true;

                FileVersionInfo verInfo = FileVersionInfo.GetVersionInfo(Path.Combine(InstallPath, @"linksite.exe"));
                Version = string.Format("{0}.{1}.{2}.{3}", verInfo.FileMajorPart, verInfo.FileMinorPart, verInfo.FileBuildPart, verInfo.FilePrivatePart);

                // Platform records which registry view held the install: x64 here, x86 in the
                // fallback branch.
                Platform = Bitness.x64;
            }
            else if ((String.IsNullOrEmpty(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\Client\Common\Installroot", "path", RegistryView.Registry32)) == false) && (File.Exists(Path.Combine(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\Client\Common\Installroot", "path", RegistryView.Registry32), "LinkSite", "linksite.exe"))))
            {
                InstallPath = Path.Combine(RegKeyUtil.GetLocalMachineString(@"Software\Interwoven\WorkSite\Client\Common\Installroot", "path", RegistryView.Registry32), "LinkSite");

                IsInstalled = true;

                FileVersionInfo verInfo = FileVersionInfo.GetVersionInfo(Path.Combine(InstallPath, @"linksite.exe"));
                Version = string.Format("{0}.{1}.{2}.{3}", verInfo.FileMajorPart, verInfo.FileMinorPart, verInfo.FileBuildPart, verInfo.FilePrivatePart);

                Platform = Bitness.x86;
            }

            if (IsInstalled == true)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);

                // The folder is created at most once, and only a folder created by this call is
                // added to directoryCreated, so an existing one is not listed again.
                if (Directory.Exists(Path.Combine(_settings.SupportPath, Name)) == false)
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name));
                }
            }
            else
            {
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);

                // On not-found, the path and version are reset to empty strings, so the object
                // reports blanks rather than any earlier values.
                InstallPath = String.Empty;
                IsInstalled = false;
                Version = String.Empty;
            }
        }

        /// <summary>
        /// No antivirus, configuration or prerequisite work is done for this product.
        /// </summary>
        public override void AntiVirusExclusionCheck()
        {
        }

        public override void GetConfiguration()
        {
        }

        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering Share Plug-in Logs", _settings.IsVerbose);

            List<LogInfo> logsInfo = new List<LogInfo>();

            // Every entry reads only the top level of a folder under the per-user local
            // application data folder. LogName carries a file-name pattern.
            logsInfo.Add(new LogInfo { Message = "LinkSite Logs", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Hewlett-Packard\WorkSite\LinkSite\logs"), FolderName = Path.Combine(Name, "Logs"), LogName = "LinkSite.*", DisplayMessage = true, SearchOption = System.IO.SearchOption.TopDirectoryOnly });
            // This entry and the next share one source folder and one FolderName and differ only
            // in their LogName pattern, so both target the same LinkSiteSmartAttachments folder
            // under Name.
            logsInfo.Add(new LogInfo { Message = "LinkSite Smart Attachment Logs", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Hewlett-Packard\WorkSite\LinkSiteSmartAttachments\logs"), FolderName = Path.Combine(Name, "LinkSiteSmartAttachments"), LogName = "LinkSite.*", DisplayMessage = true, SearchOption = System.IO.SearchOption.TopDirectoryOnly });
            logsInfo.Add(new LogInfo { Message = "LinkSite Smart Attachment Logs", Type = LogType.Folder, Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Hewlett-Packard\WorkSite\LinkSiteSmartAttachments\logs"), FolderName = Path.Combine(Name, "LinkSiteSmartAttachments"), LogName = "WSNTLinkSiteOutlookAddin.*", DisplayMessage = true, SearchOption = System.IO.SearchOption.TopDirectoryOnly });

            // Passes the same Settings lists that CheckInstallation appends to, so every product
            // records into shared lists.
            GetLogInfo(logsInfo, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        public override void CheckPrerequisites()
        {
        }
    }
}
