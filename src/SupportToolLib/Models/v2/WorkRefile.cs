/*
 * Detects the refile service through its config-file registry value, then copies its YAML config
 * and service logs, exports its registry key and checks prerequisites by version.
 * CheckInstallation runs first and sets InstallPath, Version and Platform, which the later steps
 * read. It also creates the SupportPath\Name folder that exports and summaries go into. The log
 * folder comes separately from a log-path registry value. A runtime prerequisite is checked only
 * for versions below a fixed threshold, and every copied or written path is added to the Settings
 * lists.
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

	public class WorkRefile : Server, IProduct
	{
		[NonSerialized]
		private readonly Settings _settings;

		public WorkRefile()
		{
			Name = "Work Refile Service";
		}

		public WorkRefile(Settings settings)
		{
			_settings = settings;

			Name = "Work Refile Service";
		}

		public override void CheckInstallation()
		{
			// The status label is fixed text here rather than Name, which reads Work Refile
			// Service.
			WorkSiteUtil.PrintStatus("Checking for Work Refile Server: ", _settings.IsVerbose);

			if (!string.IsNullOrEmpty(GetLocalMachineString(@"SOFTWARE\Interwoven\WorkSite\imRefileSvc", "Config File Path", RegistryView.Registry64)))
			{
				// The install folder is the directory holding the configured config file, and it
				// counts only if the service executable sits directly in it.
				var imagePath = Path.GetDirectoryName(GetLocalMachineString(@"SOFTWARE\Interwoven\WorkSite\imRefileSvc", "Config File Path", RegistryView.Registry64));
				if (File.Exists(Path.Combine(imagePath, "imRefileSvc.exe")))
				{
					InstallPath = imagePath;
					IsInstalled = true;

					var fileVersion = GetLocalMachineString(@"SOFTWARE\Interwoven\WorkSite\imRefileSvc", "version", RegistryView.Registry64);
					Version = string.IsNullOrWhiteSpace(fileVersion) ? "10.2.0.0" : fileVersion;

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
					// The folder is recorded only when this call created it.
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
			WorkSiteUtil.PrintLine("\t\tGathering Work Refile Server settings", _settings.IsVerbose);

			var lstLogs = new List<LogInfo>
			{
				new LogInfo
				{
					// refile.yml is taken only from the install folder itself, into a Conf
					// subfolder under this product's name.
					Message = "Refile Service Config",
					Type = LogType.Folder,
					Location = InstallPath,
					FolderName = Path.Combine(Name, "Conf"),
					LogName = "refile.yml",
					DisplayMessage = false,
					SearchOption = SearchOption.TopDirectoryOnly
				}
			};

			GetLogInfo(lstLogs, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
		}

		public override void GetLogs()
		{
			// Unlike CheckInstallation, which always reads the 64-bit view, this picks the view
			// from Platform.
			var platform = Platform == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;

			WorkSiteUtil.PrintLine("\t\tGathering Work Refile Service Logs", _settings.IsVerbose);

			var lstLogs = new List<LogInfo>();

			// Log folder comes from the Log File Path value; an absent value, or one with no
			// backslash, leaves an empty location, from which nothing is gathered.
			var serviceLogLocation = GetLocalMachineString(@"SOFTWARE\Interwoven\WorkSite\imRefileSvc", "Log File Path", platform);
			// For D:\Svc\logs\refile.log this gives D:\Svc\logs. Math.Max turns the -1 returned
			// for a value with no backslash into a zero-length cut.
			serviceLogLocation = serviceLogLocation.Substring(0, Math.Max(serviceLogLocation.LastIndexOf('\\'), 0));
			// The three entries share one location and destination and differ only by file
			// pattern.
			lstLogs.Add(new LogInfo
			{
				Message = "Refile Service Logs",
				Type = LogType.Folder,
				Location = serviceLogLocation,
				FolderName = System.IO.Path.Combine(Name, "Logs"),
				LogName = "refile.*",
				DisplayMessage = false,
				SearchOption = System.IO.SearchOption.TopDirectoryOnly
			});
			lstLogs.Add(new LogInfo
			{
				Message = "Refile Service Logs",
				Type = LogType.Folder,
				Location = serviceLogLocation,
				FolderName = System.IO.Path.Combine(Name, "Logs"),
				LogName = "imrefilesvc-stderr.*",
				DisplayMessage = false,
				SearchOption = System.IO.SearchOption.TopDirectoryOnly
			});
			lstLogs.Add(new LogInfo
			{
				Message = "Refile Service Logs",
				Type = LogType.Folder,
				Location = serviceLogLocation,
				FolderName = System.IO.Path.Combine(Name, "Logs"),
				LogName = "commons-daemon.*",
				DisplayMessage = false,
				SearchOption = System.IO.SearchOption.TopDirectoryOnly
			});

			GetLogInfo(lstLogs, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);

		}

		public override void GetRegistry()
		{
			// The view follows Platform, which is set to x64 only by a found install.
			var platform = Platform == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;

			WorkSiteUtil.PrintLine("\t\tCapturing Work Refile Service Registry Information", _settings.IsVerbose);
			CurrentUserRegistry = GetCurrentUserSubKeys(@"SOFTWARE\Interwoven\WorkSite\imRefileSvc");
			LocalMachineRegistry = GetLocalMachineSubKeys(@"SOFTWARE\Interwoven\WorkSite\imRefileSvc", platform);

			// Copy HKCU to debugfolder
			WorkSiteUtil.RegistryExport(CurrentUserRegistry, Path.Combine(_settings.SupportPath, Name, "HKCU.txt"), Environment.Is64BitOperatingSystem, false);
			_settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKCU.txt"));
			// Copy HKLM to debugfolder
			WorkSiteUtil.RegistryExport(LocalMachineRegistry, Path.Combine(_settings.SupportPath, Name, "HKLM.txt"), Environment.Is64BitOperatingSystem, true);
			_settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKLM.txt"));

		}

		public override void CheckPrerequisites()
		{
			WorkSiteUtil.PrintLine("\t\tChecking Work Refile Service Prerequisites", _settings.IsVerbose);

			// Java is only required for versions before 10.3.267
			Version v;
			v = System.Version.TryParse(Version, out v) ? v : System.Version.Parse("10.2.0.0");
			if (v < System.Version.Parse("10.3.267.0"))
			{
				PrerequisitesUtil.JavaJre8(this);
			}

			// The summary goes into the folder created by CheckInstallation and is then recorded.
			WorkSiteUtil.WriteMissingPrerequisiteSummary(this, Path.Combine(_settings.SupportPath, Name, "MissingPrereqSummary.txt"));
			_settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "MissingPrereqSummary.txt"));
		}

		public override void GetFileInformation(bool runHash)
		{
			WorkSiteUtil.PrintLine("\t\tCapturing Work Refile Service File Information", _settings.IsVerbose);
			// Base file gathering runs before the summary is written from this product and
			// recorded.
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
