using System;
using System.IO;
using System.Collections.Generic;

namespace SupportToolLib.Models.Common
{
    /// <summary>
    /// Base configuration holding common members and values for all machines
    /// </summary>
    public class BaseConfiguration
    {
        /// <summary>
        /// Version of Exe running
        /// </summary>
        [System.Xml.Serialization.XmlElement("Version")]
        public string Version { get; set; }

        /// <summary>
        /// Date the tool was run
        /// </summary>
        [System.Xml.Serialization.XmlElement("RunDate")]
        public DateTime RunDate { get; set; }

        /// <summary>
        /// Physical Processor details
        /// </summary>
        [System.Xml.Serialization.XmlElement("PhysicalProcessors")]
        public string PhysicalProcessors { get; set; }

        /// <summary>
        /// Core Details
        /// </summary>
        [System.Xml.Serialization.XmlElement("Cores")]
        public string Cores { get; set; }

        /// <summary>
        /// Logical Processor Details
        /// </summary>
        [System.Xml.Serialization.XmlElement("LogicalProcessors")]
        public string LogicalProcessors { get; set; }

        /// <summary>
        /// Physical Memory Installed
        /// </summary>
        [System.Xml.Serialization.XmlElement("TotalPhysicalMemory")]
        public string TotalPhysicalMemory { get; set; }

        /// <summary>
        /// Physical Memory Free
        /// </summary>
        [System.Xml.Serialization.XmlElement("FreePhysicalMemory")]
        public string FreePhysicalMemory { get; set; }

        /// <summary>
        /// Virtual Memory Installed
        /// </summary>
        [System.Xml.Serialization.XmlElement("TotalVirtualMemory")]
        public string TotalVirtualMemory { get; set; }

        /// <summary>
        /// Virtual Memory Free
        /// </summary>
        [System.Xml.Serialization.XmlElement("FreeVirtualMemory")]
        public string FreeVirtualMemory { get; set; }

        /// <summary>
        /// Machine Name
        /// </summary>
        [System.Xml.Serialization.XmlElement("MachineName")]
        public string MachineName { get; set; }

        /// <summary>
        /// Windows Version
        /// </summary>
        [System.Xml.Serialization.XmlElement("OSVersion")]
        public string WindowsVersion { get; set; }

        /// <summary>
        /// Windows Bitness (32 or 64)
        /// </summary>
        [System.Xml.Serialization.XmlElement("Bitness")]
        public string WindowsBitness { get; set; }

        /// <summary>
        /// Windows Locale
        /// </summary>
        [System.Xml.Serialization.XmlElement("OSLocale")]
        public string WindowsLocale { get; set; }

        /// <summary>
        /// Per Machine Timezone
        /// </summary>
        [System.Xml.Serialization.XmlElement("Timezone")]
        public string TimeZone { get; set; }

        /// <summary>
        /// Citrix Identification
        /// </summary>
        [System.Xml.Serialization.XmlElement("IsCitrixXenApp")]
        public bool IsCitrixXenApp { get; set; }

        /// <summary>
        /// User Access Control Setting
        /// </summary>
        [System.Xml.Serialization.XmlElement("UAC")]
        public string UAC { get; set; }

        /// <summary>
        /// User Name from which this was ran
        /// </summary>
        [System.Xml.Serialization.XmlElement("Username")]
        public string UserName { get; set; }

        /// <summary>
        /// Drive Information
        /// </summary>
        [System.Xml.Serialization.XmlArray("DriveInformation")]
        public List<DriveInfoWrapper> DriveInformation { get; set; }
    }

    [Serializable]
    public class DriveInfoWrapper
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DriveInfoWrapper()
        {
        }

        /// <summary>
        /// Constructor for Drive Information
        /// </summary>
        /// <param name="di"></param>
        public DriveInfoWrapper(DriveInfo di)
        {
            Name = di.Name;
            TotalFreeSpace = di.TotalFreeSpace;
            TotalSize = di.TotalSize;
        }
        
        /// <summary>
        /// Property to hold the Drive Letter
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Property to hold the Drive Total Free Space
        /// </summary>
        public long TotalFreeSpace { get; set; }

        /// <summary>
        /// Property to hold the Drive Total Capacity
        /// </summary>
        public long TotalSize { get; set; }
    }
}
