using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Text;
using Microsoft.Win32;
using SupportTool.Models;
using SupportToolLib;
using SupportToolLib.Models.Common;
using SupportToolLib.Models.v2;

namespace SupportTool
{
    /// <summary>
    /// The steps of a run that are not tied to one product: machine and Office details, the list of
    /// known products, the system summary, event log export, zip and clean-up, and console output.
    /// </summary>
    internal static partial class WorkSiteUtil
    {
        /// <summary>
        /// Office applications whose registration tells the installed Office version.
        /// </summary>
        private static readonly string[] OfficeApplications = { "Word", "Excel", "Outlook", "PowerPoint" };

        /// <summary>
        /// Writes text and a new line when show is true.
        /// </summary>
        internal static void PrintLine(string text, bool show)
        {
            if (show)
                Console.WriteLine(text);
        }

        /// <summary>
        /// Writes text without a new line when show is true, so a PrintStatusLine can finish it.
        /// </summary>
        internal static void PrintStatus(string text, bool show)
        {
            if (show)
                Console.Write(text);
        }

        /// <summary>
        /// Writes a status and a new line when show is true: green when found, red when not.
        /// </summary>
        internal static void PrintStatusLine(string text, bool found, bool show)
        {
            if (!show)
                return;
            Console.ForegroundColor = found ? ConsoleColor.Green : ConsoleColor.Red;
            Console.WriteLine(text);
            Console.ResetColor();
        }

        /// <summary>
        /// Fills the machine fields of the configuration: processors, memory, OS, locale, time zone
        /// and fixed drives. Physical processors and cores come from WMI only; when WMI fails the
        /// error is printed and those two fields stay empty.
        /// </summary>
        internal static void GetSystemInfo(Configuration configuration)
        {
            configuration.LogicalProcessors = Environment.ProcessorCount.ToString(CultureInfo.InvariantCulture);
            try
            {
                int processors = 0, cores = 0;
                using (var searcher = new ManagementObjectSearcher("SELECT NumberOfCores FROM Win32_Processor"))
                {
                    foreach (ManagementBaseObject processor in searcher.Get())
                    {
                        processors++;
                        cores += Convert.ToInt32(processor["NumberOfCores"], CultureInfo.InvariantCulture);
                    }
                }
                configuration.PhysicalProcessors = processors.ToString(CultureInfo.InvariantCulture);
                configuration.Cores = cores.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception except)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("\tError reading processor information: {0}", except.Message);
                Console.ResetColor();
            }

            var computerInfo = new Microsoft.VisualBasic.Devices.ComputerInfo();
            configuration.TotalPhysicalMemory = computerInfo.TotalPhysicalMemory.ToString(CultureInfo.InvariantCulture);
            configuration.FreePhysicalMemory = computerInfo.AvailablePhysicalMemory.ToString(CultureInfo.InvariantCulture);
            configuration.TotalVirtualMemory = computerInfo.TotalVirtualMemory.ToString(CultureInfo.InvariantCulture);
            configuration.FreeVirtualMemory = computerInfo.AvailableVirtualMemory.ToString(CultureInfo.InvariantCulture);
            configuration.WindowsVersion = Environment.OSVersion.VersionString;
            configuration.WindowsBitness = Environment.Is64BitOperatingSystem ? "64" : "32";
            configuration.WindowsLocale = CultureInfo.InstalledUICulture.DisplayName;
            configuration.TimeZone = TimeZoneInfo.Local.StandardName;

            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                try
                {
                    if (drive.DriveType == DriveType.Fixed && drive.IsReady)
                        configuration.DriveInformation.Add(new DriveInfoWrapper(drive));
                }
                catch (Exception except)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("\tError reading drive {0}: {1}", drive.Name, except.Message);
                    Console.ResetColor();
                }
            }
        }

        /// <summary>
        /// "Enabled" or "Disabled" from the EnableLUA policy, "Unknown" when it is not set.
        /// </summary>
        internal static string UACCheck()
        {
            const string key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System";
            if (!RegKeyUtil.HKLMValueExists(key, "EnableLUA", RegistryView.Registry64))
                return "Unknown";
            return RegKeyUtil.GetLocalMachineUInt32(key, "EnableLUA", RegistryView.Registry64) == 0 ? "Disabled" : "Enabled";
        }

        /// <summary>
        /// True when the running framework has .NET 4.5's System.IO.Compression, which the zip
        /// step needs.
        /// </summary>
        internal static bool IsNet45()
        {
            return Type.GetType("System.IO.Compression.ZipArchive, System.IO.Compression, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089") != null;
        }

        /// <summary>
        /// The installed .NET Framework 4 version from its setup key, empty when it is not there.
        /// </summary>
        internal static string DotNetVersion()
        {
            return RegKeyUtil.GetLocalMachineString(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Version", RegistryView.Registry64);
        }

        /// <summary>
        /// The Office major version ("16" style) from the first registered Office application's
        /// CurVer, empty when Office is not registered.
        /// </summary>
        internal static string GetOfficeMajorVersion()
        {
            foreach (string application in OfficeApplications)
            {
                string curVer = RegKeyUtil.GetClassesRootString(application + @".Application\CurVer");
                if (!string.IsNullOrWhiteSpace(curVer))
                    return curVer.Substring(curVer.LastIndexOf('.') + 1);
            }
            return string.Empty;
        }

        /// <summary>
        /// The full Office version, such as "16.0.10730.20102": the file version of the first
        /// Office application found.
        /// </summary>
        internal static string GetOfficeVersion()
        {
            foreach (string application in OfficeApplications)
            {
                string version = GetOfficeAppVersion(application, OfficeExe(application));
                if (!string.IsNullOrWhiteSpace(version))
                    return version;
            }
            return string.Empty;
        }

        /// <summary>
        /// The executable of an Office application.
        /// </summary>
        private static string OfficeExe(string application)
        {
            switch (application)
            {
                case "Word":
                    return "winword.exe";
                case "PowerPoint":
                    return "powerpnt.exe";
                default:
                    return application.ToLowerInvariant() + ".exe";
            }
        }

        /// <summary>
        /// The value of an Office key for the installed major version, from either registry view.
        /// </summary>
        private static string GetOfficeString(string subKey, string valueName)
        {
            string major = GetOfficeMajorVersion();
            if (string.IsNullOrEmpty(major))
                return string.Empty;
            string key = @"SOFTWARE\Microsoft\Office\" + major + @".0\" + subKey;
            string value = RegKeyUtil.GetLocalMachineString(key, valueName, RegistryView.Registry64);
            return string.IsNullOrEmpty(value) ? RegKeyUtil.GetLocalMachineString(key, valueName, RegistryView.Registry32) : value;
        }

        /// <summary>
        /// "x64" or "x86" from Outlook's Bitness value, or from the Click-to-Run platform.
        /// </summary>
        internal static string GetOfficeBitness()
        {
            string bitness = GetOfficeString("Outlook", "Bitness");
            if (string.IsNullOrEmpty(bitness))
                bitness = RegKeyUtil.GetLocalMachineString(@"SOFTWARE\Microsoft\Office\ClickToRun\Configuration", "Platform", RegistryView.Registry64);
            return bitness;
        }

        /// <summary>
        /// True when a Click-to-Run install lists an Office 365 product.
        /// </summary>
        internal static bool IsOffice365()
        {
            return RegKeyUtil.GetLocalMachineString(@"SOFTWARE\Microsoft\Office\ClickToRun\Configuration", "ProductReleaseIds", RegistryView.Registry64)
                .IndexOf("O365", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// File version of an Office application: exe in the application's InstallRoot, or else in
        /// its App Paths entry. Empty when neither is there.
        /// </summary>
        internal static string GetOfficeAppVersion(string application, string exe)
        {
            string installRoot = GetOfficeString(application + @"\InstallRoot", "Path");
            if (!string.IsNullOrWhiteSpace(installRoot) && File.Exists(Path.Combine(installRoot, exe)))
                return FileVersionInfo.GetVersionInfo(Path.Combine(installRoot, exe)).FileVersion ?? string.Empty;
            return GetVersionFromAppPath(exe);
        }

        /// <summary>
        /// File version of the executable that App Paths registers for exe, empty when it is not
        /// registered or the file is missing.
        /// </summary>
        internal static string GetVersionFromAppPath(string exe)
        {
            string key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + exe;
            string path = RegKeyUtil.GetLocalMachineString(key, string.Empty, RegistryView.Registry64);
            if (string.IsNullOrWhiteSpace(path))
                path = RegKeyUtil.GetLocalMachineString(key, string.Empty, RegistryView.Registry32);
            path = path.Trim('"');
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
                return string.Empty;
            return FileVersionInfo.GetVersionInfo(path).FileVersion ?? string.Empty;
        }

        /// <summary>
        /// Outlook's cached Exchange mode: "Unknown" without Outlook or a setting, "Disabled", or
        /// "Enabled". A policy value wins over the user's own.
        /// </summary>
        internal static string OutlookCachedMode()
        {
            string major = GetOfficeMajorVersion();
            if (string.IsNullOrEmpty(major))
                return "Unknown";
            foreach (string key in new[] { @"Software\Policies\Microsoft\Office\" + major + @".0\Outlook\Cached Mode", @"Software\Microsoft\Office\" + major + @".0\Outlook\Cached Mode" })
            {
                if (RegKeyUtil.HKCUValueExists(key, "Enable"))
                    return RegKeyUtil.GetCurrentUserUInt32(key, "Enable") == 0 ? "Disabled" : "Enabled";
            }
            return "Unknown";
        }

        /// <summary>
        /// The add-ins registered for each Office application under HKCU and HKLM (both views).
        /// </summary>
        internal static List<OfficeAddIn> GetOfficeAddIns()
        {
            var addIns = new List<OfficeAddIn>();
            foreach (OfficeApplication application in Enum.GetValues(typeof(OfficeApplication)))
            {
                string key = @"Software\Microsoft\Office\" + application + @"\Addins";
                var keys = RegKeyUtil.GetCurrentUserSubKeys(key)
                    .Concat(RegKeyUtil.GetLocalMachineSubKeys(key, RegistryView.Registry64))
                    .Concat(RegKeyUtil.GetLocalMachineSubKeys(key, RegistryView.Registry32));
                foreach (RegistrySettings settings in keys)
                {
                    string identifier = settings.RegistryKeyName.Substring(settings.RegistryKeyName.LastIndexOf('\\') + 1);
                    if (settings.RegistryKeyName.EndsWith(@"\Addins", StringComparison.OrdinalIgnoreCase) ||
                        addIns.Any(o => o.Application == application && o.Identifier.Equals(identifier, StringComparison.OrdinalIgnoreCase)))
                        continue;
                    Func<string, string> value = name => settings.RegistryKeyValues.FirstOrDefault(o => o.Name.Equals(name, StringComparison.OrdinalIgnoreCase))?.Value;
                    int loadBehavior;
                    int.TryParse(value("LoadBehavior"), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out loadBehavior);
                    addIns.Add(new OfficeAddIn
                    {
                        Identifier = identifier,
                        FriendlyName = value("FriendlyName"),
                        Description = value("Description"),
                        LoadBehavior = loadBehavior,
                        Manifest = value("Manifest"),
                        Application = application
                    });
                }
            }
            return addIns;
        }

        /// <summary>
        /// One instance of every product the tool knows, each built with the run's settings.
        /// </summary>
        internal static List<BaseProduct> GetKnownProducts(Settings settings)
        {
            return new List<BaseProduct>
            {
                new DeskSite(settings), new FileSite(settings), new OffSite(settings), new LinkSite(settings),
                new WorkDesktop(settings), new Drive(settings), new IrmProfessional(settings), new IrmStandard(settings),
                new LotusNotes(settings), new WorkServer(settings), new WorkCluster(settings), new WorkMsh(settings),
                new WorkWeb(settings), new SupportToolLib.Models.v2.FileShare(settings), new ShareAgent(settings), new Wcse(settings),
                new WcsNotes(settings), new WorkOcr(settings), new WorkPreview(settings), new WorkRefile(settings),
                new WorkSiteWeb(settings), new IdolActiveContent(settings), new IdolActiveDih(settings),
                new IdolConnector(settings), new IdolContent(settings), new IdolDiffTool(settings),
                new IdolIngestion(settings), new IdolMetadataContent(settings), new IdolMetadataIndextasks(settings),
                new IdolProxy(settings), new IdolSyncTool(settings), new IdolWorkDih(settings),
                new IdolWorkspaceContent(settings), new RavnPipeline(settings), new RavnCore(settings),
                new RavnZookeeper(settings), new RavnSecurity(settings), new RavnPreview(settings),
                new RavnManage(settings), new RavnManageProxy(settings), new RavnSolr(settings),
                new RavnMongo(settings), new RavnInsight(settings), new RavnReconciliation(settings),
                new SPMServer(settings), new SPMWorkAgent(settings), new SpmIrmAgent(settings),
                new SpmFilesystemAgent(settings), new IrmServer(settings), new IrmIndexer(settings),
                new IrmPolicyService(settings), new IrmApplicationDesigner(settings), new IrmDataLoader(settings),
                new IrmDataModelMergeUtility(settings)
            };
        }

        /// <summary>
        /// Writes the machine, Office and installed product details as plain text.
        /// </summary>
        internal static void WriteSystemSummary(Configuration configuration, string file)
        {
            var sb = new StringBuilder();
            sb.AppendLine("Machine Name: " + configuration.MachineName);
            sb.AppendLine("User Name: " + configuration.UserName);
            sb.AppendLine("Run Date: " + configuration.RunDate);
            sb.AppendLine("OS Version: " + configuration.WindowsVersion);
            sb.AppendLine("OS Bitness: " + configuration.WindowsBitness);
            sb.AppendLine("OS Locale: " + configuration.WindowsLocale);
            sb.AppendLine("Time Zone: " + configuration.TimeZone);
            sb.AppendLine("UAC: " + configuration.UAC);
            sb.AppendLine("Citrix XenApp: " + configuration.IsCitrixXenApp);
            sb.AppendLine("Physical Processors: " + configuration.PhysicalProcessors);
            sb.AppendLine("Cores: " + configuration.Cores);
            sb.AppendLine("Logical Processors: " + configuration.LogicalProcessors);
            sb.AppendLine("Total Physical Memory: " + configuration.TotalPhysicalMemory);
            sb.AppendLine("Free Physical Memory: " + configuration.FreePhysicalMemory);
            sb.AppendLine("Total Virtual Memory: " + configuration.TotalVirtualMemory);
            sb.AppendLine("Free Virtual Memory: " + configuration.FreeVirtualMemory);
            foreach (DriveInfoWrapper drive in configuration.DriveInformation)
                sb.AppendLine(string.Format("Drive {0}: {1} free of {2}", drive.Name, drive.TotalFreeSpace, drive.TotalSize));
            sb.AppendLine(".NET Version: " + configuration.DotNetVersion);
            sb.AppendLine("Office Version: " + configuration.OfficeVersion);
            sb.AppendLine("Office Bitness: " + configuration.OfficeBitness);
            sb.AppendLine("Office 365: " + configuration.IsOffice365);
            sb.AppendLine("Word Version: " + configuration.WordVersion);
            sb.AppendLine("Excel Version: " + configuration.ExcelVersion);
            sb.AppendLine("PowerPoint Version: " + configuration.PowerPointVersion);
            sb.AppendLine("Outlook Version: " + configuration.OutlookVersion);
            sb.AppendLine("Outlook Cached Mode: " + configuration.OutlookCachedMode);
            foreach (OfficeAddIn addIn in configuration.OfficeAddIns)
                sb.AppendLine(string.Format("Office Add-In: {0} {1} ({2}) LoadBehavior {3}", addIn.Application, addIn.Identifier, addIn.FriendlyName, addIn.LoadBehavior));
            sb.AppendLine("Acrobat Version: " + configuration.AcrobatVersion);
            sb.AppendLine("Acrobat Reader Version: " + configuration.AcrobatReaderVersion);
            foreach (BaseProduct product in configuration.Products)
                sb.AppendLine(string.Format("Installed Product: {0} {1} ({2}) {3}", product.Name, product.Version, product.Platform, product.InstallPath));
            FileUtil.WriteFile(sb, file);
        }

        /// <summary>
        /// Exports the Application and System event logs of the last days into folder through
        /// wevtutil, and records each file and folder it makes.
        /// </summary>
        internal static void ExportEventLogs(string folder, List<string> filesCopied, List<string> directoryCreated, int days)
        {
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
                directoryCreated.Add(folder);
            }
            string query = string.Format(CultureInfo.InvariantCulture, "*[System[TimeCreated[timediff(@SystemTime) <= {0}]]]", days * 86400000L);
            foreach (string name in new[] { "Application", "System" })
            {
                var source = new EventLogSource { Name = name, Filename = Path.Combine(folder, name + ".evtx"), Query = query };
                try
                {
                    var startInfo = new ProcessStartInfo("wevtutil.exe", string.Format("epl {0} \"{1}\" \"/q:{2}\"", source.Name, source.Filename, source.Query))
                    {
                        UseShellExecute = false,
                        CreateNoWindow = true
                    };
                    using (Process process = Process.Start(startInfo))
                    {
                        process.WaitForExit();
                        if (process.ExitCode != 0)
                            throw new InvalidOperationException("wevtutil exited with code " + process.ExitCode);
                    }
                    if (File.Exists(source.Filename))
                        filesCopied.Add(source.Filename);
                }
                catch (Exception except)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("\tError exporting the {0} event log: {1}", source.Name, except.Message);
                    Console.ResetColor();
                }
            }
        }

        /// <summary>
        /// Zips every file under supportPath, other zips left out, into supportPath\zipName.
        /// </summary>
        internal static void CompressFiles(string supportPath, string zipName)
        {
            string zipFile = Path.Combine(supportPath, zipName);
            try
            {
                List<string> files = Directory.EnumerateFiles(supportPath, "*", SearchOption.AllDirectories)
                    .Where(o => !o.EndsWith(".zip", StringComparison.OrdinalIgnoreCase)).ToList();
                if (File.Exists(zipFile))
                    File.Delete(zipFile);
                using (ZipArchive zip = ZipFile.Open(zipFile, ZipArchiveMode.Create))
                {
                    foreach (string file in files)
                        zip.CreateEntryFromFile(file, file.Substring(supportPath.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                }
            }
            catch (Exception except)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("\tError creating the zip file: {0}", except.Message);
                Console.ResetColor();
            }
        }

        /// <summary>
        /// Deletes every listed file, then every listed folder that is left empty, deepest first.
        /// Nothing that is not listed is deleted.
        /// </summary>
        internal static void CleanUp(List<string> filesCopied, List<string> directoryCreated)
        {
            foreach (string file in filesCopied.Distinct())
            {
                try
                {
                    if (File.Exists(file))
                        File.Delete(file);
                }
                catch (Exception except)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("\tError deleting {0}: {1}", file, except.Message);
                    Console.ResetColor();
                }
            }
            foreach (string directory in directoryCreated.Distinct().OrderByDescending(o => o.Length))
            {
                try
                {
                    if (Directory.Exists(directory) && !Directory.EnumerateFileSystemEntries(directory).Any())
                        Directory.Delete(directory);
                }
                catch (Exception except)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("\tError deleting {0}: {1}", directory, except.Message);
                    Console.ResetColor();
                }
            }
        }
    }
}
