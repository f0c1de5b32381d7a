/*
 * Detects a locally installed OCR server from its Windows service registration, then copies its
 * config file and logs into a per-product folder under the support path and writes prerequisite
 * and file summaries there. CheckInstallation has to run first, because it derives InstallPath and
 * creates the SupportPath\Name folder. The config and log locations are built from InstallPath,
 * and the summary files are written into that folder. Every gathered or written path is added to
 * the filesCopied and directoryCreated lists of the Settings instance passed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;

using Microsoft.Win32;

using SupportTool;
using SupportTool.Framework;
using SupportTool.Models;

namespace SupportToolLib.Models.v2
{
	using static RegKeyUtil;
	
	public class WorkOcr : Server, IProduct
	{
		/// <summary>
		/// Kept out of serialization, and left null by the parameterless constructor, so the
		/// gathering methods need an instance built with Settings.
		/// </summary>
		[NonSerialized]
		private readonly Settings _settings;
		
		public WorkOcr()
		{
			Name = "Work OCR Server";
		}

		public WorkOcr(Settings settings)
		{
			_settings = settings;

			Name = "Work OCR Server";
		}

		public override void CheckInstallation()
		{
			WorkSiteUtil.PrintStatus($"Checking for {Name}: ", _settings.IsVerbose);

			// The service's ImagePath value is read from the 64-bit registry view, and an empty or
			// absent value skips detection.
			if (!string.IsNullOrEmpty(GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\iManageWorkOCR", "ImagePath", RegistryView.Registry64)))
			{
				// execute path includes \"<path>\bin\iManageWorkOCR.exe\"  -srv
				// Seeing where the exe is and work up a level.  Clean up the \" first
				var SvcPath = GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\iManageWorkOCR", "ImagePath", RegistryView.Registry64);
				// The helper turns the raw service command line into a plain file path, and only a
				// file that exists on disk counts as an install.
				SvcPath = WorkSiteUtil.GetFilePathFromServiceImagePath(SvcPath);
				if (File.Exists(SvcPath))
				{
					SvcPath = Path.GetDirectoryName(SvcPath);  // now at bin directory
					InstallPath = Directory.GetParent(SvcPath).FullName;  // now at main directory
					IsInstalled = true;
					Platform = Bitness.x64;
				}
			}

			if (IsInstalled)
			{
				WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
				// The folder is created and recorded only when absent, so a rerun does not add it
				// to directoryCreated twice.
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
			WorkSiteUtil.PrintLine("\t\tGathering Work OCR Server settings", _settings.IsVerbose);

			// Takes only rendition.cfg from the config folder directly below InstallPath, destined
			// for a conf subfolder under this product's name.
			var lstLogs = new List<LogInfo>
			{
				new LogInfo
				{
					Message = "Accusoft OCR Config",
					Type = LogType.Folder,
					Location = Path.Combine(InstallPath, @"config\"),
					FolderName = Path.Combine(Name, "conf"),
					LogName = "rendition.cfg",
					DisplayMessage = false,
					SearchOption = SearchOption.TopDirectoryOnly
				}
			};

			GetLogInfo(lstLogs, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
		}

		public override void GetLogs()
		{
			WorkSiteUtil.PrintLine("\t\tGathering Work OCR Server Service Logs", _settings.IsVerbose);

			var lstLogs = new List<LogInfo>
			{
				new LogInfo
				{
					Message = "OCR Apache Logs",
					Type = LogType.Folder,
					Location = Path.Combine(InstallPath, @"apache\logs\"),
					FolderName = Path.Combine(Name, "logs"),
					LogName = "ocr*.log",
					DisplayMessage = false,
					SearchOption = SearchOption.TopDirectoryOnly
				}
			};
			// Only the first existing folder of two is added, and both are searched recursively.
			// The first is the running account's roaming data. The second is the system profile's
			// roaming data, reached through the sysnative alias, which lets a 32-bit process see
			// the real System32 folder.
			if (Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"iManage\WorkSite\OCR\logs\")))
			{
				lstLogs.Add(new LogInfo
				{
					Message = "Accusoft OCR Logs",
					Type = LogType.Folder,
					Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"iManage\WorkSite\OCR\logs\"),
					FolderName = Path.Combine(Name, "logs"),
					LogName = "OCRAccusoft*.*",
					DisplayMessage = false,
					SearchOption = SearchOption.AllDirectories
				});
			}
			else if (Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), @"sysnative\config\systemprofile\AppData\Roaming\iManage\WorkSite\OCR\logs\")))
			{
				lstLogs.Add(new LogInfo
				{
					Message = "Accusoft OCR Logs",
					Type = LogType.Folder,
					Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), @"sysnative\config\systemprofile\AppData\Roaming\iManage\WorkSite\OCR\logs\"),
					FolderName = Path.Combine(Name, "logs"),
					LogName = "OCRAccusoft*.*",
					DisplayMessage = false,
					SearchOption = SearchOption.AllDirectories
				});
			}

			GetLogInfo(lstLogs, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
		}

		public override void GetRegistry()
		{
		}

		public override void CheckPrerequisites()
		{
			WorkSiteUtil.PrintLine("\t\tChecking Work OCR Server Prerequisites", _settings.IsVerbose);

			PrerequisitesUtil.Net461x64(this);
			PrerequisitesUtil.JavaJdk8(this);

			PrerequisitesUtil.MSVisualCPP2010x64(this);
			PrerequisitesUtil.MSVisualCPP2013x64(this);

			PrerequisitesUtil.Python27(this);
			PrerequisitesUtil.Redis(this);

			// The summary goes into the folder created by CheckInstallation, and its path is then
			// recorded as a copied file.
			WorkSiteUtil.WriteMissingPrerequisiteSummary(this, Path.Combine(_settings.SupportPath, Name, "MissingPrereqSummary.txt"));
			_settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "MissingPrereqSummary.txt"));
		}

		public override void GetFileInformation(bool runHash)
		{
			WorkSiteUtil.PrintLine("\t\tCapturing Work OCR Server File Information", _settings.IsVerbose);
			// The base class gathers file data first, and only then is the summary written from
			// this product and recorded.
			base.GetFileInformation(runHash);
			WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
			_settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
		}

		public override void RunHealthCheck()
		{
			// None explicitly
		}
	}
}
