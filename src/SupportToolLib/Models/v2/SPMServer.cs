/*
 * Detects the service from the ImagePath of its registry service entry and reads a version from a
 * jar file name. It then copies config files and logs from the install folder and writes a file
 * summary into a per-product folder under the support path. CheckInstallation sets InstallPath,
 * Version and IsInstalled and creates that folder, so it must run before the collectors. Registry
 * capture, prerequisite, antivirus and health checks do nothing here.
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
  public class SPMServer : Server, IProduct
  {
    /// <summary>
    /// Only the settings constructor sets this. The collecting methods read verbosity, SupportPath
    /// and the shared filesCopied and directoryCreated lists from it.
    /// </summary>
    [NonSerialized]
    readonly Settings _settings;

    public SPMServer()
    {
      this.Name = "SPM Server";
    }
    public SPMServer(Settings settings)
    {
      this._settings = settings;
      this.Name = "SPM Server";
    }


    public override void CheckInstallation()
    {

      WorkSiteUtil.PrintStatus("Checking for SPM Server: ", _settings.IsVerbose);

      if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\daldatia-spm", @"ImagePath", RegistryView.Registry64)))
      {
        var imgPath = RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\daldatia-spm", @"ImagePath", RegistryView.Registry64);
        imgPath = WorkSiteUtil.GetFilePathFromServiceImagePath(imgPath);


        if (File.Exists(imgPath))
        {
          // The install root is the executable's own folder. The jar, config files and logs are
          // all looked up at its top level.
          InstallPath = Path.GetDirectoryName(imgPath);
          IsInstalled = true;
          if (Directory.Exists(InstallPath))
          {
            // The folder check guards the search, so a missing folder leaves Version unset instead
            // of making GetFiles throw.
            var spmServerJars = Directory.GetFiles(InstallPath, "blocks-server-*.jar");
            if (spmServerJars.Length > 0)
            {
              // Only the first matching jar is used; "blocks-server-" is stripped and anything from
              // "-spm-releases-" on is cut, leaving the version, for example "2.0.9".
              var verStringIndex = Path.GetFileNameWithoutExtension(spmServerJars[0]).Replace("blocks-server-", "");
              if (verStringIndex.IndexOf("-spm-releases-") >= 0)
                verStringIndex = verStringIndex.Remove(verStringIndex.IndexOf("-spm-releases-"));

              Version = verStringIndex;
            }
          }
          Platform = Bitness.x64;
        }
      }

      // When not found, the method returns early with path and version cleared. On success it
      // creates the product folder and adds it to directoryCreated, but only if the folder did not
      // already exist.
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
      // All three patterns search only the top of the install folder and copy into the product's
      // conf subfolder. They match .cfg files, .properties files and the SAML service provider
      // metadata XML files.
      List<LogInfo> configFilelist = new List<LogInfo>
      {
        new LogInfo{Message = "SPM Server config", Type = LogType.Folder, Location = InstallPath, FolderName = Path.Combine(Name, "conf"), LogName = "*.cfg", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly},
        new LogInfo{Message = "SPM Server yml config", Type = LogType.Folder, Location = InstallPath, FolderName = Path.Combine(Name, "conf"), LogName = "*.properties", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly},
        new LogInfo{Message = "SPM Service Provider metadata", Type = LogType.Folder, Location = InstallPath, FolderName = Path.Combine(Name, "conf"), LogName = "saml_sp-metadata*.xml", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly }

      };
      GetLogInfo(configFilelist, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
    }
    public override void GetLogs()
    {
      WorkSiteUtil.PrintLine($"\t\tGathering {Name} Logs", _settings.IsVerbose);
      // Only the top of the install folder is searched for .log files; subfolders are not visited.
      List<LogInfo> logFilelist = new List<LogInfo>
      {
        new LogInfo{Message = "SPM Server Logs", Type = LogType.Folder, Location = InstallPath, FolderName = Path.Combine(Name, "logs"), LogName = "*.log", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly}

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

      // Before the summary is written, the shared check receives the install folder and the
      // pattern for the versioned server jar.
      WorkSiteUtil.CheckForWorkSiteFile(this, InstallPath, "blocks-server-*-spm-releases-v*.jar", true);

      WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
      _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
    }

    public override void RunHealthCheck()
    {
    }
  }
}
