/*
 * Detects the preview server from an install-path value under its registry key. It then copies its
 * YAML config and log files into the support folder and exports its registry key to text files.
 * CheckInstallation runs first: it derives InstallPath from that value and creates the
 * SupportPath\Name folder that the exports and summaries are written into. Each written or copied
 * path is added to the Settings lists.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Microsoft.Win32;

using SupportTool;
using SupportTool.Framework;
using SupportTool.Models;

namespace SupportToolLib.Models.v2
{
	using static RegKeyUtil;

	public class WorkPreview : Server, IProduct
	{
		[NonSerialized]
		private readonly Settings _settings;

		public WorkPreview()
		{
			Name = "Work Preview Server";
		}

		public WorkPreview(Settings settings)
		{
			_settings = settings;

			Name = "Work Preview Server";
		}

		public override void CheckInstallation()
		{
			WorkSiteUtil.PrintStatus($"Checking for {Name}: ", _settings.IsVerbose);

			// The value holds a file path, not a directory. It must name an existing file, and the
			// install folder is everything before its last backslash, so C:\Svc\bin\svc.exe gives
			// C:\Svc\bin.
			if (!string.IsNullOrEmpty(GetLocalMachineString(@"SOFTWARE\Accusoft\PrizmService", "InstallPath", RegistryView.Registry64)))
			{
				if (File.Exists(GetLocalMachineString(@"SOFTWARE\Accusoft\PrizmService", "InstallPath", RegistryView.Registry64)))
				{
					var ImagePath = GetLocalMachineString(@"SOFTWARE\Accusoft\PrizmService", "InstallPath", RegistryView.Registry64);
					InstallPath = ImagePath.Remove(ImagePath.LastIndexOf('\\'));
					IsInstalled = true;
					Platform = Bitness.x64;
				}
			}

			if (IsInstalled)
			{
				WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
				if (!Directory.Exists(Path.Combine(_settings.SupportPath, Name)))
				{
					// create the support directory
					Directory.CreateDirectory(Path.Combine(_settings.SupportPath, Name));
					_settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name));
				}
			}
			else
			{
				WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);

				InstallPath = string.Empty;
				IsInstalled = false;
				Version = string.Empty;
			}
		}

		public override void AntiVirusExclusionCheck()
		{
		}

		public override void GetConfiguration()
		{
			WorkSiteUtil.PrintLine("\t\tGathering Work Preview Server settings", _settings.IsVerbose);

			var lstLogs = new List<LogInfo>
			{
				new LogInfo
				{
					Message = "Accusoft Preview Server Configs",
					Type = LogType.Folder,
					Location = GetLocalMachineString(@"SOFTWARE\Accusoft\PrizmService", "InstallPath", RegistryView.Registry64),
					FolderName = "Preview Server Configs",
					LogName = "prizm-services-config.yml",
					DisplayMessage = false,
					SearchOption = SearchOption.TopDirectoryOnly
				}
			};

			GetLogInfo(lstLogs, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
		}

		public override void GetLogs()
		{
			WorkSiteUtil.PrintLine("\t\tGathering Work Preview Server Logs", _settings.IsVerbose);

			var lstLogs = new List<LogInfo>
			{
				new LogInfo
				{
					Message = "Accusoft Preview Server",
					Type = LogType.Folder,
					Location = Path.Combine(InstallPath, @"logs\"),
					FolderName = "Preview Server Logs",
					LogName = "*.log",
					DisplayMessage = false,
					SearchOption = SearchOption.AllDirectories
				}
			};

			GetLogInfo(lstLogs, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);

		}

		public override void GetRegistry()
		{
			// The registry view follows Platform, which is set to x64 only by a found install.
			var platform = Platform == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;

			WorkSiteUtil.PrintLine("\t\tCapturing Work Preview Server Registry Information", _settings.IsVerbose);
			CurrentUserRegistry = GetCurrentUserSubKeys(@"SOFTWARE\Accusoft\PrizmService");
			LocalMachineRegistry = GetLocalMachineSubKeys(@"SOFTWARE\Accusoft\PrizmService", platform);

			// Copy HKCU to debugfolder
			WorkSiteUtil.RegistryExport(CurrentUserRegistry, Path.Combine(_settings.SupportPath, Name, "HKCU.txt"), Environment.Is64BitOperatingSystem, false);
			// HKCU and HKLM exports differ only by the last flag, and both files land in the
			// folder created by CheckInstallation.
			_settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKCU.txt"));
			// Copy HKLM to debugfolder
			WorkSiteUtil.RegistryExport(LocalMachineRegistry, Path.Combine(_settings.SupportPath, Name, "HKLM.txt"), Environment.Is64BitOperatingSystem, true);
			_settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKLM.txt"));

		}

		public override void CheckPrerequisites()
		{
			WorkSiteUtil.PrintLine("\t\tChecking Work Preview Server Prerequisites", _settings.IsVerbose);

			// A single prerequisite is checked here before the summary is written and recorded.
			PrerequisitesUtil.Net45x64(this);

			WorkSiteUtil.WriteMissingPrerequisiteSummary(this, Path.Combine(_settings.SupportPath, Name, "MissingPrereqSummary.txt"));
			_settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "MissingPrereqSummary.txt"));
		}

		public override void GetFileInformation(bool runHash)
		{
			WorkSiteUtil.PrintLine("\t\tCapturing Work Preview Server File Information", _settings.IsVerbose);
			// Base file gathering runs before the summary is written from this product.
			base.GetFileInformation(runHash);
			WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
			_settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
		}

		public override void RunHealthCheck()
		{
			// None explicit
		}
	}
}
