/*
 * Checks for one hotfix file, but only when WorkSiteUtil.IsAcrobatReaderInstalled reports true.
 * Otherwise it returns false and records nothing. When the check runs, the file is matched by bare
 * name, description and SHA-256 value, and a CsarInfo entry carrying the result is appended to the
 * product.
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

		internal static bool Has85SP3CSAR1911(BaseProduct product)
		{
			// Returning here skips the Csars entry entirely, so in this case the hotfix is left
			// out of the product's list rather than listed as not installed.
			if (!WorkSiteUtil.IsAcrobatReaderInstalled()) // If Adobe Reader isn't installed then this CSAR doesn't apply
				return false;

			// The hash takes the place of a version test because the listed file has no file
			// version. The comparison is exact and case-sensitive, so the SHA256 value must be
			// upper-case hex to match.
			bool bIsInstalled =
				// File name,Description,File Version,Product Version,MD5,SHA-256,Digital Signatures,BA functional area
				// IManAcrobatReader10.api,IManAcrobatReader10.api,,,8A8ACDD61938043F5F87B788F754C7AA,143F55CBEDD38FDCCDC31693B63D15B2C40BC137F1EEAAD4C39A90C7E9F13FCA,iManage Code Signing CA SHA2.14,Common - Shell
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANACROBATREADER10.API" && o.FileDescription == "IManAcrobatReader10.api" && o.SHA256 == "143F55CBEDD38FDCCDC31693B63D15B2C40BC137F1EEAAD4C39A90C7E9F13FCA");

			// This is reached only after the reader check passes, so every entry this method adds
			// reflects an actual file search.
			product.Csars.Add(new CsarInfo
			{
				Number = "CSAR-1911",
				Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgfYv6qwlV2B6j1Z4mtnFxfQ%252Fcontent%252Flatest", // iManage requires SSO for the CSAR link
				Summary = "CSAR-1911 for DeskSite and FileSite 8.5 SP3 Update 6",
				Description = @"Microsoft Office - Office security prompt appears when a user performs a drag-and-drop of emails from their Inbox to an iManage Work folder: ""A Program is trying to access data from Outlook that may include address book information"".<br /><br />Adobe Reader - ""Save to WorkSite"" option is unavailable for the following types of PDF documents: Forms, Templates, and PDF/A.",
				IsPublic = false,
				IsInstalled = bIsInstalled,
				Status = HealthCheckStatus.Red,
				Category = HealthCheckCategory.MissingFunctionality
			});

			return bIsInstalled;
		}
	}
}
