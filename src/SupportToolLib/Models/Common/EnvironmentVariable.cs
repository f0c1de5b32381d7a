/*
 * A serializable name and value pair for one environment variable.
 */
using System;

namespace SupportToolLib.Models.Common
{
    [Serializable]
    public class EnvironmentVariable
    {
        public EnvironmentVariable()
        {
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }
}
