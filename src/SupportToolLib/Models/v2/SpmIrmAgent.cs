/*
 * Recognises the agent service by the ImagePath of its registry service entry and takes its
 * version from the first agent jar found beside the executable. It then copies config files and
 * logs from that folder and writes a file summary into a per-product folder under the support
 * path. CheckInstallation fills InstallPath, Version and IsInstalled and creates the output
 * folder, so the collectors depend on it running first. The registry, prerequisite, antivirus and
 * health-check overrides are empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using Microsoft.Win32;
using SupportTool;
using SupportTool.Models;

// ReSharper disable once CheckNamespace
namespace SupportToolLib.Models.v2
{
  public class SpmIrmAgent : Server, IProduct
  {
    /// <summary>
    /// Only the settings constructor assigns this. It supplies verbosity, the support root and the
    /// shared lists of created folders and copied files.
    /// </summary>
    [NonSerialized]
    readonly Settings _settings;

    public SpmIrmAgent()
    {
      this.Name = "SPM IRM Agent";
    }
    public SpmIrmAgent(Settings settings)
    {
      this._settings = settings;
      this.Name = "SPM IRM Agent";
    }


    public override void CheckInstallation()
    {

      WorkSiteUtil.PrintStatus("Checking for SPM IRM Agent: ", _settings.IsVerbose);

      if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\daldatia-agent-IRM", @"ImagePath", RegistryView.Registry64)))
      {
        var imgPath = RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\daldatia-agent-IRM", @"ImagePath", RegistryView.Registry64);
        imgPath = WorkSiteUtil.GetFilePathFromServiceImagePath(imgPath);


        if (File.Exists(imgPath))
        {
          // The install root is the folder that holds the executable, and every later lookup stays
          // at its top level.
          InstallPath = Path.GetDirectoryName(imgPath);
          IsInstalled = true;
          if (Directory.Exists(InstallPath))
          {
            var spmagentJars = Directory.GetFiles(InstallPath, "blocks-agents-*.jar");
            if (spmagentJars.Length > 0)
            {
              var verStringIndex = Path.GetFileNameWithoutExtension(spmagentJars[0]).Replace("blocks-agents-", "");
              if (verStringIndex.IndexOf("-spm-releases-") >= 0)
                verStringIndex = verStringIndex.Remove(verStringIndex.IndexOf("-spm-releases-"));
              Version = verStringIndex;
            }
          }
          Platform = Bitness.x64;
        }
      }

      // When not found, path and version are blanked and the method stops. Otherwise the product
      // folder is created and recorded, but only if it is new.
      if (!IsInstalled)
      {
        WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
        InstallPath = string.Empty;
        IsInstalled = false;
        Version = string.Empty;
        return;
      }


      WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);

      if (Directory.Exists(Path.Combine(_settings.SupportPath, Name)))
        return;

      Directory.CreateDirectory(Path.Combine(_settings.SupportPath, Name));
      _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name));
    }

    public override void AntiVirusExclusionCheck()
    {
    }

    public override void GetConfiguration()
    {
      //Configuration files
      WorkSiteUtil.PrintLine("\t\tGathering SPM IRM Agent settings", _settings.IsVerbose);
      // .cfg, .yml and .xml files from the top of the install folder all go to the product's conf
      // subfolder.
      List<LogInfo> configFilelist = new List<LogInfo>
      {
        new LogInfo{Message = "SPM IRM Agent config", Type = LogType.Folder, Location = InstallPath, FolderName = Path.Combine(Name, "conf"), LogName = "*.cfg", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly},
        new LogInfo{Message = "SPM IRM Agent yml config", Type = LogType.Folder, Location = InstallPath, FolderName = Path.Combine(Name, "conf"), LogName = "*.yml", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly},
        new LogInfo{Message = "SPM IRM Agent xml config", Type = LogType.Folder, Location = InstallPath, FolderName = Path.Combine(Name, "conf"), LogName = "*.xml", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly }

      };
      GetLogInfo(configFilelist, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
    }
   public override void GetLogs()
    {
      WorkSiteUtil.PrintLine("\t\tGathering SPM IRM Agent Logs", _settings.IsVerbose);
      // Only .log files at the top of the install folder are copied, into the product's logs
      // subfolder.
      List<LogInfo> logFilelist = new List<LogInfo>
      {
        new LogInfo{Message = "SPM IRM Agent Logs", Type = LogType.Folder, Location = InstallPath, FolderName = Path.Combine(Name, "logs"), LogName = "*.log", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly}

      };
      GetLogInfo(logFilelist, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
    }

    public override void GetRegistry()
    {
    }

    public override void CheckPrerequisites()
    {
    }

    public override void GetFileInformation(bool runHash)
    {
      WorkSiteUtil.PrintLine("\t\tCapturing SPM IRM Agent File Information", _settings.IsVerbose);

      base.GetFileInformation(runHash);

      // Before the summary is written and recorded, the shared check is given the install folder
      // and the pattern for the versioned agent jar.
      WorkSiteUtil.CheckForWorkSiteFile(this, InstallPath, "blocks-agents-*-spm-releases-v*.jar", true);

      WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
      _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));

    }

    public override void RunHealthCheck()
    {
    }
  }
}
