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

		internal static bool Has85SP3CSAR2037(BaseProduct product)
		{
			// Every clause is joined with &&, so the fix counts as installed only when all seven
			// files match. An empty Files list gives false, and evaluation stops at the first file
			// that fails.
			bool bIsInstalled =
				// File name,Description,File Version,Product Version,MD5,SHA-256,Digital Signatures,BA functional area
				// DevComponents.DotNetBar2.dll,DevComponents.DotNetBar,12.1.0.0,,8EC0CA93D24E2B89AA95D9B37AB8E69F,BDDEA628F9733BA4E4437FD5D89B02A2AE6455CE967C38F5EAEA93D3B77C0E81,DigiCert SHA2 Assured ID Code Signing CA,iManage Work
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "DEVCOMPONENTS.DOTNETBAR2.DLL" && o.FileDescription == "DevComponents.DotNetBar" && o.FileVersion == "12.1.0.0") &&
				// emm.dll,EMM for WorkSite CSAR-2037,8.5.3006.76,,F347FF30EB0D2CA66493C0E42A3F683F,8C2E62DCFF90AF065ADD87A34DD85878E3169B02752B527275E07CD8806AEFD5,iManage Code Signing CA SHA2.14,Email Management
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "EMM.DLL" && o.FileDescription == "EMM for WorkSite CSAR-2037" && o.FileVersion == "8.5.3006.76") &&
				// imanext.dll,WorkSite COM Extension Library (REABuild20141022),8.5.3006.93,,03CF292EBCD7727A35CFFF1CB714CEDC,8D7DA5A08DCA2192F4FE82A37F814881976D62A57FCF9968BAF1004FCFF3584E,iManage Code Signing CA SHA2.14,Task Pane
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT.DLL" && o.FileDescription == "WorkSite COM Extension Library (REABuild20141022)" && o.FileVersion == "8.5.3006.93") &&
				// imanext2.dll,WorkSite COM Extension Library (REABuild20141022),8.5.3006.93,,6DB7109B9242A950ACAE874C32ED6A53,BDC1C3E65CE44730407BEC0A5C6BE4045BE27CBBF3037E11A1512A3A27121402,iManage Code Signing CA SHA2.14,Task Pane
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT2.DLL" && o.FileDescription == "WorkSite COM Extension Library (REABuild20141022)" && o.FileVersion == "8.5.3006.93") &&
				// imanext3.dll,WorkSite COM Extension Library (REABuild20141022),8.5.3006.93,,72C7BD4137DA51F07A438B1479FF60B4,F3DF02FB2111F971BED84F1B9A54065D89D5A172BBE93EC607DB9EB93ABF3EAE,iManage Code Signing CA SHA2.14,Task Pane
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT3.DLL" && o.FileDescription == "WorkSite COM Extension Library (REABuild20141022)" && o.FileVersion == "8.5.3006.93") &&
				// imanextc.dll,iManExtC Module (REABuild20141022),8.5.3006.93,,C487A8520A40E705306161B1329CCD2F,00C891B0E8CA43121469CBCA10E2141A71A3E61F5EAA079A01D41F8DF4E446B3,iManage Code Signing CA SHA2.14,Common - Shell
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXTC.DLL" && o.FileDescription == "iManExtC Module (REABuild20141022)" && o.FileVersion == "8.5.3006.93") &&
				// queryboxactivexctrl.ocx,WorkSite desktop common express search control module (REABuild20141022),8.5.3006.59,,FD0E802774D71A837F3D68F9F8DE0E65,1926223BA58D889A425B49BA7C04442E8064E6EEC9CB3D843EFA31DF93C0C3A3,iManage Code Signing CA SHA2.14,Common - Shell
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "QUERYBOXACTIVEXCTRL.OCX" && o.FileDescription == "WorkSite desktop common express search control module (REABuild20141022)" && o.FileVersion == "8.5.3006.59");

			// The entry is added whether or not the fix is installed, so the report can list it as
			// missing. Each call appends another entry, so calling twice records CSAR-2037 twice.
			product.Csars.Add(new CsarInfo
			{
				Number = "CSAR-2037",
				Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgR3QEEGTXn9xwFoDsUC4xz4%252Fcontent%252Flatest", // iManage requires SSO for the CSAR link
				Summary = "CSAR-2037 for DeskSite and FileSite 8.5 SP3 Update 6",
				Description = @"Email Management (EM) and application dialogs - Memory leak occurs with GDI objects in EM toolbar and in all iManage Work dialogs.",
				IsPublic = false,
				IsInstalled = bIsInstalled,
				Status = HealthCheckStatus.Red,
				Category = HealthCheckCategory.Performance
			});

			// This is the same value stored in IsInstalled, so a caller can branch on it without
			// searching Csars.
			return bIsInstalled;
		}
	}
}
