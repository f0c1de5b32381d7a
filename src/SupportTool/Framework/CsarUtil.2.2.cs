/*
 * Reports whether one hotfix is present on a product by looking for a single file whose name,
 * description and version all match. It then records the result as a CsarInfo entry on the product
 * and returns it.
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

		internal static bool Has85SP3CSAR2020(BaseProduct product)
		{
			// Path.GetFileName drops any folder and only the name is upper-cased, so any path
			// ending in nrtMsgLibn.dll, in any casing, passes the name test. The description and
			// version are compared exactly, case included. An empty Files list gives false.
			bool bIsInstalled =
				// File name,Description,File Version,Product Version,MD5,SHA-256,Digital Signatures,BA functional area
				// nrtMsgLibn.dll,NRTMsgLib Module (CSAR-2020),8.5.3006.93,,9C9BD2AB3EF7C32BDE728C2CD8E076EE,0B9E4391232043F2E81395AC7B023FABB9C40B3780C31AB5A673CCB057AAE293,iManage Code Signing CA SHA2.14,Nav-Tree
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "NRTMSGLIBN.DLL" && o.FileDescription == "NRTMsgLib Module (CSAR-2020)" && o.FileVersion == "8.5.3006.93");

			// The entry is added whether or not the file was found, with IsInstalled carrying the
			// outcome, so each call appends one more record.
			product.Csars.Add(new CsarInfo
			{
				Number = "CSAR-2020",
				Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgc9ctdOHv4O9NtYopNgh3io%252Fcontent%252Flatest", // iManage requires SSO for the CSAR link
				Summary = "CSAR-2020 for FileSite 8.5 SP3 Update 6",
				Description = @"FileSite navigation - Performance issue occurs when browsing through folders in the navigation tree; the issue occurs due to duplicate GetObjectBySID calls occurring for the same folder object for each item returned in the folder contents.",
				IsPublic = false,
				IsInstalled = bIsInstalled,
				Status = HealthCheckStatus.Red,
				Category = HealthCheckCategory.Performance
			});

			// Callers get the same flag that was stored in the entry.
			return bIsInstalled;
		}
	}
}
