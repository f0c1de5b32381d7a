/*
 * Holds one antivirus exclusion result for a product and path. Equality uses only Path and
 * IsExcluded, so two entries that differ only in Product compare equal.
 */
using System;
using System.Xml.Serialization;

namespace SupportToolLib.Models.Common
{
    [Serializable]
    public class AntiVirusExclusion
    {
        public AntiVirusExclusion()
        {
        }

        public String Product { get; set; }
        public Boolean IsExcluded { get; set; }
        public String Path { get; set; }

        public override bool Equals(object obj)
        {
            //Check for null and a matching type.
            if (obj == null)
            {
                return false;
            }

            AntiVirusExclusion p = obj as AntiVirusExclusion;
            if ((object)p == null)
            {
                return false;
            }

            //Return true if the fields match:
            return (Path == p.Path) && (IsExcluded == p.IsExcluded);
        }

        public override int GetHashCode()
        {
            // Folds Path and IsExcluded, the fields Equals compares, into a seed of 17*23, so
            // equal entries hash alike; unchecked lets the sum wrap.
            return unchecked(((17*23) + Path.GetHashCode()) * 23 + IsExcluded.GetHashCode());
        }
    }
}
