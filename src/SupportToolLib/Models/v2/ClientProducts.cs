/*
 * Finds an installed OffSite client through registry install roots and then gathers support data
 * for it into a per-product folder under the support path. CheckInstallation has to run first: it
 * sets InstallPath, IsInstalled and Version and creates that folder. The exclusion, log and
 * file-summary methods then write into the folder. Every file or folder they produce is recorded
 * in the shared settings lists filesCopied and directoryCreated. RunHealthCheck parses Version, so
 * it needs a version string set by a successful installation check. UpdateManagerConfiguration is
 * a separate XML-serializable model for an updateManager element.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using SupportToolLib.Models.Common;
using SupportTool;
using SupportTool.Models;
using Microsoft.Win32;
using SupportTool.Framework;

namespace SupportToolLib.Models.v2
{
    /// <summary>
    /// Every method that reads _settings needs an instance built with the settings constructor,
    /// because the parameterless one leaves the field null.
    /// </summary>
    public class OffSite : Client, IProduct
    {
        /// <summary>
        /// Excluded from binary serialization, so a deserialized instance has no settings until it
        /// is constructed again.
        /// </summary>
        [NonSerialized]
        private readonly SupportTool.Models.Settings _settings;

        /// <summary>
        /// Constructor Sets Product Name
        /// </summary>
        public OffSite()
        {
            // Name doubles as the folder name under SupportPath, so changing it moves all of this
            // product's output.
            Name = "OffSite";
        }

        /// <summary>
        /// Constructor to pass in Settings
        /// </summary>
        public OffSite(SupportTool.Models.Settings settings)
        {
            _settings = settings;
            Name = "OffSite";
        }

        /// <summary>
        /// Gets the installed path, version, and validates installation
        /// </summary>
        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for OffSite: ", _settings.IsVerbose);

            // Install roots are probed in a fixed order: the Client key and then the 8.0 key in
            // the 64-bit view, then the same two keys in the 32-bit view. The first key with a
            // non-empty path picks the branch. If WorkSiteAgent.exe is missing there, the later
            // keys are not tried and IsInstalled is left unset by this chain.
            if (Environment.Is64BitOperatingSystem && !string.IsNullOrEmpty(RegKeyUtil.GetLocalMachineString(@"Software\Jaldenex\WorkSite\Client\Common\Installroot", "path", RegistryView.Registry64)))
            {
                if (File.Exists(Path.Combine(RegKeyUtil.GetLocalMachineString(@"Software\Jaldenex\WorkSite\Client\Common\Installroot", "path", RegistryView.Registry64), "WorkSiteAgent.exe")))
                {
                    InstallPath = RegKeyUtil.GetLocalMachineString(@"Software\Jaldenex\WorkSite\Client\Common\Installroot", "path", RegistryView.Registry64);
                    IsInstalled = true;
                    var productInfo = FileVersionInfo.GetVersionInfo(Path.Combine(InstallPath, "WorkSiteAgent.exe"));
                    Version = $"{productInfo.FileMajorPart}.{productInfo.FileMinorPart}.{productInfo.FileBuildPart}.{productInfo.FilePrivatePart}";
                }
            }
            else if (Environment.Is64BitOperatingSystem && !string.IsNullOrEmpty(RegKeyUtil.GetLocalMachineString(@"Software\Jaldenex\WorkSite\8.0\Common\Installroot", "path", RegistryView.Registry64)))
            {
                if (File.Exists(Path.Combine(RegKeyUtil.GetLocalMachineString(@"Software\Jaldenex\WorkSite\8.0\Common\Installroot", "path", RegistryView.Registry64), "WorkSiteAgent.exe")))
                {
                    InstallPath = RegKeyUtil.GetLocalMachineString(@"Software\Jaldenex\WorkSite\8.0\Common\Installroot", "path", RegistryView.Registry64);
                    IsInstalled = true;
                    var productInfo = FileVersionInfo.GetVersionInfo(Path.Combine(InstallPath, "WorkSiteAgent.exe"));
                    Version = $"{productInfo.FileMajorPart}.{productInfo.FileMinorPart}.{productInfo.FileBuildPart}.{productInfo.FilePrivatePart}";
                }
            }
            else if (!string.IsNullOrEmpty(RegKeyUtil.GetLocalMachineString(@"Software\Jaldenex\WorkSite\Client\Common\Installroot", "path", RegistryView.Registry32)))
            {
                // On a 32-bit operating system the two 64-bit branches are skipped, so only these
                // 32-bit view branches can match.
                if (File.Exists(Path.Combine(RegKeyUtil.GetLocalMachineString(@"Software\Jaldenex\WorkSite\Client\Common\Installroot", "path", RegistryView.Registry32), "WorkSiteAgent.exe")))
                {
                    InstallPath = RegKeyUtil.GetLocalMachineString(@"Software\Jaldenex\WorkSite\Client\Common\Installroot", "path", RegistryView.Registry32);
                    IsInstalled = true;
                    var productInfo = FileVersionInfo.GetVersionInfo(Path.Combine(InstallPath, "WorkSiteAgent.exe"));
                    Version = $"{productInfo.FileMajorPart}.{productInfo.FileMinorPart}.{productInfo.FileBuildPart}.{productInfo.FilePrivatePart}";
                }
            }
            else if(!string.IsNullOrEmpty(RegKeyUtil.GetLocalMachineString(@"Software\Jaldenex\WorkSite\8.0\Common\Installroot", "path", RegistryView.Registry32)))
            {
                if (File.Exists(Path.Combine(RegKeyUtil.GetLocalMachineString(@"Software\Jaldenex\WorkSite\8.0\Common\Installroot", "path", RegistryView.Registry32), "WorkSiteAgent.exe")))
                {
                    InstallPath = RegKeyUtil.GetLocalMachineString(@"Software\Jaldenex\WorkSite\8.0\Common\Installroot", "path", RegistryView.Registry32);
                    IsInstalled = true;
                    var productInfo = FileVersionInfo.GetVersionInfo(Path.Combine(InstallPath, "WorkSiteAgent.exe"));
                    Version = $"{productInfo.FileMajorPart}.{productInfo.FileMinorPart}.{productInfo.FileBuildPart}.{productInfo.FilePrivatePart}";
                }
            }

            if (IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                // The product folder is created only when absent, and only a folder made here is
                // added to directoryCreated.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name));
                }
            }
            else
            {
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
                // Clears the fields so a not-found product reports empty path and version rather
                // than values left from the object's earlier state.
                InstallPath = string.Empty;
                IsInstalled = false;
                Version = string.Empty;
            }
        }

        /// <summary>
        /// Checks for Anti Virus Exclusions and write them to a file
        /// </summary>
        public override void AntiVirusExclusionCheck()
        {
            WorkSiteUtil.PrintLine("\t\tChecking OffSite AntiVirus exclusions", _settings.IsVerbose);

            // The exclusion record is added only when the repository folder exists; the eicar.cmd
            // path inside it is passed to the check and also recorded in filesCopied.
            if (Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Jaldenex\WorkSite\OffSite Repository")))
            {
                var antiVirusExclusion = new AntiVirusExclusion
                                         {
                                             Product = "OffSite",
                                             Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                                                 @"Jaldenex\WorkSite\OffSite Repository"),
                                             IsExcluded = FileUtil.AntiVirusExclusionCheck(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                                                                                        @"Jaldenex\WorkSite\OffSite Repository\eicar.cmd"))
                                         };
                _settings.filesCopied.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Jaldenex\WorkSite\OffSite Repository\eicar.cmd"));
                AntiVirusExclusions.Add(antiVirusExclusion);
            }

            // The exclusions file is written even when no repository exists, and it goes into the
            // product folder that CheckInstallation creates.
            WorkSiteUtil.WriteAntiVirusExclusions(this, Path.Combine(_settings.SupportPath, Name, "AntivirusExclusions.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "AntivirusExclusions.txt"));
        }

        /// <summary>
        /// Gets the configuration files for the Client
        /// </summary>
        public override void GetConfiguration()
        {

        }

        /// <summary>
        /// Gets the Logs
        /// Includes Temp directory and Repository Location
        /// </summary>
        public override void GetLogs()
        {
            WorkSiteUtil.PrintLine("\t\tGathering OffSite Logs", _settings.IsVerbose);

            // Two sources are collected. The first is a fixed folder under the repository temp
            // directory, searched at top level only, whose message is shown. The second reads the
            // RepositoryLocation value under the current user's OffSite key and searches all
            // subdirectories for the same Offsitelog.* pattern.
            var logs = new List<LogInfo>();
            logs.Add(new LogInfo
                     {
                         Message = "OffSite Logs",
                         Type = LogType.Folder,
                         Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Jaldenex\\WorkSite\\OffSite Repository\\temp"),
                         FolderName = Name,
                         LogName = "Offsitelog.*",
                         DisplayMessage = true,
                         SearchOption = SearchOption.TopDirectoryOnly
                     });
            logs.Add(new LogInfo
                     {
                         Message = "OffSite Logs",
                         Type = LogType.Registry,
                         Location = @"SOFTWARE\Jaldenex\Worksite\OffSite",
                         RegistryName = "RepositoryLocation",
                         FolderName = Name,
                         LogName = "Offsitelog.*",
                         DisplayMessage = false,
                         RegistryHive = Microsoft.Win32.RegistryHive.CurrentUser,
                         SearchOption = SearchOption.AllDirectories
                     });
            // The settings lists are passed in so the base method can record every file it copies
            // and every folder it creates.
            GetLogInfo(logs, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
        }

        /// <summary>
        /// Checks for missing Pre-Requisites
        /// </summary>
        public override void CheckPrerequisites()
        {
        }

        /// <summary>
        /// Gets the file information for the Client and writes a summary
        /// </summary>
        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing OffSite File Information", _settings.IsVerbose);

            // The base call fills in the file information first, so the summary written next
            // reflects it.
            base.GetFileInformation(runHash);
            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));

        }

        /// <summary>
        /// Run all checks for the given product
        /// </summary>
        public override void RunHealthCheck()
        {
            CsarCheck();
        }

        /// <summary>
        /// Checks if the version has CSAR applied
        /// </summary>
        private void CsarCheck()
        {
            if (System.Version.Parse(Version) > System.Version.Parse("9.3.6.77") && System.Version.Parse(Version) < System.Version.Parse("9.3.6.93"))
            {
                CsarUtil.Has936CSAR2755(this);
            }

            if (System.Version.Parse(Version) > System.Version.Parse("9.3.6.0") && System.Version.Parse(Version) < System.Version.Parse("9.3.6.69"))
            {
                CsarUtil.Has936CSAR2697(this);
            }

            if (System.Version.Parse(Version) > System.Version.Parse("9.3.3.0") && System.Version.Parse(Version) < System.Version.Parse("9.3.4.0"))
            {
                CsarUtil.Has933CSAR2534(this);
            }
        }
    }

    /// <summary>
    /// XmlSerializer maps this type to a root element named updateManager with no namespace.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "updateManager", Namespace = "", IsNullable = false)]
    public class UpdateManagerConfiguration
    {
        /// <summary>
        /// Maps the XML attribute named daldaTiaUpdaterLocation to this property.
        /// </summary>
        [XmlAttribute("daldaTiaUpdaterLocation")]
        public string UpdaterLocation { get; set; }

        /// <summary>
        /// Defaults to true, so a document without autoUpdateEnabled deserializes as enabled
        /// because the serializer leaves absent members untouched.
        /// </summary>
        [XmlElement("autoUpdateEnabled")]
        public bool IsAutoUpdateEnabled { get; set; } = true;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the object while
        /// deserializing.
        /// </summary>
        public UpdateManagerConfiguration()
        {
        }
    }
}
