namespace SupportToolLib.Models.v2
{
    /// <summary>
    /// Defines what a product should have.
    /// </summary>
    public interface IProduct
    {
        /// <summary>
        /// Contract each installed product implements so the tool can query and collect from every
        /// product the same way.
        /// </summary>
        string Name { get; set; }
        bool IsInstalled { get; set; }
        string InstallPath { get; set; }
        bool HasVerboseLogging { get; set; }

        /// <summary>
        /// Presumably sets IsInstalled and InstallPath, which the collection methods below depend
        /// on.
        /// </summary>
        void CheckInstallation();
        void CheckPrerequisites();
        /// <summary>
        /// runHash chooses whether file hashes are computed along with the file information.
        /// </summary>
        void GetFileInformation(bool runHash);
        void GetLogs();
        void GetConfiguration();
        void GetRegistry();
        /// <summary>
        /// CleanRegistry and SanitizeRegistry are separate members, so an implementer must provide
        /// both.
        /// </summary>
        void CleanRegistry();
        void SanitizeRegistry();
        void AntiVirusExclusionCheck();
        void RunHealthCheck();
    }

    /// <summary>
    /// Defines what Log information the support tool gets. Designed for future expansion of the tool.
    /// </summary>
    enum LogType
    {
        /// <summary>
        /// Members are implicitly numbered 0, 1, 2; the enum is internal, so only this assembly can
        /// use it.
        /// </summary>
        Registry, //Uses in registry to figure out where the log information is from registry and stored in an given directory
        Folder, //Directly adds all log information from a folder
        Service //Get logs from a Windows service
    }

    /// <summary>
    /// Office Application definition
    /// </summary>
    public enum OfficeApplication
    {
        /// <summary>
        /// Outlook
        /// </summary>
        Outlook,

        /// <summary>
        /// Word
        /// </summary>
        Word,

        /// <summary>
        /// Excel
        /// </summary>
        Excel,

        /// <summary>
        /// PowerPoint
        /// </summary>
        PowerPoint,

        /// <summary>
        /// Visio
        /// </summary>
        Visio
    }
}
