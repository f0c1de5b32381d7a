using System.Xml.Serialization;
using System.Collections.Generic;
using SupportToolLib.Models.Common;

namespace SupportToolLib.Models.v1
{
    /// <remarks/>
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class Configuration : BaseConfiguration
    {

        /// <remarks/>
        [XmlArray("Files")]
        public List<FileVersionInfoWrapper> Files { get; set; }

        /// <remarks/>
        [XmlArray("CurrentUserRegistry")]
        public List<RegistrySettings> CurrentUserRegistry { get; set; }

        /// <remarks/>
        [XmlArray("LocalMachineRegistry")]
        public List<RegistrySettings> LocalMachineRegistry { get; set; }

        /// <remarks/>
        [XmlArray("MissingPrerequisites")]
        public List<string> MissingPrerequisites { get; set; }

        /// <remarks/>
        [XmlArray("AntiVirusExclusions")]
        public List<AntiVirusExclusion> AntiVirusExclusions { get; set; }

        /// <remarks/>
        [XmlArray("EnvironmentVariables")]
        public List<EnvironmentVariable> EnvironmentVariables { get; set; }

    }
}
