/*
 * Abstract base for one product's entry in the XML report. It holds the installed state, version,
 * platform and lists of findings, and declares the collection steps that each subclass fills in.
 * The constructor creates every list except MissingPrerequisites, so subclasses can add findings
 * straight away; MissingPrerequisites stays null until something assigns it. The collection
 * methods store their results in these properties, and the object is then serialized, so whatever
 * a subclass stores here is what appears in the output.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SupportToolLib.Models.Common;

namespace SupportToolLib.Models.v2
{
    /// <summary>
    /// XmlInclude lets XmlSerializer write and read Client and Server objects wherever the declared
    /// type is BaseProduct, as in Configuration.Products. XmlSerializer throws for a derived type
    /// that is not listed.
    /// </summary>
    [XmlInclude(typeof(Client))]
    [XmlInclude(typeof(Server))]
    [XmlRoot(Namespace = "", IsNullable = false)]
	public abstract class BaseProduct : IProduct
	{

        protected BaseProduct()
		{
            this.Prerequisites = new List<Prerequisite>();

            this.AntiVirusExclusions = new List<AntiVirusExclusion>();

            this.EnvironmentVariables = new List<EnvironmentVariable>();

            this.Files = new List<FileVersionInfoWrapper>();

            this.CurrentUserRegistry = new List<RegistrySettings>();

            this.LocalMachineRegistry = new List<RegistrySettings>();

            this.HealthCheck = new List<HealthCheck>();

            this.Csars = new List<CsarInfo>();
		}

        [XmlAttributeAttribute]
		public string Name { get; set; }

        [XmlElement("IsInstalled")]
        public bool IsInstalled { get; set; }

        [XmlElement("InstallPath")]
        public string InstallPath { get; set; }

        [XmlElement("HasVerboseLogging")]
        public bool HasVerboseLogging { get; set; }

        [XmlElement("Version")]
        public string Version { get; set; }

        [XmlElement("Platform")]
        public Bitness Platform { get; set; }

        [XmlArray("MissingPrerequisites")]
        public List<string> MissingPrerequisites { get; set; }

        [XmlArray("Prerequisites")]
        public List<Prerequisite> Prerequisites { get; set; }

        [XmlArray("AntiVirusExclusions")]
        public List<AntiVirusExclusion> AntiVirusExclusions { get; set; }

        [XmlArray("EnvironmentVariables")]
        public List<EnvironmentVariable> EnvironmentVariables { get; set; }

        [XmlArray("Files")]
        public List<FileVersionInfoWrapper> Files { get; set; }

        [XmlArray("CurrentUserRegistry")]
        public List<RegistrySettings> CurrentUserRegistry { get; set; }

        [XmlArray("LocalMachineRegistry")]
        public List<RegistrySettings> LocalMachineRegistry { get; set; }

        [XmlArray("HealthCheck")]
        public List<HealthCheck> HealthCheck { get; set; }

		[XmlArray("CSARs")]
		public List<CsarInfo> Csars { get; set; }

        public abstract void AntiVirusExclusionCheck();
        public abstract void GetFileInformation(bool runHash);
        public abstract void CheckInstallation();
        public abstract void CheckPrerequisites();
        public abstract void GetConfiguration();
        public abstract void GetLogs();
        public abstract void GetRegistry();
        public abstract void CleanRegistry();
        public abstract void SanitizeRegistry();
        public abstract void RunHealthCheck();

        /// <summary>
        /// Copies the log files described by each LogInfo into supportPath. Every file and
        /// directory it creates is appended to the caller's lists, so the caller can find them
        /// afterwards.
        /// </summary>
        internal abstract void GetLogInfo(List<LogInfo> logs, string supportPath, List<string> filesCopied, List<string> directoriesCreated);
    }
}
