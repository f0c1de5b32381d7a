/*
 * Serializable health check result: its type, status and category, the text and tech note shown
 * for it, a registry location, the Green, Yellow and Red values, and the current value.
 */
using System.Xml.Serialization;

namespace SupportToolLib.Models.v2
{
	public class HealthCheck
	{
		public HealthCheckType Type { get; set; }

		public HealthCheckStatus Status { get; set; }

		public HealthCheckCategory Category { get; set; }

		public string Summary { get; set; }

		public string Description { get; set; }

		public string TechNote { get; set; }

		public string TechNoteLink { get; set; }

		public string RegistryHive { get; set; }

		public string RegistryKey { get; set; }

		public bool IsHKLM32bit { get; set; }

		public string CustomRegistryKey { get; set; }

		public string RegistryValue { get; set; }

		public string GreenValue { get; set; }

		public string YellowValue { get; set; }

		public string RedValue { get; set; }

		public string CurrentValue { get; set; }

		/// <summary>
		/// Equality uses only TechNote, Summary and Description, so checks with the same text but
		/// different registry data or status count as equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (null == obj) return false;
			HealthCheck objHealthCheck = obj as HealthCheck;
			if (null == objHealthCheck) return false;

			return this.TechNote == objHealthCheck.TechNote && this.Summary == objHealthCheck.Summary && this.Description == objHealthCheck.Description;
		}

		/// <summary>
		/// All three fields must be non-null before hashing, because GetHashCode is called on each
		/// one directly.
		/// </summary>
		public override int GetHashCode()
		{
			return unchecked(((17 * 23 + TechNote.GetHashCode()) * 23 + Summary.GetHashCode()) * 23 + Description.GetHashCode());
		}
	}
}
