/*
 * Looks for a single hotfix file by name, description and version, records the outcome as a
 * CsarInfo entry on the product, and returns it. Among the checks in these files, it is the one
 * whose entry is rated Yellow rather than Red.
 */
using System;
using System.IO;
using System.Linq;
using SupportToolLib.Models.v2;

namespace SupportTool.Framework
{
	internal static partial class CsarUtil
	{
		//**************************************************************************************************
		// 8.5 SP3 Update 6
		//**************************************************************************************************

		internal static bool Has85SP3CSAR1839(BaseProduct product)
		{
			// The description must contain the fix number in parentheses exactly as written. A
			// file with the same name and version but a different description does not count.
			bool bIsInstalled =
				// File name,Description,File Version,Product Version,MD5,SHA-256,Digital Signatures,BA functional area
				// AutoDocPreview.ocx,WorkSite desktop common view control module (CSAR-1839),8.5.3006.93,,D09154844A107B00867667C9870DC5A3,15A7C650DFDBAEC2E4B597359A569C2F2BBA12CB5C4FF52937BD2C3537EC5AF4,iManage Code Signing CA SHA2.14,Quick View
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "AUTODOCPREVIEW.OCX" && o.FileDescription == "WorkSite desktop common view control module (CSAR-1839)" && o.FileVersion == "8.5.3006.93");

			// Status Yellow and category UnexpectedBehavior are fixed for this fix and do not
			// change with IsInstalled, which alone reports the search result.
			product.Csars.Add(new CsarInfo
			{
				Number = "CSAR-1839",
				Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgd_k_Yg42henKcSrVRDx18I%252Fcontent%252Flatest", // iManage requires SSO for the CSAR link
				Summary = "CSAR-1839 for DeskSite and FileSite 8.5 SP3 Update 6",
				Description = @"Quick View - Body of an email message attached to another email shows random symbols or appears blank when previewed in Quick View.",
				IsPublic = false,
				IsInstalled = bIsInstalled,
				Status = HealthCheckStatus.Yellow,
				Category = HealthCheckCategory.UnexpectedBehavior
			});

			// The flag returned is the one stored in the new entry.
			return bIsInstalled;
		}
	}
}
