/*
 * Decides whether a multi-file hotfix is installed by requiring five specific files to be present
 * together, each identified by its bare file name, exact description and exact version. The fix is
 * reported as installed only when every file matches, so a single missing or differently versioned
 * file makes the whole result false. The outcome is appended to the product's Csars list as a
 * CsarInfo entry and also returned to the caller.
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

		internal static bool Has85SP3CSAR1689(BaseProduct product)
		{
			bool bIsInstalled =
				// File name,Description,File Version,Product Version,MD5,SHA-256,Digital Signatures,BA functional area
				// EmailFiler.exe,EmailFiler.exe CSAR-1689 v1.0,8.5.0.93,,248D316BE2129BDB1819905879303302,FAD78ADDF22EEBD5C898BA57067FE77D364B010D2619173ADB9DC953C2344074,iManage Code Signing CA SHA2.14,Email Management
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "EMAILFILER.EXE" && o.FileDescription == "EmailFiler.exe CSAR-1689 v1.0" && o.FileVersion == "8.5.0.93") &&
				// FileSiteLib.dll,FileSiteLib.dll CSAR-1689 v1.0,8.5.0.93,,952C07150E9CDDE453060A5113FD71C6,A078EA88D3612C1F92A0D49959EDFFF762CD7C02162979EF784CCE3194F9BAF2,iManage Code Signing CA SHA2.14,Email Management
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "FILESITELIB.DLL" && o.FileDescription == "FileSiteLib.dll CSAR-1689 v1.0" && o.FileVersion == "8.5.0.93") &&
				// IMFileSite.dll,Com Addin for Outlook 2010 CSAR-1689,8.5.3006.93,,7B73BCF89CFEC89E27B642284BA3FC71,4F80234CB703453F4E4F9363159A3F88F9B304879C95E14466A3C0E2B07CC630,iManage Code Signing CA SHA2.14,Email Management
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMFILESITE.DLL" && o.FileDescription == "Com Addin for Outlook 2010 CSAR-1689" && o.FileVersion == "8.5.3006.93") &&
				// IWRibbon.dll,FileSite Outlook Addin CSAR-1689,8.5.3006.93,,FF3EAB1AE98EBCBE0CF3344F23BCD163,4207149B41A9BC4383FD47A14AF36E094A4CBC07A8F353B69124C96BFC82818E,iManage Code Signing CA SHA2.14,Email Management
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IWRIBBON.DLL" && o.FileDescription == "FileSite Outlook Addin CSAR-1689" && o.FileVersion == "8.5.3006.93") &&
				// NRTMS32.dll,FileSite Message Store Module CSAR-1689,8.5.3006.56,,FC4590FADBADB144E350FFAC20EE57A1,E926226C0C1962B825937B134AD71067664B97FC1C14098CB543E4DCB4E212B4,iManage Code Signing CA SHA2.14,Email Management
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "NRTMS32.DLL" && o.FileDescription == "FileSite Message Store Module CSAR-1689" && o.FileVersion == "8.5.3006.56");

			// This is added whether the check passed or failed, so every call leaves one more
			// entry in Csars.
			product.Csars.Add(new CsarInfo
			{
				Number = "CSAR-1689",
				Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgb55maJ9a0oDWlLNeu6Cbi8%252Fcontent%252Flatest",// iManage requires SSO for the CSAR link
				Summary = "CSAR-1689 for FileSite 8.5 SP3 Update 6",
				Description = @"Microsoft Outlook - Microsoft security prompt appears when a user performs a drag-and-drop of emails from their Inbox to an iManage Work folder in FileSite: ""A Program is trying to access data from Outlook that may include address book information"".",
				IsPublic = false,
				IsInstalled = bIsInstalled,
				Status = HealthCheckStatus.Red,
				Category = HealthCheckCategory.MissingFunctionality
			});

			// Returns the same value stored in IsInstalled.
			return bIsInstalled;
		}
	}
}
