/*
 * Detects whether specific hotfix builds are installed on a product by matching entries in
 * product.Files, and records each finding in product.Csars. Every method follows the same pattern.
 * It tests a file name case-insensitively after stripping any directory and compares
 * FileDescription, usually with FileVersion, exactly. It then appends one CsarInfo whose
 * IsInstalled holds the result and returns that same result. The record is appended whether or not
 * the files match, so product.Csars lists both present and absent items. Some methods call others
 * in this class as alternative conditions, and those calls append their own records when they are
 * reached.
 */
using System.IO;
using System.Linq;

namespace SupportTool.Framework
{
	using SupportToolLib.Models.v2;

	internal static partial class CsarUtil
	{
		internal static bool Has931CSAR2548(BaseProduct product)
		{
			// The parentheses make the OR bind before the AND. A product with only the 2013 DLL
			// and the extension library passes, while either add-in DLL without the extension
			// library fails.
			bool checkResult = (product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2007ADDINS.DLL" && o.FileDescription == "iManage Office 2007 Integration (CSAR-2548)" && o.FileVersion == "9.3.1.60") || product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEOFFICE2013ADDINS.DLL" && o.FileDescription == "iManage Office Integration (CSAR-2548)" && o.FileVersion == "9.3.1.60")) && product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WORKSITEO27ADDINEXT.DLL" && o.FileDescription == "WorkSite 2007 Integration Extension Library (CSAR-2548)");
			// Appended even when checkResult is false. Status stays Red in both cases, so only
			// IsInstalled carries the installed state.
			product.Csars.Add(new CsarInfo { Number = "CSAR-2548", Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgSH17u4sPuPENc0wr0zBLzE%252Fcontent%252Flatest", Summary = "CSAR-2548 for DeskSite and FileSite 9.3.1", Description = "Document checkin - Microsoft Word .doc files do not check back in if a user performs an iManage Local Save As operation.<br /><br />DeskSite - A search within a folder executes two times—taking twice as long to run and return search results.", IsPublic = false, IsInstalled = checkResult, Status = HealthCheckStatus.Red, Category = HealthCheckCategory.Checkin });
			return checkResult;
		}

		/// <summary>
		/// All four files must be present. Only the first two are pinned to a version; the
		/// singleton host and the unmanaged utilities module match on description alone.
		/// </summary>
		internal static bool Has931CSAR2523(BaseProduct product)
		{
			// FileDescription is compared with ==, which is ordinal and case-sensitive, while the
			// file name is upper-cased first. So iManExt.dll matches IMANEXT.DLL, but a
			// description that differs only in letter case does not match.
			bool checkResult = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT.DLL" && o.FileDescription == "iManage COM Extension Library (CSAR-2523)" && o.FileVersion == "9.3.1.88") && product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXTADFS.DLL" && o.FileDescription == "iManage Work AD FS Authentication Module (CSAR-2355/CSAR-2523)" && o.FileVersion == "9.3.1.1055") && product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXTSINGLETON.EXE" && o.FileDescription == "iManage singleton host module (CSAR-2355/CSAR-2523)") && product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXTUNMANAGEDUTIL.DLL" && o.FileDescription == "iManage extension library unmanaged utilities module (CSAR-2355/CSAR-2523)");
			// Has931CSAR2448 and Has931CSAR2380 call this method as a fallback, so this record can
			// also be appended from inside those calls.
			product.Csars.Add(new CsarInfo { Number = "CSAR-2523", Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgWv7L31F5PWMtYiXL1Cmj-Q%252Fcontent%252Flatest", Summary = "CSAR-2523 for DeskSite and FileSite 9.3.1", Description = "Network connections - Login engine (iManSingleton.exe) fails to detect lost network connections and reconnections.", IsPublic = false, IsInstalled = checkResult, Status = HealthCheckStatus.Red, Category = HealthCheckCategory.Stability });
			// The returned value equals the IsInstalled just recorded, which is what lets the
			// other checks use this method as a condition.
			return checkResult;
		}

		/// <summary>
		/// Single-file check on the bulk loader DLL, with its exact description and version
		/// 9.3.1.75.
		/// </summary>
		internal static bool Has931CSAR2516(BaseProduct product)
		{
			// Path.GetFileName drops any directory part, so an entry whose full path ends in
			// cmdBulkLoader.dll still compares as CMDBULKLOADER.DLL.
			bool checkResult = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "CMDBULKLOADER.DLL" && o.FileDescription == "cmdBulkLoade - CSAR-2516" && o.FileVersion == "9.3.1.75");
			// With an empty Files list, Any returns false and this record is still added, with
			// IsInstalled false.
			product.Csars.Add(new CsarInfo { Number = "CSAR-2516", Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgUMZOWdiETSQarEC6zxO7dg%252Fcontent%252Flatest", Summary = "CSAR-2516 for DeskSite and FileSite 9.3.1", Description = "Email Management (EM) with an email archive solution and server-side email filing - Attempting to file email stubs from Symantec Enterprise Vault (SEV) results in EM applying the queued status icon in Microsoft Outlook, but the server-side email filing job is not recorded or completed.", IsPublic = false, IsInstalled = checkResult, Status = HealthCheckStatus.Red, Category = HealthCheckCategory.MissingFunctionality });
			return checkResult;
		}

		/// <summary>
		/// Single-file check on the protocol handler executable at version 9.3.1.30.
		/// </summary>
		internal static bool Has931CSAR2515(BaseProduct product)
		{
			bool checkResult = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IWLPROTOCOL.EXE" && o.FileDescription == "IwlProto Application (CSAR-2515)" && o.FileVersion == "9.3.1.30");
			// Status is Yellow here, unlike the Red used by the stability and checkin records in
			// this class.
			product.Csars.Add(new CsarInfo { Number = "CSAR-2515", Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgb3pUmei_EockaQZp9o2wgI%252Fcontent%252Flatest", Summary = "CSAR-2515 for DeskSite and FileSite 9.3.1", Description = "Microsoft Office - User clicks a hyperlink that points to a document in iManage Work, and the document always opens in Protected View mode in the related Microsoft Office application, for example: Microsoft Word, or Microsoft Excel.", IsPublic = false, IsInstalled = checkResult, Status = HealthCheckStatus.Yellow, Category = HealthCheckCategory.MissingFunctionality });
			return checkResult;
		}

		/// <summary>
		/// Both the extension library and the search control OCX must match, each at version
		/// 9.3.1.68.
		/// </summary>
		internal static bool Has931CSAR2511(BaseProduct product)
		{
			// && short-circuits, so the OCX is looked up only when the DLL has already matched.
			bool checkResult = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT2.DLL" && o.FileDescription == "iManage COM Extension Library (CSAR-2511)" && o.FileVersion == "9.3.1.68") && product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "QUERYBOXACTIVEXCTRL.OCX" && o.FileDescription == "iManage desktop common express search control module (CSAR-2511)" && o.FileVersion == "9.3.1.68");
			product.Csars.Add(new CsarInfo { Number = "CSAR-2511", Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgYe6RHJ4UuVv89BTIPcSrW0%252Fcontent%252Flatest", Summary = "CSAR-2511 for DeskSite and FileSite 9.3.1", Description = "DeskSite - Bottom half of the Save dialog does not load on the screen until the user closes and reopens DeskSite.", IsPublic = false, IsInstalled = checkResult, Status = HealthCheckStatus.Yellow, Category = HealthCheckCategory.UnexpectedBehavior });
			return checkResult;
		}

		/// <summary>
		/// Single-file check on the search common DLL at 9.3.1.61.
		/// </summary>
		internal static bool Has931CSAR2490(BaseProduct product)
		{
			bool checkResult = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "WSSEARCHCOMMON.DLL" && o.FileDescription == "WSSearchCommon (CSAR-2490)" && o.FileVersion == "9.3.1.61");
			product.Csars.Add(new CsarInfo { Number = "CSAR-2490", Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgV4einMoKwusA5mlHZJ1wuI%252Fcontent%252Flatest", Summary = "CSAR-2490 for DeskSite and FileSite 9.3.1", Description = "Miner - Error occurs when performing the first search using Miner after connecting to iManage Work Server: \"This BackgroundWorker is currently busy and cannot run multiple tasks concurrently.\"", IsPublic = false, IsInstalled = checkResult, Status = HealthCheckStatus.Yellow, Category = HealthCheckCategory.UnexpectedBehavior });
			return checkResult;
		}

		internal static bool Has931CSAR2448(BaseProduct product)
		{
			bool checkResult = (product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT.DLL" && o.FileDescription == "iManage COM Extension Library (CSAR-2448)" && o.FileVersion == "9.3.1.87") || Has931CSAR2523(product)) && product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMMAILEXT.DLL" && o.FileDescription == "imMailExt CSAR-2448 V1" && o.FileVersion == "9.3.1.87");
			product.Csars.Add(new CsarInfo { Number = "CSAR-2448", Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgZhgtdn-X8egGAVajIrIs5E%252Fcontent%252Flatest", Summary = "CSAR-2448 for DeskSite and FileSite 9.3.1", Description = "Client-side email filing: Error occurs when filing multiple emails into iManage Work using a drag-and-drop import operation: \"The process cannot access the file because it is being used by another process\". At most, only the first email in the batch is imported into iManage Work.", IsPublic = false, IsInstalled = checkResult, Status = HealthCheckStatus.Red, Category = HealthCheckCategory.MissingFunctionality });
			// Has931CSAR2380 uses this result as one of its alternatives.
			return checkResult;
		}

		/// <summary>
		/// Single-file check on the object model DLL, compared against version 9.4.0.15.
		/// </summary>
		internal static bool Has931CSAR2423(BaseProduct product)
		{
			bool checkResult = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANAGE.DLL" && o.FileDescription == "CSAR-2423 #WorkSite object model implementation" && o.FileVersion == "9.4.0.15");
			// IsPublic is true for this record, unlike most records in this class.
			product.Csars.Add(new CsarInfo { Number = "CSAR-2423", Link = "https://help.imanage.com/hc/en-us/articles/115005436608", Summary = "CSAR-2423 for DeskSite and FileSite 9.3.1", Description = "Folders - Users are unable to create folders under tabs.", IsPublic = true, IsInstalled = checkResult, Status = HealthCheckStatus.Yellow, Category = HealthCheckCategory.MissingFunctionality });
			return checkResult;
		}

		internal static bool Has931CSAR2413(BaseProduct product)
		{
			bool checkResult = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANNEWBULKSECURITY.DLL" && o.FileDescription == "iManNewBulkSecurity Module (CSAR-2413)" && o.FileVersion == "9.3.1.67");
			product.Csars.Add(new CsarInfo { Number = "CSAR-2413", Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgWecb2s5lQN1Ri7aqUsmbxM%252Fcontent%252Flatest", Summary = "CSAR-2413 for DeskSite and FileSite 9.3.1", Description = "Security - Bulk Security Edit operation requires a user to run the operation two times in the same session in order to successfully update the Default Security.", IsPublic = false, IsInstalled = checkResult, Status = HealthCheckStatus.Yellow, Category = HealthCheckCategory.Security });
			return checkResult;
		}

		/// <summary>
		/// Single-file check on the message library at 9.3.1.70.
		/// </summary>
		internal static bool Has931CSAR2410(BaseProduct product)
		{
			bool checkResult = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "NRTMSGLIBN.DLL" && o.FileDescription == "NRTMsgLib Module CSAR-2410 V1" && o.FileVersion == "9.3.1.70");
			product.Csars.Add(new CsarInfo { Number = "CSAR-2410", Link = "https://help.imanage.com/hc/en-us/articles/115003902887", Summary = "CSAR-2410 for FileSite 9.3.1", Description = "Security - When user is assigned a read-only role in iManage Work, they cannot access any public folders (Default Security set to Public) in FileSite.", IsPublic = true, IsInstalled = checkResult, Status = HealthCheckStatus.Yellow, Category = HealthCheckCategory.MissingFunctionality });
			return checkResult;
		}

		/// <summary>
		/// Single-file check on the checkin synchronization module at 9.3.1.67.
		/// </summary>
		internal static bool Has931CSAR2404(BaseProduct product)
		{
			bool checkResult = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANSYNCCHECKIN.DLL" && o.FileDescription == "iManage Echo/Checkedout Documents Synchronization Module (CSAR-2404)" && o.FileVersion == "9.3.1.67");
			product.Csars.Add(new CsarInfo { Number = "CSAR-2404", Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgZpZNeOpTsT4tGKYme27zf8%252Fcontent%252Flatest", Summary = "CSAR-2404 for DeskSite and FileSite 9.3.1", Description = "Microsoft PowerPoint - Microsoft PowerPoint is unresponsive (hangs) when started with the \"Check for checked out documents on startup/exit\" option enabled.", IsPublic = false, IsInstalled = checkResult, Status = HealthCheckStatus.Red, Category = HealthCheckCategory.Stability });
			return checkResult;
		}

		/// <summary>
		/// Installed requires three groups to hold together. The first is the EMM module or a true
		/// Has931CSAR2693. The second is the extension DLL tagged for CSAR-2355, CSAR-2380 and
		/// CSAR-2376, or a true Has931CSAR2448 or Has931CSAR2523. The third is the message store
		/// module at 9.3.1.75.
		/// </summary>
		internal static bool Has931CSAR2380(BaseProduct product)
		{
			bool checkResult = (product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "EMM.DLL" && o.FileDescription == "EMM for WorkSite CSAR-2380" && o.FileVersion == "9.3.1.75") || Has931CSAR2693(product)) && (product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMANEXT.DLL" && o.FileDescription == "iManage COM Extension Library (CSAR-2355+CSAR-2380+CSAR-2376)" && o.FileVersion == "9.3.1.87") || Has931CSAR2448(product) || Has931CSAR2523(product)) && product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "NRTMSGSTORERES.DLL" && o.FileDescription == "FileSite Message Store Module CSAR-2380" && o.FileVersion == "9.3.1.75");
			// This record is appended after any records added by the nested checks above, so it is
			// last among the entries this call produces.
			product.Csars.Add(new CsarInfo { Number = "CSAR-2380", Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLge3bsQFMFz6Sxg8UF2iakBY%252Fcontent%252Flatest", Summary = "CSAR-2380 for FileSite 9.3.1", Description = "FileSite and Email Management (EM) usability - Users experience a number of usability issues that impact the following features and elements of FileSite and EM:<ul><li>Profile and Search dialogs</li><li>Multiple Work Server connections</li><li>Declare as Record functionality</li><li>Default email profile configuration</li><li>Work Anywhere login</li><li>Email filing status</li><li>Delegate email filing</li><li>Inbox Filer</li><li>Linked email folders</li><li>Luggage tags for email filing</li><li>Send and File</li><li>Email filing location functionality</li></ul>", IsPublic = false, IsInstalled = checkResult, Status = HealthCheckStatus.Red, Category = HealthCheckCategory.UnexpectedBehavior });
			return checkResult;
		}

		/// <summary>
		/// Single-file check on the portable module at 9.3.1.86.
		/// </summary>
		internal static bool Has931CSAR2336(BaseProduct product)
		{
			bool checkResult = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IPORTABLE.DLL" && o.FileDescription == "iManage COM Extension Library Portable Module (CSAR-2336)" && o.FileVersion == "9.3.1.86");
			product.Csars.Add(new CsarInfo { Number = "CSAR-2336", Link = "https://fs.imanage.com/adfs/ls/idpinitiatedsignon.aspx?RelayState=RPID%3Dhttps%253A%252F%252Fsso.imanageshare.com%252Fauthn%252Ftrusted-relay%26RelayState%3D%252Fapi%252Fv2%252Fdocuments%252FpLXT_xD10KWWke0tVXPLgWVVXIExCG_1MTyE4MrRPAE%252Fcontent%252Flatest", Summary = "CSAR-2336 for DeskSite and FileSite 9.3.1", Description = "Citrix - Microsoft Word crashes with the crash reported on the iPortable.dll file.", IsPublic = false, IsInstalled = checkResult, Status = HealthCheckStatus.Red, Category = HealthCheckCategory.Stability });
			return checkResult;
		}

		internal static bool Has931CSAR2324v3(BaseProduct product)
		{
			// Each alternative pins its own version and description, so a newer DLL carrying the
			// older description does not match.
			bool checkResult = product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMFILESITEEX.DLL" && o.FileDescription == "Com Addin for Outlook (CSAR-2324v3)" && o.FileVersion == "9.3.2.76") || product.Files.Any(o => Path.GetFileName(o.FileName).ToUpperInvariant() == "IMFILESITE.DLL" && o.FileDescription == "Com Addin for Outlook 2010 (CSAR-2324) V2" && o.FileVersion == "9.3.1.70");
			// Number carries the v3 suffix, as the method name does, while the older DLL's
			// description is matched with the bare CSAR-2324 tag.
			product.Csars.Add(new CsarInfo { Number = "CSAR-2324v3", Link = "https://help.imanage.com/hc/en-us/articles/226344408", Summary = "CSAR-2324v3 for FileSite 9.3.1", Description = "FileSite integration with Microsoft Outlook - Microsoft no longer supports the ability to add the FileSite data file using a PRF configuration file, preventing the ability to automate the process of adding the data file using the Addiman utility.", IsPublic = true, IsInstalled = checkResult, Status = HealthCheckStatus.Red, Category = HealthCheckCategory.MissingFunctionality });
			return checkResult;
		}
	}
}
