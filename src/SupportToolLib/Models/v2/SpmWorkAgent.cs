/*
 * Looks up the agent service through the ImagePath of its registry service entry and derives a
 * version from the name of an agent jar in the executable's folder. It then gathers config files
 * and logs from that folder and writes a file summary into a per-product folder under the support
 * path. CheckInstallation must come first, because it sets InstallPath, Version and IsInstalled
 * and creates the output folder the other methods write to. Registry, prerequisite, antivirus and
 * health-check steps are empty here.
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
  public class SPMWorkAgent : Server, IProduct
  {
    /// <summary>
    /// Only the settings constructor sets this. The collectors take verbosity, SupportPath and the
    /// shared filesCopied and directoryCreated lists from it.
    /// </summary>
    [NonSerialized]
    readonly Settings _settings;

    public SPMWorkAgent()
    {
      this.Name = "SPM Work Agent";
    }
    public SPMWorkAgent(Settings settings)
    {
      this._settings = settings;
      this.Name = "SPM Work Agent";
    }


    public override void CheckInstallation()
    {

      WorkSiteUtil.PrintStatus("Checking for SPM Work Agent: ", _settings.IsVerbose);

      if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\daldatia-agent-Work", @"ImagePath", RegistryView.Registry64)))
      {
        var imgPath = RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\daldatia-agent-Work", @"ImagePath", RegistryView.Registry64);
        imgPath = WorkSiteUtil.GetFilePathFromServiceImagePath(imgPath);


        if (File.Exists(imgPath))
        {
          // The install root is the executable's own folder, with no parent step, so the jars,
          // configs and logs must sit directly in it.
          InstallPath = Path.GetDirectoryName(imgPath);
          IsInstalled = true;
          if (Directory.Exists(InstallPath))
          {
            // The jar prefix is the same one the IRM agent uses, but the search stays inside this
            // service's own folder, so each agent reads its version independently.
            var spmagentJars = Directory.GetFiles(InstallPath, "blocks-agents-*.jar");
            if (spmagentJars.Length > 0)
            {//.\blocks-agents-2.0.9-spm-releases-v13.1.3.0.jar
              var verStringIndex = Path.GetFileNameWithoutExtension(spmagentJars[0]).Replace("blocks-agents-", "");
              // Everything from "-spm-releases-" on is dropped, so the example gives "2.0.9"; a
              // name without it is kept whole.
              if (verStringIndex.IndexOf("-spm-releases-") >= 0)
                verStringIndex = verStringIndex.Remove(verStringIndex.IndexOf("-spm-releases-"));
              Version = verStringIndex;
            }
          }
          Platform = Bitness.x64;
        }
      }

      // If the agent is missing, InstallPath and Version are cleared and nothing is created.
      // Otherwise the product folder is made and listed in directoryCreated only when it did not
      // exist yet.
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
      WorkSiteUtil.PrintLine($"\t\tGathering {Name} settings", _settings.IsVerbose);
      // .cfg, .yml and .xml files from the top of the install folder are copied into the product's
      // conf subfolder.
      List<LogInfo> configFilelist = new List<LogInfo>
      {
        new LogInfo{Message = "SPM Work Agent config", Type = LogType.Folder, Location = InstallPath, FolderName = Path.Combine(Name, "conf"), LogName = "*.cfg", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly},
        new LogInfo{Message = "SPM Work Agent yml config", Type = LogType.Folder, Location = InstallPath, FolderName = Path.Combine(Name, "conf"), LogName = "*.yml", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly},
        new LogInfo{Message = "SPM Work Agent xml config", Type = LogType.Folder, Location = InstallPath, FolderName = Path.Combine(Name, "conf"), LogName = "*.xml", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly }

      };
      GetLogInfo(configFilelist, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
    }
    public override void GetLogs()
    {
      WorkSiteUtil.PrintLine($"\t\tGathering {Name} Logs", _settings.IsVerbose);
      // Only top-level .log files in the install folder are gathered into the product's logs
      // subfolder.
      List<LogInfo> logFilelist = new List<LogInfo>
      {
        new LogInfo{Message = "SPM Work Agent Logs", Type = LogType.Folder, Location = InstallPath, FolderName = Path.Combine(Name, "logs"), LogName = "*.log", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly}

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
      WorkSiteUtil.PrintLine($"\t\tCapturing {Name} File Information", _settings.IsVerbose);

      base.GetFileInformation(runHash);

      // The shared check receives the install folder and the versioned agent jar pattern, and it
      // runs before the summary is written and added to filesCopied.
      WorkSiteUtil.CheckForWorkSiteFile(this, InstallPath, "blocks-agents-*-spm-releases-v*.jar", true);
      
      WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
      _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
    }

    public override void RunHealthCheck()
    {
    }
  }
}
