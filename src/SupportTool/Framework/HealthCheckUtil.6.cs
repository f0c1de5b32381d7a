/*
 * Builds HealthCheck results for one machine. Each method fills a HealthCheck with its thresholds
 * (GreenValue, YellowValue, RedValue), then sets Status and CurrentValue from what it finds.
 * Single-value registry checks pass their HealthCheck to LocalMachineStringValueCheck, which reads
 * the value under HKLM in the chosen registry view, first at CustomRegistryKey and then at
 * RegistryKey, and grades it. Per-database checks walk the subkeys from
 * RegKeyUtil.GetLocalMachineSubKeys and grade on whether any subkey, or how many, hold a given
 * value. The rest grade a string passed in by the caller or the hash of a file under the install
 * path.
 */
using Microsoft.Win32;
using SupportToolLib;
using SupportToolLib.Models.Common;
using SupportToolLib.Models.v2;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace SupportTool.Framework
{
	/// <summary>
	/// Executes HealthCheck operations
	/// </summary>
	internal static partial class HealthCheckUtil
	{
		/// <summary>
		/// Grades a ValidateCheckoutLocation value supplied by the caller; nothing is read here, so
		/// fetching it is up to the caller.
		/// </summary>
		internal static HealthCheck CheckValidateCheckoutLocation(string validateCheckOut, bool isCitrix)
		{
			HealthCheck health = new HealthCheck
			{
				Summary = "How to ignore previous check out location on document check in for Citrix and other VDI environments",
				Description = "The default document check-in process verifies the previous check-out location before checking a document in. In Citrix and other Virtual Desktop Infrastructure (VDI) environments, we recommend ignoring this check since it results in an error message if a user has connected to a different virtual server when they attempt to check in a document.",
				Type = HealthCheckType.ConfigFile,
				TechNote = "360046753454",
				TechNoteLink = "https://support.example/hc/en-us/articles/360046753454-healthcheck",
				Category = HealthCheckCategory.UnexpectedBehavior,
				RegistryValue = "ValidateCheckoutLocation",
				GreenValue = "Y",
				YellowValue = "N",
				RedValue = "N/A",
				CurrentValue = validateCheckOut
			};

			// Citrix considerations
			if (isCitrix)
			{
				// When isCitrix is set the expected answer flips, so "N" becomes the passing value
				// and "Y" the warning one; RedValue stays "N/A" in both modes.
				health.GreenValue = "N";
				health.YellowValue = "Y";
			}

			// Evaluate result
			if (validateCheckOut == health.GreenValue)
			{
				// Comparison is exact and case-sensitive: with isCitrix false, "Y" is Green and
				// "N" is Yellow, but "y" or null matches nothing and falls to the final Yellow
				// branch.
				health.Status = HealthCheckStatus.Green;
			}
			else if (validateCheckOut == health.YellowValue)
			{
				health.Status = HealthCheckStatus.Yellow;
			}
			else if (validateCheckOut == health.RedValue)
			{
				// Only the literal "N/A" reaches Red, in both modes.
				health.Status = HealthCheckStatus.Red;
			}
			else
			{
				// Any unrecognised value, including empty or null, is reported as Yellow rather
				// than Red.
				health.Status = HealthCheckStatus.Yellow;
			}
			return health;
		}

		/// <summary>
		/// Flags databases that allow folder creation in public workspaces; the only statuses
		/// assigned here are Green and Yellow.
		/// </summary>
		internal static HealthCheck CheckAllowFolderCreationInPublicWorkspaces(Bitness bitness)
		{
			// Maps the caller's Bitness to the registry view every lookup below uses; any value
			// other than x64 selects the 32-bit view.
			var regBitness = (bitness == Bitness.x64) ? RegistryView.Registry64 : RegistryView.Registry32;

			HealthCheck health = new HealthCheck
			{
				Summary = "Allow folder creation in public workspaces",
				Description = "The Allow folder creation in public workspaces registry setting can impact workspace security in relation to folder manipulation, since it allows users to create folders in workspaces that have the default security set to Public.",
				Type = HealthCheckType.Registry,
				TechNote = "12015-3314",
				TechNoteLink = "https://support.example/hc/en-us/articles/208109528-healthcheck",
				Category = HealthCheckCategory.UnexpectedBehavior,
				RegistryHive = "HKLM",
				RegistryKey = @"SOFTWARE\Interwoven\Worksite\imDmsSvc\Databases",
				CustomRegistryKey = @"SOFTWARE\Interwoven\Worksite\imDmsSvc\Databases",
				RegistryValue = "Allow folder creation in public workspaces",
				GreenValue = "n",
				YellowValue = "y",
				RedValue = "-1"
			};

			// Each entry is one subkey under Databases with its name/value pairs; an empty list
			// leaves isProblem false and the check Green.
			List<RegistrySettings> databases = RegKeyUtil.GetLocalMachineSubKeys(health.CustomRegistryKey, regBitness);
			bool isProblem = false;
			foreach (RegistrySettings database in databases)
			{
				// Names and values are lowercased on both sides, so "Y" or "y" under any casing of
				// the value name counts.
				if (database.RegistryKeyValues.Any(p => (p.Name.ToLower() == health.RegistryValue.ToLower() && p.Value.ToLower() == health.YellowValue.ToLower())))
				{
					// A database is flagged only when the setting is "y" and its "connection type"
					// value is also "00000000"; a "y" with any other connection type is ignored.
					if (database.RegistryKeyValues.Any(p => (p.Name.ToLower() == "connection type" && p.Value.ToLower() == "00000000")))
					{
						// One flagged database is enough; the loop keeps going but never clears
						// the flag.
						isProblem = true;
					}
				}
			}

			if (isProblem)
			{
				health.Status = HealthCheckStatus.Yellow;
				// CurrentValue is set only in the problem case; on Green it stays as constructed.
				health.CurrentValue = health.YellowValue;
				// The literal "[Database]" segment shows in the reported path that the value lives
				// under each database subkey; it is appended after the scan so the lookup above
				// used the real path.
				health.CustomRegistryKey += @"\[Database]";
			}
			else
			{
				// Example: one database with "y" and connection type "00000001" and another with
				// "n" — neither matches, so Green.
				health.Status = HealthCheckStatus.Green;
			}
			return health;
		}

		/// <summary>
		/// Same per-database scan as CheckAllowFolderCreationInPublicWorkspaces, with one extra
		/// condition on the index connection type.
		/// </summary>
		internal static HealthCheck CheckAndTextQueryTerms(Bitness bitness)
		{
			var regBitness = (bitness == Bitness.x64) ? RegistryView.Registry64 : RegistryView.Registry32;

			HealthCheck health = new HealthCheck
			{
				Summary = "Search behavior configuration",
				Description = "When using daldaTia Work Indexer powered by IDOL version 8.5 SP1 and later, we recommend setting the And Text Query Terms registry value to N to properly implement new search behavior introduced as of version 8.5 SP1.",
				Type = HealthCheckType.Registry,
				TechNote = "22020-4912",
				TechNoteLink = "https://support.example/hc/en-us/articles/360043212894-healthcheck",
				Category = HealthCheckCategory.UnexpectedBehavior,
				RegistryHive = "HKLM",
				RegistryKey = @"SOFTWARE\Interwoven\Worksite\imDmsSvc\Databases",
				CustomRegistryKey = @"SOFTWARE\Interwoven\Worksite\imDmsSvc\Databases",
				RegistryValue = "AND Text Query Terms",
				GreenValue = "n",
				YellowValue = "y",
				RedValue = "-1"
			};

			List<RegistrySettings> databases = RegKeyUtil.GetLocalMachineSubKeys(health.CustomRegistryKey, regBitness);
			bool isProblem = false;
			foreach (RegistrySettings database in databases)
			{
				if (database.RegistryKeyValues.Any(p => (p.Name.ToLower() == health.RegistryValue.ToLower() && p.Value.ToLower() == health.YellowValue.ToLower())))
				{
					// All three conditions must hold on the same database: "AND Text Query Terms"
					// is "y", "index connection type" is "00000006", and "connection type" is
					// "00000000". Example: a database meeting the first two but with connection
					// type "00000001" is not flagged.
					if (database.RegistryKeyValues.Any(p => (p.Name.ToLower() == "index connection type" && p.Value.ToLower() == "00000006")))
					{
						if (database.RegistryKeyValues.Any(p => (p.Name.ToLower() == "connection type" && p.Value.ToLower() == "00000000")))
						{
							isProblem = true;
						}
					}
				}
			}

			if (isProblem)
			{
				health.Status = HealthCheckStatus.Yellow;
				health.CurrentValue = health.YellowValue;
				// As in the other per-database checks, the placeholder segment is added only when
				// reporting a problem.
				health.CustomRegistryKey += @"\[Database]";
			}
			else
			{
				health.Status = HealthCheckStatus.Green;
			}
			return health;
		}

		/// <summary>
		/// Green when "Disable Zero Byte File" reads "n" or is absent, Red when it reads "y" or any
		/// other text.
		/// </summary>
		internal static HealthCheck CheckDisableZeroByteFile(Bitness bitness)
		{
			var regBitness = (bitness == Bitness.x64) ? RegistryView.Registry64 : RegistryView.Registry32;

			HealthCheck health = new HealthCheck
			{
				Summary = "Prevent zero-byte file creation",
				Description = "The Disable Zero Byte File registry setting prevents the possibility of saving files to daldaTia Work that are 0 bytes in size, as these types of files are unusable to users and may behave as corrupted files.",
				Type = HealthCheckType.Registry,
				TechNote = "22020-4912",
				TechNoteLink = "https://support.example/hc/en-us/articles/360043212894-healthcheck",
				Category = HealthCheckCategory.Checkin,
				RegistryHive = "HKLM",
				RegistryKey = @"SOFTWARE\Interwoven\Worksite\imDmsSvc",
				CustomRegistryKey = @"SOFTWARE\Interwoven\Worksite\imDmsSvc",
				RegistryValue = "Disable Zero Byte File",
				GreenValue = "n",
				YellowValue = "N/A",
				RedValue = "y"
			};

			// The two-argument overload treats a missing value as Green and an unrecognised one as
			// Red.
			return LocalMachineStringValueCheck(health, regBitness);
		}

		/// <summary>
		/// Same grading as CheckDisableZeroByteFile: "n" or absent is Green, "y" or anything else
		/// is Red.
		/// </summary>
		internal static HealthCheck CheckBackwardCompatibleAccess(Bitness bitness)
		{
			var regBitness = (bitness == Bitness.x64) ? RegistryView.Registry64 : RegistryView.Registry32;

			HealthCheck health = new HealthCheck
			{
				Summary = "Update legacy registry setting",
				Description = "The Backwards Compatible Access registry setting is no longer in use, and we recommend setting the value to N to avoid any unexpected behavior.",
				Type = HealthCheckType.Registry,
				TechNote = "22020-4912",
				TechNoteLink = "https://support.example/hc/en-us/articles/360043212894-healthcheck",
				Category = HealthCheckCategory.UnexpectedBehavior,
				RegistryHive = "HKLM",
				RegistryKey = @"SOFTWARE\Interwoven\Worksite\imDmsSvc",
				CustomRegistryKey = @"SOFTWARE\Interwoven\Worksite\imDmsSvc",
				RegistryValue = "Backwards Compatible Access",
				GreenValue = "n",
				YellowValue = "N/A",
				RedValue = "y"
			};

			return LocalMachineStringValueCheck(health, regBitness);
		}

		/// <summary>
		/// Only "ff15::1" passes; because the stored text is lowercased before comparing, "FF15::1"
		/// passes too.
		/// </summary>
		internal static HealthCheck CheckIPV6MulticastAddress(Bitness bitness)
		{
			var regBitness = (bitness == Bitness.x64) ? RegistryView.Registry64 : RegistryView.Registry32;

			HealthCheck health = new HealthCheck
			{
				Summary = "Update legacy registry setting",
				Description = "The IPV6 Multicast Address registry setting should be configured to the default value of ff15::1 to avoid any unexpected behavior including daldaTia Work Server connection issues. This setting no longer needs to be configured to use any value other than the default whether you are using IPv6 or IPv4 for users connecting to Work Server.",
				Type = HealthCheckType.Registry,
				TechNote = "22020-4912",
				TechNoteLink = "https://support.example/hc/en-us/articles/360043212894-healthcheck",
				Category = HealthCheckCategory.UnexpectedBehavior,
				RegistryHive = "HKLM",
				RegistryKey = @"SOFTWARE\Interwoven\Worksite\imDmsSvc",
				CustomRegistryKey = @"SOFTWARE\Interwoven\Worksite\imDmsSvc",
				RegistryValue = "IPV6 Multicast Address",
				GreenValue = "ff15::1",
				YellowValue = "N/A",
				RedValue = "N/A"
			};

			// A missing value gives Yellow; any other address matches neither "N/A" threshold
			// against the lowercased read, so it takes the invalid status, Red.
			return LocalMachineStringValueCheck(health, regBitness, HealthCheckStatus.Yellow, HealthCheckStatus.Red);
		}

		/// <summary>
		/// Flags databases that let documents be saved outside folders, with the same rules as the
		/// folder-creation check, including the "connection type" condition.
		/// </summary>
		internal static HealthCheck CheckAllowFlatspaceDocuments(Bitness bitness)
		{
			var regBitness = (bitness == Bitness.x64) ? RegistryView.Registry64 : RegistryView.Registry32;

			HealthCheck health = new HealthCheck
			{
				Summary = "Allow Flatspace Documents",
				Description = "daldaTia Work offers an option to prevent users from saving documents to the root of your Work database, also know as the flat space, instead of saving it to a folder. When a document is in the flat space, it can only be found by document search and will not appear in any folders.",
				Type = HealthCheckType.Registry,
				TechNote = "42016-3440",
				TechNoteLink = "https://support.example/hc/en-us/articles/221294187-healthcheck",
				Category = HealthCheckCategory.UnexpectedBehavior,
				RegistryHive = "HKLM",
				RegistryKey = @"SOFTWARE\Interwoven\Worksite\imDmsSvc\Databases",
				CustomRegistryKey = @"SOFTWARE\Interwoven\Worksite\imDmsSvc\Databases",
				RegistryValue = "Allow Flatspace Documents",
				GreenValue = "n",
				YellowValue = "y",
				RedValue = "-1"
			};

			List<RegistrySettings> databases = RegKeyUtil.GetLocalMachineSubKeys(health.CustomRegistryKey, regBitness);
			bool isProblem = false;
			foreach (RegistrySettings database in databases)
			{
				if (database.RegistryKeyValues.Any(p => (p.Name.ToLower() == health.RegistryValue.ToLower() && p.Value.ToLower() == health.YellowValue.ToLower())))
				{
					if (database.RegistryKeyValues.Any(p => (p.Name.ToLower() == "connection type" && p.Value.ToLower() == "00000000")))
					{
						isProblem = true;
					}
				}
			}

			if (isProblem)
			{
				health.Status = HealthCheckStatus.Yellow;
				health.CurrentValue = health.YellowValue;
				health.CustomRegistryKey += @"\[Database]";
			}
			else
			{
				health.Status = HealthCheckStatus.Green;
			}
			return health;
		}

		/// <summary>
		/// Grades a packaged file by its SHA-256: Green when the file is absent or its hash is in
		/// correctShas, Red when present with any other hash, Yellow when hashing throws.
		/// </summary>
		internal static HealthCheck CheckJune2019Security(string installPath)
		{
			HealthCheck health = new HealthCheck
			{
				Summary = "Security vulnerability in daldaTia Work Server",
				Description =
				"A security vulnerability that allows remote code execution was identified in daldaTia Work Server.",
				Type = HealthCheckType.NoValue,
				TechNote = "Critical Advisory",
				TechNoteLink =
				"https://support.example/hc/en-us/articles/360025441414-healthcheck",
				Category = HealthCheckCategory.Security,
				GreenValue = "504",
				YellowValue = "1",
				RedValue = "200"
			};

			// Correct SHA
			string[] correctShas = new string[] {
				"E8F4757824DED2D51855209BB0D8F127ACD446FDC3CA8060B801F52E59F22BE3",
				"4B588188907DE072F03A50D788F5906C93801A177C20CC5288D5208468A4DB09",
				"BFCBDF509DE3EE0A391C224BF0C92F94FB1FDFD1FC8CA2DF129678D8D2EC3273",
				"141EBDE96E138E3D158DA4BDEB03742F35D3079392033C88148DCC6A7173F81D",
				"34DF0E6D8EEA298BDCFD2F2270884A7AD5A4562505428DEDF5F04878D035226C",
				"091960B7A5F2D71F86D8810723AF7B93D6A72C687C835961EA61FA047FC92619",
				"9C8A1085F637E95D912787F8E666A237E3C526B66136ADA98B8E123C79A72C73",
				"28D64917F5B7F70A42781B436B3FBC384F80347E04E9C0DE55FA26FFB7C4B686",
				"90E5C2A6DF6BF8191AA38CD6B78E0FB0A7C83CE439EFBDECE01FD44B5D80713E"
			};

			// The ".." segment steps out of installPath to a sibling web_module folder. This call
			// sits outside the try, so any exception it raises reaches the caller.
			string file = Path.Combine(installPath, @"..\web_module", "daldaTiaControlCenter", "imccapi.zip");

			try
			{
				string sha2256;
				// A missing file counts as Green and returns at once, skipping the hash
				// comparison.
				if (File.Exists(file))
				{
					sha2256 = FileUtil.ComputeFileSHA256(file);
				}
				else
				{
					health.Status = HealthCheckStatus.Green;
					return health;
				}

				// Contains uses default string equality, so the computed hash must match an entry
				// exactly, including the uppercase hex used in correctShas.
				if (correctShas.Contains(sha2256))
				{
					health.Status = HealthCheckStatus.Green;
				}
				else
				{
					health.Status = HealthCheckStatus.Red;
				}
			}
			catch (Exception)
			{
				// Any exception from hashing the file yields Yellow instead of propagating.
				health.Status = HealthCheckStatus.Yellow;
			}

			return health;
		}

		/// <summary>
		/// Reads "Work Grant Token Expiry" as a number using the same two-path lookup as
		/// LocalMachineUInt32ValueCheck, but grades on fixed numbers instead of parsing the
		/// threshold strings.
		/// </summary>
		internal static HealthCheck CheckWorkGrantTokenExpiry(Bitness bitness)
		{
			var regBitness = (bitness == Bitness.x64) ? RegistryView.Registry64 : RegistryView.Registry32;

			HealthCheck health = new HealthCheck
			{
				Summary = "Work Grant Token Expiry",
				Description = "The authentication request process involves exchanging an authentication code for an authentication token. In this process, Work Server sends its request to an authentication service which then sends its response back to Work Server. The Work Grant Token Expiry registry setting determines the amount of time allotted for this to occur and must be configured with an appropriate value.",
				Type = HealthCheckType.Registry,
				TechNote = "32020-4926",
				TechNoteLink = "https://support.example/hc/en-us/articles/360052161613-healthcheck",
				Category = HealthCheckCategory.Login,
				RegistryHive = "HKLM",
				RegistryKey = @"SOFTWARE\Interwoven\WorkSite\imDmsSvc",
				CustomRegistryKey = @"SOFTWARE\Interwoven\Worksite\imDmsSvc",
				RegistryValue = "Work Grant Token Expiry",
				GreenValue = "5",
				YellowValue = "0",
				RedValue = "0"
			};

			// Check if HKLM64 or HKLM32
			if (regBitness == RegistryView.Registry32)
			{
				// Records on the result that the 32-bit view was searched; the 64-bit case leaves
				// IsHKLM32bit untouched.
				health.IsHKLM32bit = true;
			}

			string checkPath = health.CustomRegistryKey;
			// Reads as: the custom key is missing, or it is present but lacks the value.
			if (!RegKeyUtil.HKLMExists(health.CustomRegistryKey, regBitness) ||
					(RegKeyUtil.HKLMExists(health.CustomRegistryKey, regBitness) && !RegKeyUtil.HKLMValueExists(checkPath, health.RegistryValue, regBitness)))
			{
				// The switch to RegistryKey happens only if that key exists; otherwise checkPath
				// stays on CustomRegistryKey, the lookup below fails, and the missing-value branch
				// runs.
				if (RegKeyUtil.HKLMExists(health.RegistryKey, regBitness))
				{
					checkPath = health.RegistryKey;
				}
			}

			if (RegKeyUtil.HKLMValueExists(checkPath, health.RegistryValue, regBitness))
			{
				// Example: a stored 10 is neither 5 nor 0, so CurrentValue becomes "10" and Status
				// is Yellow.
				int curValue = RegKeyUtil.GetLocalMachineUInt32(checkPath, health.RegistryValue, regBitness);

				health.CurrentValue = curValue.ToString();
				if (curValue == 5)
				{
					health.Status = HealthCheckStatus.Green;
				}
				else if (curValue == 0)
				{
					health.Status = HealthCheckStatus.Red;
				}
				else
				{
					health.Status = HealthCheckStatus.Yellow;
				}
			}
			else
			{
				// An absent value is treated as Green, and Type switches to RegistryNoCurrentValue
				// because CurrentValue was never filled.
				health.Status = HealthCheckStatus.Green;
				if (health.Type == HealthCheckType.Registry && String.IsNullOrWhiteSpace(health.CurrentValue))
				{
					health.Type = HealthCheckType.RegistryNoCurrentValue;
				}
			}
			return health;
		}

		/// <summary>
		/// Counts how many subkeys have "Web Content" set to "y": exactly one is Green, more than
		/// one is Red, none is Yellow.
		/// </summary>
		internal static HealthCheck CheckWebContentEnabled(Bitness bitness)
		{
			var regBitness = (bitness == Bitness.x64) ? RegistryView.Registry64 : RegistryView.Registry32;

			HealthCheck health = new HealthCheck
			{
				Summary = "Web Content enabled",
				Description = "The <strong>Web Content</strong> setting must be enabled for exactly one daldaTia Work library. This setting allows for the storage of users' web preferences and for the creation of necessary temporary files based on the designated Work library, and access to daldaTia Control Center and the daldaTia Work web application is not allowed without a library being designated for web content. Unexpected behavior can occur if <strong>Web Content</strong> is enabled for more than one library.",
				Type = HealthCheckType.FileCount,
				TechNote = "360052078914",
				TechNoteLink = "https://support.example/hc/en-us/articles/360052078914-healthcheck",
				Category = HealthCheckCategory.UnexpectedBehavior,
				RegistryHive = "HKLM",
				RegistryKey = @"SOFTWARE\Interwoven\Worksite\imDmsSvc",
				CustomRegistryKey = @"SOFTWARE\Interwoven\Worksite\imDmsSvc",
				RegistryValue = "Web Content",
				GreenValue = "y",
				YellowValue = "n",
				RedValue = "N/A"
			};

			// Subkeys are read directly under CustomRegistryKey; an empty list gives a count of
			// zero and thus Yellow.
			List<RegistrySettings> databases = RegKeyUtil.GetLocalMachineSubKeys(health.CustomRegistryKey, regBitness);
			int webEnabled = 0;
			foreach (RegistrySettings database in databases)
			{
				// The match reads GreenValue while it is still "y", so this loop must run before
				// GreenValue is overwritten below.
				if (database.RegistryKeyValues.Any(p => (p.Name.ToLower() == health.RegistryValue.ToLower() && p.Value.ToLower() == health.GreenValue.ToLower())))
				{
					webEnabled++;
				}
			}
			// From here GreenValue and CurrentValue hold counts, not registry text, so the result
			// shows the expected "1" against the found count. Example: three enabled databases
			// give CurrentValue "3" and Red.
			health.GreenValue = "1";
			health.CurrentValue = webEnabled.ToString();
			health.CustomRegistryKey += @"\[Database]";

			if (webEnabled == 1)
			{
				health.Status = HealthCheckStatus.Green;
			}
			else if (webEnabled > 1)
			{
				health.Status = HealthCheckStatus.Red;
			}
			else
			{
				health.Status = HealthCheckStatus.Yellow;
			}
			return health;
		}

		/// <summary>
		/// "Allow Unicode Data" reading "y" in any case or being absent is Green; "n" is Yellow,
		/// and anything else is Red.
		/// </summary>
		internal static HealthCheck CheckAllowUnicodeData(Bitness bitness)
		{
			var regBitness = (bitness == Bitness.x64) ? RegistryView.Registry64 : RegistryView.Registry32;

			HealthCheck health = new HealthCheck
			{
				Summary = "Add Unicode support to the daldaTia Work library",
				Description = "Unicode support should be enabled when running 9.x or later versions of daldaTia Work client applications. Without Unicode enabled, Unicode data cannot be saved to the daldaTia Work library.",
				Type = HealthCheckType.Registry,
				TechNote = "360056644933",
				TechNoteLink = "https://support.example/hc/en-us/articles/360056644933-healthcheck",
				Category = HealthCheckCategory.MissingFunctionality,
				RegistryHive = "HKLM",
				RegistryKey = @"SOFTWARE\Interwoven\Worksite\imDmsSvc",
				CustomRegistryKey = @"SOFTWARE\Interwoven\Worksite\imDmsSvc",
				RegistryValue = "Allow Unicode Data",
				GreenValue = "y",
				YellowValue = "n",
				RedValue = "N/A"
			};

			return LocalMachineStringValueCheck(health, regBitness);
		}

		/// <summary>
		/// Green when "Default Document Class" reads "doc" in any case or is absent; "n" and any
		/// other class give Yellow, because invalid values use Yellow here. Example: "DOC"
		/// lowercases to "doc" and passes, while "MEMO" gives Yellow.
		/// </summary>
		internal static HealthCheck CheckDefaultDocumentClass(Bitness bitness)
		{
			var regBitness = (bitness == Bitness.x64) ? RegistryView.Registry64 : RegistryView.Registry32;

			HealthCheck health = new HealthCheck
			{
				Summary = "Unable to save changes in daldaTia Control Center due to invalid Default Document Class registry setting",
				Description = "daldaTia Work administrators will experience failures in saving settings and uploading files in daldaTia Control Center if the <strong>Default Document Class</strong> registry setting contains a value other than <strong>DOC</strong>.",
				Type = HealthCheckType.Registry,
				TechNote = "360053368774",
				TechNoteLink = "https://support.example/hc/en-us/articles/360053368774-healthcheck",
				Category = HealthCheckCategory.UnexpectedBehavior,
				RegistryHive = "HKLM",
				RegistryKey = @"SOFTWARE\Interwoven\Worksite\imDmsSvc",
				CustomRegistryKey = @"SOFTWARE\Interwoven\Worksite\imDmsSvc",
				RegistryValue = "Default Document Class",
				GreenValue = "doc",
				YellowValue = "n",
				RedValue = "N/A"
			};

			return LocalMachineStringValueCheck(health, regBitness, HealthCheckStatus.Green, HealthCheckStatus.Yellow);
		}

		/// <summary>
		/// Default grading for string checks: an absent value is Green and an unrecognised value is
		/// Red.
		/// </summary>
		private static HealthCheck LocalMachineStringValueCheck(HealthCheck health, RegistryView regBitness)
		{
			return LocalMachineStringValueCheck(health, regBitness, HealthCheckStatus.Green, HealthCheckStatus.Red);
		}

		// This will look in the backup place in case the value does not exist in the original
		private static HealthCheck LocalMachineStringValueCheck(HealthCheck health, RegistryView regBitness, HealthCheckStatus defaultStatus, HealthCheckStatus invalidStatus)
		{
			// Check if HKLM64 or HKLM32
			if (regBitness == RegistryView.Registry32)
			{
				// Marks the result as read from the 32-bit view.
				health.IsHKLM32bit = true;
			}

			string checkPath = health.CustomRegistryKey;
			// If the key is missing, or present without the value, RegistryKey is tried instead.
			// When both paths are the same string, as in most checks here, the fallback lands on
			// the same key.
			if (!RegKeyUtil.HKLMExists(health.CustomRegistryKey, regBitness) ||
					(RegKeyUtil.HKLMExists(health.CustomRegistryKey, regBitness) && !RegKeyUtil.HKLMValueExists(checkPath, health.RegistryValue, regBitness)))
			{
				if (RegKeyUtil.HKLMExists(health.RegistryKey, regBitness))
				{
					checkPath = health.RegistryKey;
				}
			}

			if (RegKeyUtil.HKLMValueExists(checkPath, health.RegistryValue, regBitness))
			{
				// The stored text is lowercased before comparison, so thresholds written with
				// uppercase letters never match a stored value.
				health.CurrentValue = RegKeyUtil.GetLocalMachineString(checkPath, health.RegistryValue, regBitness).ToLower();
				// When two thresholds are equal the first branch wins, in the order Green, then
				// Yellow, then Red.
				if (health.CurrentValue == health.GreenValue)
				{
					health.Status = HealthCheckStatus.Green;
				}
				else if (health.CurrentValue == health.YellowValue)
				{
					health.Status = HealthCheckStatus.Yellow;
				}
				else if (health.CurrentValue == health.RedValue)
				{
					health.Status = HealthCheckStatus.Red;
				}
				else
				{
					// Stored text that matches no threshold takes the caller's invalidStatus.
					health.Status = invalidStatus;
				}
			}
			else
			{
				// With no value at either path, the caller's defaultStatus applies and
				// CurrentValue is left as constructed.
				health.Status = defaultStatus;
				if (health.Type == HealthCheckType.Registry && String.IsNullOrWhiteSpace(health.CurrentValue))
				{
					// The type changes only for Registry checks with a blank CurrentValue, so the
					// result carries RegistryNoCurrentValue when nothing was read.
					health.Type = HealthCheckType.RegistryNoCurrentValue;
				}
			}
			return health;
		}

		// This will look in the backup place in case the value does not exist in the original
		private static HealthCheck LocalMachineUInt32ValueCheck(HealthCheck health, RegistryView regBitness)
		{
			// Numeric counterpart of the two-argument string overload: absent is Green,
			// unrecognised is Red.
			return LocalMachineUInt32ValueCheck(health, regBitness, HealthCheckStatus.Green, HealthCheckStatus.Red);
		}

		/// <summary>
		/// Same lookup path and branch order as LocalMachineStringValueCheck, but compares the
		/// value read as an int against thresholds parsed with Int32.Parse.
		/// </summary>
		private static HealthCheck LocalMachineUInt32ValueCheck(HealthCheck health, RegistryView regBitness, HealthCheckStatus defaultStatus, HealthCheckStatus invalidStatus = HealthCheckStatus.Red)
		{
			// Check if HKLM64 or HKLM32
			if (regBitness == RegistryView.Registry32)
			{
				health.IsHKLM32bit = true;
			}

			string checkPath = health.CustomRegistryKey;
			if (!RegKeyUtil.HKLMExists(health.CustomRegistryKey, regBitness) ||
					(RegKeyUtil.HKLMExists(health.CustomRegistryKey, regBitness) && !RegKeyUtil.HKLMValueExists(checkPath, health.RegistryValue, regBitness)))
			{
				if (RegKeyUtil.HKLMExists(health.RegistryKey, regBitness))
				{
					checkPath = health.RegistryKey;
				}
			}

			if (RegKeyUtil.HKLMValueExists(checkPath, health.RegistryValue, regBitness))
			{
				int curValue = RegKeyUtil.GetLocalMachineUInt32(checkPath, health.RegistryValue, regBitness);

				health.CurrentValue = curValue.ToString();
				// Each threshold is parsed only when its branch is reached, and Int32.Parse throws
				// FormatException on text such as "N/A", so every threshold a value can reach must
				// be numeric. Example: with GreenValue "5" and YellowValue "0", a stored 0 fails
				// the "5" test, matches "0", and gives Yellow.
				if (curValue == Int32.Parse(health.GreenValue))
				{
					health.Status = HealthCheckStatus.Green;
				}
				else if (curValue == Int32.Parse(health.YellowValue))
				{
					health.Status = HealthCheckStatus.Yellow;
				}
				else if (curValue == Int32.Parse(health.RedValue))
				{
					health.Status = HealthCheckStatus.Red;
				}
				else
				{
					// invalidStatus defaults to Red when the caller passes only defaultStatus.
					health.Status = invalidStatus;
				}
			}
			else
			{
				// As in the string check, a missing value takes defaultStatus and may switch Type
				// to RegistryNoCurrentValue.
				health.Status = defaultStatus;
				if (health.Type == HealthCheckType.Registry && String.IsNullOrWhiteSpace(health.CurrentValue))
				{
					health.Type = HealthCheckType.RegistryNoCurrentValue;
				}
			}
			return health;
		}
	}
}
