using System;
using System.Collections.Generic;
using SupportToolLib.Models.Common;
using SupportToolLib.Models.v2;

namespace SupportTool
{
    internal static partial class WorkSiteUtil
    {
        internal static void CheckForFiles(BaseProduct product, string folder, bool runHash) { throw new NotImplementedException("issue 3"); }
        internal static void CheckForWorkSiteFile(BaseProduct product, string folder, string file, bool runHash) { throw new NotImplementedException("issue 3"); }
        internal static void WriteFileSummary(BaseProduct product, string file) { throw new NotImplementedException("issue 3"); }
        internal static void WriteZoneIdentifier(BaseProduct product, string file) { throw new NotImplementedException("issue 3"); }
        internal static void WriteMissingPrerequisiteSummary(BaseProduct product, string file) { throw new NotImplementedException("issue 3"); }
        internal static void WriteAntiVirusExclusions(BaseProduct product, string file) { throw new NotImplementedException("issue 3"); }
        internal static void WriteEnvironmentVariables(BaseProduct product, string file) { throw new NotImplementedException("issue 3"); }
        internal static void RegistryExport(List<RegistrySettings> registry, string file, bool is64BitOs, bool isHklm) { throw new NotImplementedException("issue 3"); }
        internal static string GetServicePath(string serviceName) { throw new NotImplementedException("issue 3"); }
        internal static string GetFilePathFromServiceImagePath(string imagePath) { throw new NotImplementedException("issue 3"); }
        internal static string GetPathFromEnvironmentVariable(string name) { throw new NotImplementedException("issue 3"); }
        internal static bool IsExe64Bit(string file) { throw new NotImplementedException("issue 3"); }
        internal static bool IsAcrobatInstalled() { throw new NotImplementedException("issue 3"); }
        internal static bool IsAcrobatReaderInstalled() { throw new NotImplementedException("issue 3"); }
        internal static bool IsMiddlewareVerbose(Bitness platform) { throw new NotImplementedException("issue 3"); }
        internal static bool IsIManExtVerbose(Bitness platform) { throw new NotImplementedException("issue 3"); }
        internal static bool IsIntegrationVerbose(Bitness platform) { throw new NotImplementedException("issue 3"); }
        internal static bool IsNrlVerbose(Bitness platform) { throw new NotImplementedException("issue 3"); }
        internal static bool IsEMVerbose(Bitness platform) { throw new NotImplementedException("issue 3"); }
        internal static bool IsEFSVerbose(Bitness platform) { throw new NotImplementedException("issue 3"); }
    }
}
