/*
 * Describes one item for GetLogInfo to collect: a label and display flag, a type, a source
 * Location with file pattern and search depth, and a target FolderName. The registry fields are
 * left unset by the product classes' folder entries.
 */
namespace SupportToolLib.Models.v2
{
    internal class LogInfo
    {
        internal string Message { get; set; }
        internal LogType Type { get; set; }
        internal string Location { get; set; }
        internal string RegistryName { get; set; }
        internal string LogName { get; set; }
        internal string FolderName { get; set; }
        internal bool DisplayMessage { get; set; }
        internal Microsoft.Win32.RegistryHive RegistryHive { get; set; }
        internal System.IO.SearchOption SearchOption { get; set; }
        internal Microsoft.Win32.RegistryView RegistryBitness { get; set; }
    }
}
