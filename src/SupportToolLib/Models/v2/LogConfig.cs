/*
 * Declares classes that map a log4net XML configuration file onto objects for XmlSerializer. The
 * root configuration element holds a configSections entry and a log4net block of appenders and
 * loggers. Appender settings such as file, layout and rolling options are nested elements whose
 * single setting sits in a value attribute, so small wrapper classes carry each one as a string,
 * bool or byte. Elements are matched by name, and members whose element is absent stay null.
 */
using System;
using System.Xml.Serialization;

namespace SupportToolLib.Models.v2
{
    /// <summary>
    /// An empty Namespace means the root and its children are read with no XML namespace.
    /// </summary>
    [SerializableAttribute()]
    [XmlRoot(ElementName = "configuration", Namespace = "", IsNullable = false)]
    public class LogConfig
    {
        [XmlElement("configSections")]
        public ConfigSections ConfigSections { get; set; }
        [XmlElement("log4net")]
        public Log4Net Log4net { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public class ConfigSections
    {
        /// <summary>
        /// Holds a single section element, not an array.
        /// </summary>
        [XmlElement("section")]
        public ConfigSection Section { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public class ConfigSection
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("type")]
        public string Type { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public class Log4Net
    {
        /// <summary>
        /// XmlElement on an array property maps each repeated appender child directly, with no
        /// wrapping element. Loggers works the same way for logger.
        /// </summary>
        [XmlElement("appender")]
        public Appender[] Appenders { get; set; }
        [XmlElement("logger")]
        public Logger[] Loggers { get; set; }
        /// <summary>
        /// These are kept as strings, so the attribute text is taken as written with no conversion.
        /// </summary>
        [XmlAttribute("debug")]
        public string Debug { get; set; }
        [XmlAttribute("update")]
        public string Update { get; set; }
        [XmlAttribute("threshold")]
        public string Threshold { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public class Appender
    {
        /// <summary>
        /// Members without attributes map to elements of their own property name. These lower-case
        /// names must therefore match the file's element names exactly; for example,
        /// maxSizeRollBackups reads &lt;maxSizeRollBackups value="5"/&gt;.
        /// </summary>
        public AppenderFile file { get; set; }
        public ParamStringValue encoding { get; set; }
        public ParamBoolValue appendToFile { get; set; }
        public ParamStringValue rollingStyle { get; set; }
        public ParamStringValue datePattern { get; set; }
        /// <summary>
        /// A byte holds 0 to 255, so a larger or non-numeric value makes deserialization fail.
        /// </summary>
        public ParamByteValue maxSizeRollBackups { get; set; }
        public ParamStringValue maximumFileSize { get; set; }
        public ParamBoolValue preserveLogFileNameExtension { get; set; }
        public ParamBoolValue staticLogFileName { get; set; }
        public AppenderLayout layout { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("type")]
        public string Type { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public class AppenderFile
    {
        /// <summary>
        /// Maps a conversionPattern child of file by its property name.
        /// </summary>
        public ParamStringValue conversionPattern { get; set; }
        [XmlAttribute("type")]
        public string Type { get; set; }
        [XmlAttribute("value")]
        public string Value { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public class AppenderLayout
    {
        [XmlElement("conversionPattern")]
        public ParamStringValue conversionPattern { get; set; }
        [XmlElement("header")]
        public AppenderLayoutHeader Header { get; set; }
        [XmlElement("footer")]
        public ParamStringValue Footer { get; set; }
        [XmlAttribute("type")]
        public string Type { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public class AppenderLayoutHeader
    {
        public ParamStringValue conversionPattern { get; set; }
        [XmlAttribute("type")]
        public string Type { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public class Logger
    {
        [XmlElement("level")]
        public ParamStringValue Level { get; set; }
        [XmlElement("appender-ref")]
        public ParamStringValue[] appenderref { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        /// <summary>
        /// This is read as an XML boolean, so the attribute must be true, false, 1 or 0. When
        /// absent it stays false.
        /// </summary>
        [XmlAttribute("additivity")]
        public bool Additivity { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public class ParamStringValue
    {
        [XmlAttribute("type")]
        public string Type { get; set; }
        [XmlAttribute("value")]
        public string Value { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public class ParamBoolValue
    {
        /// <summary>
        /// The same XML boolean rule applies here. This wrapper is used by appendToFile,
        /// preserveLogFileNameExtension and staticLogFileName.
        /// </summary>
        [XmlAttribute("value")]
        public bool Value { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public class ParamByteValue
    {
        [XmlAttribute("value")]
        public byte Value { get; set; }
    }
}
