using System;

namespace SupportToolLib.Models.v2
{
    [Serializable]
    public class Prerequisite
    {
        public Prerequisite() { }
        public string Name { get; set; }
        public bool IsInstalled { get; set; }
        public string Download { get; set; }
        
        /// <summary>
        /// Two prerequisites are equal only when name, download and installed state all match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            Prerequisite objAsPart = obj as Prerequisite;
            if (objAsPart == null) return false;
            return (Name == objAsPart.Name && Download == objAsPart.Download && IsInstalled == objAsPart.IsInstalled);
        }

        /// <summary>
        /// Combines the same three fields Equals compares, so equal objects hash alike; a null
        /// Name or Download hashes as 0.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + (Name?.GetHashCode() ?? 0);
            hash = hash * 23 + (Download?.GetHashCode() ?? 0);
            hash = hash * 23 + IsInstalled.GetHashCode();
            return hash;
        }
    }
}
