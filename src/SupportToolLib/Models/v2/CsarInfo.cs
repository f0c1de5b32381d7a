/*
 * Serializable record of one CSAR item for a product, compared by its identifying fields.
 */
namespace SupportToolLib.Models.v2
{
	public class CsarInfo
	{
		public string Summary { get; set; }

		public string Description { get; set; }

		public string Number { get; set; }

		public string Link { get; set; }

		public bool IsPublic { get; set; }

		public bool IsInstalled { get; set; }

		public HealthCheckCategory Category { get; set; }

		public HealthCheckStatus Status { get; set; }

		/// <summary>
		/// Two records are equal when Summary, Number, Link and IsPublic match. Description,
		/// IsInstalled, Category and Status are ignored, so the same item with a different status
		/// counts as a duplicate.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (null == obj) return false;
			CsarInfo objCsarInfo = obj as CsarInfo;
			if (null == objCsarInfo) return false;

			return this.Summary == objCsarInfo.Summary && this.Number == objCsarInfo.Number && this.Link == objCsarInfo.Link && this.IsPublic == objCsarInfo.IsPublic;
		}

		public override int GetHashCode()
		{
			// A null Summary, Number or Link hashes as 0, as Equals treats null fields as equal.
			return unchecked(((17 * 23 + (Summary?.GetHashCode() ?? 0)) * 23 + (Number?.GetHashCode() ?? 0)) * 23 + (Link?.GetHashCode() ?? 0)) * 23 + IsPublic.GetHashCode();
		}
	}
}
