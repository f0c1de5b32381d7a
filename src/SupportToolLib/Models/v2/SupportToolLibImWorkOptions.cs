/*
 * Maps a WorkSite options XML file onto objects for XmlSerializer. The root configuration element
 * holds product details and a ws_options list, where each option has a name and any number of key
 * name/value pairs.
 */
using System;
using System.Xml.Serialization;

namespace SupportToolLib.Models.v2
{
    [XmlRoot(ElementName = "configuration", Namespace = "", IsNullable = false)]
    public class imWorkOptions
    {
        [XmlElement("productInfo")]
        public ConfigurationProductInfo ProductInfo { get; set; }
        /// <summary>
        /// XmlArray with XmlArrayItem expects a ws_options wrapper containing ws_option children.
        /// </summary>
        [XmlArrayItem("ws_option", IsNullable = false)]
        [XmlArray("ws_options")]
        public ConfigurationWsOption[] Options { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public class ConfigurationProductInfo
    {
        [XmlAttribute("company")]
        public string Company { get; set; }
        [XmlAttribute("suiteName")]
        public string SuiteName { get; set; }
        /// <summary>
        /// This is parsed as a decimal, so suiteVersion must be numeric, such as "9.0". Text such
        /// as "9.0.1" makes deserialization fail.
        /// </summary>
        [XmlAttribute("suiteVersion")]
        public decimal SuiteVersion { get; set; }
        [XmlAttribute("productName")]
        public string ProductName { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public class ConfigurationWsOption
    {
        /// <summary>
        /// Repeated key children are read straight into the array with no wrapping element.
        /// </summary>
        [XmlElement("key")]
        public ConfigurationWsOptionKey[] Keys { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public class ConfigurationWsOptionKey
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("value")]
        public string Value { get; set; }
    }
}
