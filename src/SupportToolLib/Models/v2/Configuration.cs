/*
 * Top-level machine report that is serialized to XML. It holds machine and Office details, drive
 * information, Office add-ins and the list of product entries.
 */
using SupportToolLib.Models.Common;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SupportToolLib.Models.v2
{
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class Configuration: BaseConfiguration
    {
        /// <summary>
        /// Creates the three lists so that collectors can add to them without null checks. The
        /// string fields start null and are left out of the XML until they are set.
        /// </summary>
        public Configuration()
		{
			this.Products = new List<BaseProduct>();

            this.DriveInformation = new List<DriveInfoWrapper>();

            this.OfficeAddIns = new List<OfficeAddIn>();
		}

        [XmlElement("MachineIdentifier")]
        public string MachineIdentifier { get; set; }

        [XmlElement("DotNetVersion")]
        public string DotNetVersion { get; set; }

        [XmlElement("OfficeVersion")]
        public string OfficeVersion { get; set; }

        [XmlElement("OfficeBitness")]
        public string OfficeBitness { get; set; }

        [XmlElement("IsOffice365")]
        public bool IsOffice365 { get; set; }

        [XmlElement("ExcelVersion")]
        public string ExcelVersion { get; set; }

        [XmlElement("WordVersion")]
        public string WordVersion { get; set; }

        [XmlElement("PowerPointVersion")]
        public string PowerPointVersion { get; set; }

        [XmlElement("OutlookVersion")]
        public string OutlookVersion { get; set; }

        [XmlElement("OutlookCachedMode")]
        public string OutlookCachedMode { get; set; }

        [XmlArray("OfficeAddIns")]
        public List<OfficeAddIn> OfficeAddIns { get; set; }

        [XmlElement("AcrobatVersion")]
        public string AcrobatVersion { get; set; }

        [XmlElement("AcrobatReaderVersion")]
        public string AcrobatReaderVersion { get; set; }

        /// <summary>
        /// Each product is written as a Client or Server element according to its runtime type, and
        /// is read back into that type. The list itself is wrapped in a Products element.
        /// </summary>
        [XmlArrayItem("Client", typeof(Client))]
        [XmlArrayItem("Server", typeof(Server))]
        public List<BaseProduct> Products { get; set; }

    }
}
