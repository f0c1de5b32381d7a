/*
 * Checks for one hotfix file by name, description and version, appends a CsarInfo entry with the
 * outcome to the product, and returns that outcome.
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

		internal static bool Has85SP3CSAR1630(BaseProduct product)
		{
			// Only the bare file name is upper-cased before comparing, so any folder and any
			// casing of the name is accepted, while the description and version must match
			// character for character. Because Path.GetFileName returns null for a null FileName,
			// ToUpperInvariant would throw in that case.
			bool bIsInstalled =
				// File name,Description,File Version,Product Version,MD5,SHA-256,Digital Signatures,BA functional area
				// iManExProfile.dll,iManExProfile.dll (CSAR-1630),8.5.3006.93,,9F589A28A0047070D241092737A31D25,BF4928ACFD48A0C3F2FB26A35253CCDE832A53FA10C0C30FD50683A52C5A291E,iManage Code Signing CA SHA2.14,Desktop Integration
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXPROFILE.DLL" && o.FileDescription == "iManExProfile.dll (CSAR-1630)" && o.FileVersion == "8.5.3006.93");

			// IsInstalled is the only field that depends on the search; every other value is fixed
			// for this fix.
			product.Csars.Add(new CsarInfo
			{
				Number = "CSAR-1630",
				Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgSR9ga1FNvTaIbxJio7akzY%252Fcontent%252Flatest", // iManage requires SSO for the CSAR link
				Summary = "CSAR-1630 for DeskSite and FileSite 8.5 SP3 Update 6",
				Description = @"Microsoft Word - Users experience a significant delay when opening Word documents if the NrPortbl or NrtEcho directories reside on a network drive.",
				IsPublic = false,
				IsInstalled = bIsInstalled,
				Status = HealthCheckStatus.Red,
				Category = HealthCheckCategory.Performance
			});

			return bIsInstalled;
		}
	}
}
