using System;
using System.Diagnostics;

namespace SupportToolLib.Models.Common
{
    /// <summary>
    /// Version details of one gathered file, in a form XmlSerializer can write.
    /// </summary>
    [Serializable]
    public class FileVersionInfoWrapper
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FileVersionInfoWrapper()
        {
        }

        /// <summary>
        /// Constructor for File Version Information
        /// </summary>
        /// <param name="fvi"></param>
        public FileVersionInfoWrapper(FileVersionInfo fvi)
        {
            FileName = fvi.FileName;
            FileDescription = fvi.FileDescription;
            FileVersion = fvi.FileVersion;
            ProductVersion = fvi.ProductVersion;
        }

        /// <summary>
        /// Full path of the file
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// File description from the version resource
        /// </summary>
        public string FileDescription { get; set; }

        /// <summary>
        /// File version from the version resource
        /// </summary>
        public string FileVersion { get; set; }

        /// <summary>
        /// Product version from the version resource
        /// </summary>
        public string ProductVersion { get; set; }

        /// <summary>
        /// SHA-256 of the file as 64 uppercase hex digits, empty unless a hash was asked for
        /// </summary>
        public string SHA256 { get; set; }
    }
}
