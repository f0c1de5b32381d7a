using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace SupportToolLib.Models.Common
{
    /// <summary>
    /// One registry key with the values it holds.
    /// </summary>
    [Serializable]
    public class RegistrySettings
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RegistrySettings()
        {
            RegistryKeyValues = new List<RegistryValue>();
        }

        /// <summary>
        /// Full name of the key, hive included
        /// </summary>
        public string RegistryKeyName { get; set; }

        /// <summary>
        /// Values of the key
        /// </summary>
        public List<RegistryValue> RegistryKeyValues { get; set; }

        /// <summary>
        /// Registry view the key was read from
        /// </summary>
        public RegistryView View { get; set; }
    }

    /// <summary>
    /// One registry value as text.
    /// </summary>
    [Serializable]
    public class RegistryValue
    {
        /// <summary>
        /// Value name, empty for the key's default value
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Value as text
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Kind of the value, such as String or DWord
        /// </summary>
        public string Type { get; set; }
    }
}
