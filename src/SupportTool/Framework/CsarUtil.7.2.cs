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

		internal static bool Has85SP3CSAR1663(BaseProduct product)
		{
			// All thirteen clauses must hold. For HTMSR, KVHTML, KVXML, KVXWPSA and MW8SR, each
			// file match can instead be satisfied by Has85SP3CSAR2257(product).
			bool bIsInstalled =
				// File name,Description,File Version,Product Version,MD5,SHA-256,Digital Signatures,BA functional area
				// AudoDocPreview.ocx,WorkSite desktop common view control module,8.5.3006.93,,D1D2DB865F04E176CF9BCF77091AFAD7,FC7E965E4C1060850460DB12118A50BFBD894EFC0EBF099CCE085CAEBD02D030,iManage Code Signing CA SHA2.14,Email Management
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "AUDODOCPREVIEW.OCX" && o.FileDescription == "WorkSite desktop common view control module" && o.FileVersion == "8.5.3006.93") &&
				// DevComponents.DotNetBar2.dll,DevComponents.DotNetBar,11.3.0.5,,0776C76FDCC455B34A8F1FBD4460440D,09335FA4132541C53DB44B4AAD02F6D93F1E023B533697862684E51CA587F8CB,DigiCert SHA2 Assured ID Code Signing CA,Redaction
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "DEVCOMPONENTS.DOTNETBAR2.DLL" && o.FileDescription == "DevComponents.DotNetBar" && o.FileVersion == "11.3.0.5") &&
				// emm.dll,EMM for WorkSite CSAR-1663 V7),8.5.3006.76,,F898E53A526FDA070E9F7F570514DBDF,FEFB438B558BC517A110BFFB24E4FE02CAF282FBF025637A70F414A280995A35,iManage Code Signing CA SHA2.14,Email Management
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "EMM.DLL" && o.FileDescription == "EMM for WorkSite CSAR-1663 V7)" && o.FileVersion == "8.5.3006.76") &&
				// HTMSR.dll,HTML speed reader,10.18.0.0,Build 20130303,990115071DF80446AE3BAB764F4E5AA0,17521E455DE5EFF1E82F4FFFBCA262A5E1FAB38C370F0FD43203D122C0A4D641,iManage Code Signing CA SHA2.14,Redaction or Email Management
				(product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "HTMSR.DLL" && o.FileDescription == "HTML speed reader" && o.FileVersion == "10.18.0.0" && o.ProductVersion == "Build 20130303") || Has85SP3CSAR2257(product)) &&
				// Interop.Redemption.dll,Interop.Redemption.dll,,,45C0D0C2F51CC80E3990634A6A176EBD,85C1B24B550D62D431BE4A9AC83D43CB3D77F2B5067542AA615C01678C11B435,iManage Code Signing CA SHA2.14,Email Management
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "INTEROP.REDEMPTION.DLL" && o.FileVersion == "5.6.0.0") &&
				// iWRibbonShim.dll,FileDescription,8.5.3006.93,,7288816602A53A6D69A72B9668D2CEA4,74D20385F40D8FC0086F4EB15DABB99ACEC75F03DB1A1AAD5EE820E1186D2668,DigiCert SHA2 Assured ID Code Signing CA,Task Pane
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IWRIBBONSHIM.DLL" && o.FileDescription == "FileDescription" && o.FileVersion == "8.5.3006.93") &&
				// kvhtml.dll,HTML EXPORT API,10.18.0.0,Build 20130303,611271554D3D9BFF669C40C52FAD05FE,122DB4F845DA9A69563A957E58C97388E8E91119CC340BEC911EE6405CF3602D,iManage Code Signing CA SHA2.14,Redaction or Email Management
				(product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "KVHTML.DLL" && o.FileDescription == "HTML EXPORT API" && o.FileVersion == "10.18.0.0" && o.ProductVersion == "Build 20130303") || Has85SP3CSAR2257(product)) &&
				// kvxml.dll,XML EXPORT API,10.18.0.0,Build 20130303,9C1948544C75E9952DFB0921D56F5E7A,6BECE3F2E1AD92E2AB5D530E534394BBEDB3FB5967B03E686E7CE1F31A76CE1E,iManage Code Signing CA SHA2.14,Export
				(product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "KVXML.DLL" && o.FileDescription == "XML EXPORT API" && o.FileVersion == "10.18.0.0" && o.ProductVersion == "Build 20130303") || Has85SP3CSAR2257(product)) &&
				// kvxwpsa.dll,Verity Export SDK,10.18.0.0,Build 20130303,40170A831B1C5D29C8DAD61A140DCBB3,BDD8DD38F8983A6E37C90944F8EFBB363E51392F14AED989C4EE62178CEA7015,iManage Code Signing CA SHA2.14,Redaction or Email Management
				(product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "KVXWPSA.DLL" && o.FileDescription == "Verity Export SDK" && o.FileVersion == "10.18.0.0" && o.ProductVersion == "Build 20130303") || Has85SP3CSAR2257(product)) &&
				// mw8sr.dll,Microsoft Word 8.0 speed reader,10.18.0.0,Build 20130303,31250CA4EEE52F4BE94DFBB6F57451F5,8BE59DF2578E0ADABB23D196E93765762F5E6F8EB5FF429A7B06242D9F6D654D,iManage Code Signing CA SHA2.14,Redaction or Email Management
				(product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "MW8SR.DLL" && o.FileDescription == "Microsoft Word 8.0 speed reader" && o.FileVersion == "10.18.0.0" && o.ProductVersion == "Build 20130303") || Has85SP3CSAR2257(product)) &&
				// nrtExchn.dll,FileSite Exchange Extension Module CSAR-1663 V1,8.5.3006.93,,5FCA3F4CF8C7F1F842E0F4EF3D4DCF95,A1F5E21EB078FA4E977C0FF09776B7ECBE91B71FB1AA77101F4FE043B813F9C1,iManage Code Signing CA SHA2.14,Email Management
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "NRTEXCHN.DLL" && o.FileDescription == "FileSite Exchange Extension Module CSAR-1663 V1" && o.FileVersion == "8.5.3006.93") &&
				// nrtMsgLibn.dll,NRTMsgLib Module CSAR-1663 V2,8.5.3006.93,,D7B3B6AF31C8CE26BDE683395F9579CD,458EBFB3CAB2CA82729CCCA49E1C73661C89D45FF8E4EADA14D94F9EA0BF0BBD,iManage Code Signing CA SHA2.14,Scripting/Automation
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "NRTMSGLIBN.DLL" && o.FileDescription == "NRTMsgLib Module CSAR-1663 V2" && o.FileVersion == "8.5.3006.93") &&
				// Redemption.dll,Outlook Redemption COM library,5.6.0.3742,,91DD823AA18222C24EBABDD645D8D976,47466F5B5AC27DAFF339B30C3E4F5496D52F00267E07D556E315946EB3741798,iManage Code Signing CA SHA2.14,Email Management
				product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "REDEMPTION.DLL" && o.FileDescription == "Outlook Redemption COM library" && o.FileVersion == "5.6.0.3742");

			// This entry is added after the check completes, whatever it found. Repeated calls
			// append duplicates.
			product.Csars.Add(new CsarInfo
			{
				Number = "CSAR-1663",
				Link = "https://help.imanage.com/hc/en-us/articles/215766857",
				Summary = "CSAR-1663 for DeskSite and FileSite 8.5 SP3 Update 6",
				Description = @"Quick View - Error occurs when trying to view an email using Quick View: ""Sorry, this program does not have the ability to view this document"".<br /><br />Workspaces - Performance issue occurs when opening a workspace from a search results list to add it to the Matter Worklist.<br /><br />Microsoft Outlook:<ul><li>Outlook 2007 is unresponsive (hangs) due to a .NET loader lock issue inside the IWRibbonShim.dll file.</li><li>Outlook crashes due to an object wrapper in an Email Management (EM) hook not being static.</li><li>Outlook crashes with the following error when quick viewing select emails: ""Microsoft Visual C++ Runtime Library Runtime error!""</li></ul>",
				IsPublic = true,
				IsInstalled = bIsInstalled,
				Status = HealthCheckStatus.Red,
				Category = HealthCheckCategory.Stability
			});

			// Returns the value recorded in IsInstalled.
			return bIsInstalled;
		}
	}
}
