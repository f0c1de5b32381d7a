/*
 * Checks for one hotfix file by name, description and version, always logs a CsarInfo entry for it
 * on the product with a Red status and Stability category, and returns whether the file matched.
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

		internal static bool Has85SP3CSAR2006(BaseProduct product)
		{
			// A file counts only when all three tests pass: the upper-cased bare name, plus the
			// description and version compared exactly. A file with the right name but another
			// version leaves the flag false.
			bool bIsInstalled =
				// File name,Description,File Version,Product Version,MD5,SHA-256,Digital Signatures,BA functional area
				// WorkSiteOffice2007Addins.dll,WorkSite Office 2007 Integration (CSAR-2006),8.5.3006.93,,D4E774FC761C3409F0F3C703A29E380F,55CD7C9D2CCB68F970EBCDF9DFC72AA025FC9F8A5D7C4E8E14E7E1805BE14461,iManage Code Signing CA SHA2.14,Word
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2007ADDINS.DLL" && o.FileDescription == "WorkSite Office 2007 Integration (CSAR-2006)" && o.FileVersion == "8.5.3006.93");

			// This is appended on every call, installed or not, so a caller that runs the check
			// twice gets two records with the same number.
			product.Csars.Add(new CsarInfo
			{
				Number = "CSAR-2006",
				Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgZhUO4Gl4A7wiogMND8EL-8%252Fcontent%252Flatest", // iManage requires SSO for the CSAR link
				Summary = "CSAR-2006 for DeskSite and FileSite 8.5 SP3 Update 6",
				Description = @"Microsoft Word - Word crashes with the crash reported on the following file: wwlib.dll.", // wwlib.dll = Microsoft Word Object Library
				IsPublic = false,
				IsInstalled = bIsInstalled,
				Status = HealthCheckStatus.Red,
				Category = HealthCheckCategory.Stability
			});

			return bIsInstalled;
		}
	}
}
