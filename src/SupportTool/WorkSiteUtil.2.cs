using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using SupportToolLib;
using SupportToolLib.Models.Common;
using SupportToolLib.Models.v2;

namespace SupportTool
{
    /// <summary>
    /// The helpers the product classes call: file versions and hashes, the plain-text summaries
    /// of each product folder, registry export, service and environment paths, PE bitness and the
    /// verbose logging checks.
    /// </summary>
    internal static partial class WorkSiteUtil
    {
        /// <summary>
        /// Extensions of the files CheckForFiles gathers from a product folder.
        /// </summary>
        private static readonly string[] ProductFileExtensions = { ".dll", ".exe", ".ocx" };

        /// <summary>
        /// Adds every dll, exe and ocx file under folder and its subfolders to the product's
        /// files. Nothing is added when the folder does not exist.
        /// </summary>
        internal static void CheckForFiles(BaseProduct product, string folder, bool runHash)
        {
            if (!Directory.Exists(folder))
                return;
            try
            {
                foreach (string file in Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories)
                    .Where(o => ProductFileExtensions.Contains(Path.GetExtension(o).ToLowerInvariant())))
                    AddFile(product, file, runHash);
            }
            catch (Exception except)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("\t\tError reading files of {0}: {1}", folder, except.Message);
                Console.ResetColor();
            }
        }

        /// <summary>
        /// Adds the files of folder (top level only) that match file, a name or a wildcard
        /// pattern, to the product's files. A relative folder (under Mono the Windows folder is empty,
        /// so Sysnative\ is the run folder's) is made full first, as MONO_IOMAP maps only full paths.
        /// </summary>
        internal static void CheckForWorkSiteFile(BaseProduct product, string folder, string file, bool runHash)
        {
            try
            {
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder = Path.GetFullPath(folder)))
                    return;
                foreach (string match in Directory.EnumerateFiles(folder, file, SearchOption.TopDirectoryOnly))
                    AddFile(product, match, runHash);
            }
            catch (Exception except)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("\t\tError reading {0} in {1}: {2}", file, folder, except.Message);
                Console.ResetColor();
            }
        }

        /// <summary>
        /// Adds the version details of one file, with its SHA-256 when runHash is set.
        /// </summary>
        private static void AddFile(BaseProduct product, string file, bool runHash)
        {
            product.Files.Add(new FileVersionInfoWrapper(FileVersionInfo.GetVersionInfo(file))
            {
                SHA256 = runHash ? FileUtil.ComputeFileSHA256(file) : null
            });
        }

        /// <summary>
        /// Writes one line per gathered file: path, description, file and product version and,
        /// when it was computed, the SHA-256.
        /// </summary>
        internal static void WriteFileSummary(BaseProduct product, string file)
        {
            var sb = new StringBuilder();
            foreach (FileVersionInfoWrapper info in product.Files)
                sb.AppendLine(string.Format("{0}\tDescription: {1}\tFile Version: {2}\tProduct Version: {3}{4}", info.FileName,
                    info.FileDescription, info.FileVersion, info.ProductVersion, string.IsNullOrEmpty(info.SHA256) ? string.Empty : "\tSHA256: " + info.SHA256));
            FileUtil.WriteFile(sb, file);
        }

        /// <summary>
        /// Writes the gathered files that carry a Zone.Identifier stream, which marks them as
        /// downloaded and so blocked.
        /// </summary>
        internal static void WriteZoneIdentifier(BaseProduct product, string file)
        {
            var sb = new StringBuilder();
            foreach (FileVersionInfoWrapper info in product.Files.Where(o => FileUtil.HasZoneIdentifierStream(o.FileName)))
                sb.AppendLine(info.FileName);
            FileUtil.WriteFile(sb, file);
        }

        /// <summary>
        /// Writes each checked prerequisite that is not installed, with where to download it.
        /// </summary>
        internal static void WriteMissingPrerequisiteSummary(BaseProduct product, string file)
        {
            var sb = new StringBuilder();
            foreach (Prerequisite prerequisite in product.Prerequisites.Where(o => !o.IsInstalled))
                sb.AppendLine(string.Format("{0}\tDownload: {1}", prerequisite.Name, prerequisite.Download));
            FileUtil.WriteFile(sb, file);
        }

        /// <summary>
        /// Writes each checked folder and whether the antivirus left the test file alone there.
        /// </summary>
        internal static void WriteAntiVirusExclusions(BaseProduct product, string file)
        {
            var sb = new StringBuilder();
            foreach (AntiVirusExclusion exclusion in product.AntiVirusExclusions)
                sb.AppendLine(string.Format("{0}\t{1}\tExcluded: {2}", exclusion.Product, exclusion.Path, exclusion.IsExcluded));
            FileUtil.WriteFile(sb, file);
        }

        /// <summary>
        /// Writes each captured environment variable as Name=Value.
        /// </summary>
        internal static void WriteEnvironmentVariables(BaseProduct product, string file)
        {
            var sb = new StringBuilder();
            foreach (EnvironmentVariable variable in product.EnvironmentVariables)
                sb.AppendLine(variable.Name + "=" + variable.Value);
            FileUtil.WriteFile(sb, file);
        }

        /// <summary>
        /// Writes each captured key in brackets followed by its values as "Name" (Type) = Value.
        /// On a 64-bit OS an HKLM key also names the view it was read from, since the 32-bit and
        /// 64-bit views hold different keys under the same name.
        /// </summary>
        internal static void RegistryExport(List<RegistrySettings> registry, string file, bool is64BitOs, bool isHklm)
        {
            var sb = new StringBuilder();
            foreach (RegistrySettings key in registry)
            {
                sb.AppendLine("[" + key.RegistryKeyName + "]" + (is64BitOs && isHklm ? " (" + key.View + ")" : string.Empty));
                foreach (RegistryValue value in key.RegistryKeyValues)
                    sb.AppendLine(string.Format("\"{0}\" ({1}) = {2}", value.Name, value.Type, value.Value));
                sb.AppendLine();
            }
            FileUtil.WriteFile(sb, file);
        }

        /// <summary>
        /// The ImagePath of a service as registered, empty when the service is not there.
        /// </summary>
        internal static string GetServicePath(string serviceName)
        {
            return RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\" + serviceName, "ImagePath", RegistryView.Registry64);
        }

        /// <summary>
        /// The executable of a service ImagePath: environment variables expanded, then the quoted
        /// part, or everything up to ".exe" when unquoted, so arguments are dropped. An empty
        /// ImagePath gives null, which the callers' path checks pass over.
        /// </summary>
        internal static string GetFilePathFromServiceImagePath(string imagePath)
        {
            if (string.IsNullOrWhiteSpace(imagePath))
                return null;
            string path = Environment.ExpandEnvironmentVariables(imagePath).Trim();
            if (path.StartsWith("\""))
                return path.Split('"')[1];
            int exe = path.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
            return exe < 0 ? path : path.Substring(0, exe + 4);
        }

        /// <summary>
        /// A machine-level environment variable, read where Windows keeps them, empty when it is
        /// not set.
        /// </summary>
        internal static string GetPathFromEnvironmentVariable(string name)
        {
            return RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Control\Session Manager\Environment", name, RegistryView.Registry64);
        }

        /// <summary>
        /// True when the PE header names a 64-bit machine (x64 or ARM64). A file that cannot be
        /// read counts as 32-bit.
        /// </summary>
        internal static bool IsExe64Bit(string file)
        {
            try
            {
                using (var reader = new BinaryReader(File.OpenRead(file)))
                {
                    reader.BaseStream.Seek(0x3C, SeekOrigin.Begin);
                    reader.BaseStream.Seek(reader.ReadInt32() + 4, SeekOrigin.Begin);
                    ushort machine = reader.ReadUInt16();
                    return machine == 0x8664 || machine == 0xAA64;
                }
            }
            catch (Exception except)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("\t\tError reading the PE header of {0}: {1}", file, except.Message);
                Console.ResetColor();
                return false;
            }
        }

        /// <summary>
        /// True when App Paths registers Acrobat with a file version.
        /// </summary>
        internal static bool IsAcrobatInstalled()
        {
            return !string.IsNullOrEmpty(GetVersionFromAppPath("Acrobat.exe"));
        }

        /// <summary>
        /// True when App Paths registers Acrobat Reader with a file version.
        /// </summary>
        internal static bool IsAcrobatReaderInstalled()
        {
            return !string.IsNullOrEmpty(GetVersionFromAppPath("AcroRd32.exe"));
        }

        /// <summary>
        /// True when a logging value is 1: the HKCU value wins when it exists, otherwise the HKLM
        /// value of the platform's view counts, as DeskSite reads its own logging values.
        /// </summary>
        private static bool IsLoggingOn(string key, string valueName, Bitness platform)
        {
            if (RegKeyUtil.HKCUValueExists(key, valueName))
                return RegKeyUtil.GetCurrentUserUInt32(key, valueName) == 1;
            RegistryView view = platform == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64;
            return RegKeyUtil.GetLocalMachineUInt32(key, valueName, view) == 1;
        }

        /// <summary>
        /// Middleware logging: "Middleware Logging" beside the "Middleware Log Path" DeskSite's
        /// logs are read from.
        /// </summary>
        internal static bool IsMiddlewareVerbose(Bitness platform)
        {
            return IsLoggingOn(@"Software\Interwoven\WorkSite\Client\Common", "Middleware Logging", platform);
        }

        /// <summary>
        /// iManExt logging: DebugLog beside its DebugLogPath.
        /// </summary>
        internal static bool IsIManExtVerbose(Bitness platform)
        {
            return IsLoggingOn(@"Software\Interwoven\WorkSite\8.0\iManExt", "DebugLog", platform);
        }

        /// <summary>
        /// Office integration logging: DebugLog beside its DebugLogPath.
        /// </summary>
        internal static bool IsIntegrationVerbose(Bitness platform)
        {
            return IsLoggingOn(@"Software\Interwoven\WorkSite\8.0\Integration", "DebugLog", platform);
        }

        /// <summary>
        /// NRL handler logging: DebugLog of its key.
        /// </summary>
        internal static bool IsNrlVerbose(Bitness platform)
        {
            return IsLoggingOn(@"Software\Interwoven\WorkSite\8.0\NRL", "DebugLog", platform);
        }

        /// <summary>
        /// E-mail management (EM toolbar) logging: DebugLog beside its LogLocation.
        /// </summary>
        internal static bool IsEMVerbose(Bitness platform)
        {
            return IsLoggingOn(@"Software\Interwoven\WorkSite\8.0\EMM\Config", "DebugLog", platform);
        }

        /// <summary>
        /// E-mail filing service logging: DebugLog of its key.
        /// </summary>
        internal static bool IsEFSVerbose(Bitness platform)
        {
            return IsLoggingOn(@"Software\Interwoven\WorkSite\8.0\EFS", "DebugLog", platform);
        }
    }
}
