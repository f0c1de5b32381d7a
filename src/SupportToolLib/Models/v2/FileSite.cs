using Microsoft.Win32;
using SupportTool;
using SupportTool.Framework;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace SupportToolLib.Models.v2
{
    /// <summary>
    /// The Outlook add-in of the client install DeskSite is found in. Its files sit in the install
    /// root's iOutlook folder. The logs, settings and registry tree of the shared install are
    /// gathered by DeskSite, so those members stay Client's and gather nothing here.
    /// </summary>
    public class FileSite : Client, IProduct
    {
        /// <summary>
        /// The settings reference is excluded from serialization. A deserialized instance has it
        /// null, just as with the parameterless constructor.
        /// </summary>
        [NonSerialized]
        private readonly SupportTool.Models.Settings _settings;

        /// <summary>
        /// This constructor leaves _settings null. Every public check method dereferences it, so
        /// this constructor only suits uses that call none of them.
        /// </summary>
        public FileSite()
        {
            this.Name = "FileSite";
        }

        public FileSite(SupportTool.Models.Settings settings)
        {
            _settings = settings;
            this.Name = "FileSite";
        }

        /// <summary>
        /// Install roots are probed in DeskSite's order: the Client key, then the 8.0 key, in the
        /// 64-bit view (64-bit OS only) and then in the 32-bit view. The first root whose iOutlook
        /// folder holds imFileSiteEx.dll or imFileSite.dll wins; InstallPath is that iOutlook
        /// folder and Version is the add-in's file version.
        /// </summary>
        public override void CheckInstallation()
        {
            WorkSiteUtil.PrintStatus("Checking for FileSite: ", _settings.IsVerbose);

            foreach (RegistryView view in new[] { RegistryView.Registry64, RegistryView.Registry32 }.Where(o => o == RegistryView.Registry32 || Environment.Is64BitOperatingSystem))
            {
                foreach (string key in new[] { @"Software\Interwoven\WorkSite\Client\Common\Installroot", @"Software\Interwoven\WorkSite\8.0\Common\Installroot" })
                {
                    string root = RegKeyUtil.GetLocalMachineString(key, "path", view);
                    string addIn = this.IsInstalled || string.IsNullOrEmpty(root) ? null : new[] { "imFileSiteEx.dll", "imFileSite.dll" }.Select(o => Path.Combine(root, "iOutlook", o)).FirstOrDefault(File.Exists);
                    if (addIn != null)
                    {
                        this.InstallPath = Path.GetDirectoryName(addIn);
                        this.IsInstalled = true;
                        FileVersionInfo details = FileVersionInfo.GetVersionInfo(addIn);
                        this.Version = string.Format("{0}.{1}.{2}.{3}", details.FileMajorPart, details.FileMinorPart, details.FileBuildPart, details.FilePrivatePart);
                        // Platform follows the registry view that matched, as in DeskSite.
                        this.Platform = view == RegistryView.Registry64 ? Bitness.x64 : Bitness.x86;
                    }
                }
            }

            if (this.IsInstalled)
            {
                WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
                // The product subfolder is recorded only when this call created it.
                if (!Directory.Exists(Path.Combine(_settings.SupportPath, this.Name)))
                {
                    Directory.CreateDirectory(Path.Combine(_settings.SupportPath, this.Name));
                    _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, this.Name));
                }
            }
            else
            {
                WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
                this.InstallPath = string.Empty;
                this.Version = string.Empty;
            }
        }

        /// <summary>
        /// The add-in runs on the .NET Framework of its platform; that is the one prerequisite
        /// checked here. The summary file is always written.
        /// </summary>
        public override void CheckPrerequisites()
        {
            WorkSiteUtil.PrintLine("\t\tChecking FileSite Prerequisites", _settings.IsVerbose);

            if (this.Platform == Bitness.x86)
            {
                PrerequisitesUtil.Net451x86(this);
            }
            else
            {
                PrerequisitesUtil.Net451x64(this);
            }

            WorkSiteUtil.WriteMissingPrerequisiteSummary(this, Path.Combine(_settings.SupportPath, this.Name, "MissingPrereqSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, this.Name, "MissingPrereqSummary.txt"));
        }

        /// <summary>
        /// The base class gathers the files of InstallPath, the iOutlook folder; nrtms32.dll is
        /// gathered as DeskSite does, for the CSARs that look for it.
        /// </summary>
        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.PrintLine("\t\tCapturing FileSite File Information", _settings.IsVerbose);

            base.GetFileInformation(runHash);

            if (Environment.Is64BitOperatingSystem)
            {
                WorkSiteUtil.CheckForWorkSiteFile(this, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Sysnative\\"), "nrtms32.dll", runHash);
            }
            WorkSiteUtil.CheckForWorkSiteFile(this, Environment.GetFolderPath(Environment.SpecialFolder.System), "nrtms32.dll", runHash);

            WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, this.Name, "FileSummary.txt"));
            _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, this.Name, "FileSummary.txt"));
        }

        /// <summary>
        /// Like DeskSite's, this method parses Version with no empty check, so it may only run
        /// after detection has found the add-in.
        /// </summary>
        public override void RunHealthCheck()
        {
            WorkSiteUtil.PrintLine("\t\tRunning FileSite Health Check", _settings.IsVerbose);

            //Outlook Add-in
            HealthCheck.Add(HealthCheckUtil.CheckFSLoadBehavior(this.Platform));
            HealthCheck.Add(HealthCheckUtil.Check9xFSDoNotDisable());
            HealthCheck.Add(HealthCheckUtil.CheckOutlookBuilds());
            HealthCheck.Add(HealthCheckUtil.CheckFRMCacheSize());

            //FileSite
            HealthCheck.Add(HealthCheckUtil.CheckAlwaysUseClientSideFiling());
            HealthCheck.Add(HealthCheckUtil.CheckUseBulkEmailFileCmdAlways(this.Platform));
            HealthCheck.Add(HealthCheckUtil.CheckSaveAsUsingOOM(this.Platform));
            HealthCheck.Add(HealthCheckUtil.CheckEnableCustomOpen(this.Platform));
            HealthCheck.Add(HealthCheckUtil.CheckExpandWorksiteTreeOnStartup(this.Platform));
            HealthCheck.Add(HealthCheckUtil.CheckSaveIndividualFolderView(this.Platform));
            HealthCheck.Add(HealthCheckUtil.CheckRefreshFoldersFromIntegrations(this.Platform));
            HealthCheck.Add(HealthCheckUtil.CheckRefreshCurrentFolderOnly(this.Platform));
            HealthCheck.Add(HealthCheckUtil.CheckRefreshAllFolderContentsAfterDragandDrop(this.Platform));
            // From 9.3.6 the view files are counted in iOutlook\Views\EN instead of iOutlook.
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.6.0"))
            {
                HealthCheck.Add(HealthCheckUtil.CheckVDMCount936());
            }
            else
            {
                HealthCheck.Add(HealthCheckUtil.CheckVDMCount());
            }

            CsarCheck();
        }

        /// <summary>
        /// Each range is the one the CSAR summaries name: a release covers its builds (9.3.5 is
        /// 9.3.5.0 up to 9.3.6.0), an update of 9.3.6 covers its hundred (Update 4 is 9.3.6.400
        /// up to 9.3.6.500), and 8.5 SP3 Update 6 covers the 8.5.3006 builds. Besides the FileSite
        /// CSARs, the "DeskSite and FileSite" ones that look in the iOutlook folder run here.
        /// </summary>
        private void CsarCheck()
        {
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.6.400") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.6.500"))
            {
                CsarUtil.Has936U4CSAR2750(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.6.100") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.6.200"))
            {
                CsarUtil.Has936CSAR2750(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.6.0") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.7.0"))
            {
                CsarUtil.Has936CSAR2785(this);
                CsarUtil.Has936CSAR2716(this);
                CsarUtil.Has936CSAR2712(this);
                CsarUtil.Has936CSAR2683(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.5.0") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.6.0"))
            {
                CsarUtil.Has935CSAR2689(this);
                CsarUtil.Has935CSAR2688(this);
                CsarUtil.Has935CSAR2675(this);
                CsarUtil.Has935CSAR2667(this);
                CsarUtil.Has935CSAR2657(this);
                CsarUtil.Has935CSAR2627(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.3.0") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.4.0"))
            {
                CsarUtil.Has933CSAR2552(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.3.1.0") && System.Version.Parse(this.Version) < System.Version.Parse("9.3.2.0"))
            {
                CsarUtil.Has931CSAR2410(this);
                CsarUtil.Has931CSAR2324v3(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("9.0.6.0") && System.Version.Parse(this.Version) < System.Version.Parse("9.0.7.0"))
            {
                CsarUtil.Has90U6MRCSAR2246(this);
                CsarUtil.Has90U6MRCSAR2245(this);
                CsarUtil.HasFS90U6MRCSAR2174(this);
            }
            if (System.Version.Parse(this.Version) >= System.Version.Parse("8.5.3006.0") && System.Version.Parse(this.Version) < System.Version.Parse("8.5.3007.0"))
            {
                CsarUtil.Has85SP3CSAR2020(this);
                CsarUtil.Has85SP3CSAR1689(this);
            }
        }
    }
}
