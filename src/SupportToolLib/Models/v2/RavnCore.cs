/*
 * Finds an installed service through the ImagePath of its registry service entry. It then copies
 * its config files and logs, exports its registry branches, writes a file summary and saves JSON
 * replies from a local REST API. All output goes into a per-product folder under the settings'
 * support path. CheckInstallation sets InstallPath, Version, Platform and IsInstalled and creates
 * that folder, and the other methods read those values and write into it, so it has to run first.
 * Every output path is appended to the settings' shared filesCopied or directoryCreated lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Net;
using System.Text;
using Microsoft.Win32;
using SupportTool;
using SupportTool.Models;

// ReSharper disable once CheckNamespace
namespace SupportToolLib.Models.v2
{
  public class RavnCore : Server, IProduct
  {
    /// <summary>
    /// Holds the run settings: verbosity, the support output root, and the lists of created folders
    /// and copied files. Only the settings constructor sets it; with the parameterless constructor
    /// it stays null, yet the collecting methods read from it.
    /// </summary>
    [NonSerialized]
    readonly Settings _settings;

    public RavnCore()
    {
      this.Name = "Ravn Core";
    }
    public RavnCore(Settings settings)
    {
      this._settings = settings;
      this.Name = "Ravn Core";
    }


    public override void CheckInstallation()
    {

      WorkSiteUtil.PrintStatus("Checking for Ravn Core: ", _settings.IsVerbose);

      // Detection goes on only when the service key has a non-blank ImagePath. The value is then
      // read a second time, and the helper's result is used as the path of the service executable.
      if (!string.IsNullOrWhiteSpace(RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\RAVN-core", @"ImagePath", RegistryView.Registry64)))
      {
        
        var imgPath = RegKeyUtil.GetLocalMachineString(@"SYSTEM\CurrentControlSet\Services\RAVN-core", @"ImagePath", RegistryView.Registry64);
        imgPath = WorkSiteUtil.GetFilePathFromServiceImagePath(imgPath);


        if (File.Exists(imgPath))
        {
          // The install root is two levels above the executable. For C:\X\bin\svc.exe,
          // GetDirectoryName gives C:\X\bin and its parent gives C:\X. The lib, conf and logs
          // folders used later are all resolved from this root.
          InstallPath = Directory.GetParent(Path.GetDirectoryName(imgPath)).ToString();//Should be one above Com-FW folder
          IsInstalled = true;
          
            // A missing lib folder under the install root leaves the version unset.
            var CoreJars = Directory.Exists(Path.Combine(InstallPath, "lib")) ? Directory.GetFiles(Path.Combine(InstallPath, "lib"), "core-engine-*.jar") : new string[0];
            if (CoreJars.Length > 0)
            {//core-engine-3.0.0-beta7
              // Replace removes every occurrence of the prefix, not only the leading one. The
              // first name the file system returns is the one used, so with several engine jars
              // the version depends on that order.
              var verStringIndex = Path.GetFileNameWithoutExtension(CoreJars[0]).Replace("core-engine-", "");
              Version = verStringIndex;
            }
          
          // GetRegistry reads this to pick the 64-bit registry view.
          Platform = Bitness.x64;
        }
      }

      // On success, a folder named after the product is made under the support path. It is added
      // to directoryCreated only when this call creates it, so an existing folder is never listed
      // twice.
      if (IsInstalled)
      {
        WorkSiteUtil.PrintStatusLine("Found", true, _settings.IsVerbose);
        if (Directory.Exists(Path.Combine(_settings.SupportPath, Name)))
          return;

        Directory.CreateDirectory(Path.Combine(_settings.SupportPath, Name));
        _settings.directoryCreated.Add(Path.Combine(_settings.SupportPath, Name));
        return;
      }
      else
      {
        WorkSiteUtil.PrintStatusLine("Not Found", false, _settings.IsVerbose);
        InstallPath = string.Empty;
        IsInstalled = false;
        Version = string.Empty;
        return;
      }     
    }

    public override void AntiVirusExclusionCheck()
    {
    }

    public override void GetConfiguration()
    {
      //Configuration files
      WorkSiteUtil.PrintLine("\t\tGathering Ravn Core settings", _settings.IsVerbose);
      // All three sources land in the product's conf subfolder: wrapper.conf from conf, every
      // top-level XML file in the install root, and solrconfig.xml from conf\solr\no-hl. Each
      // search stays in its own folder.
      List<LogInfo> configFilelist = new List<LogInfo>
      {
        new LogInfo{
          Message = "Ravn Core", 
          Type = LogType.Folder, 
          Location = Path.Combine(InstallPath, "conf"), 
          FolderName = Path.Combine(Name, "conf"), 
          LogName = "wrapper.conf", 
          DisplayMessage = false, 
          SearchOption = SearchOption.TopDirectoryOnly},
        new LogInfo{Message = "Ravn Core", Type = LogType.Folder, Location = InstallPath, FolderName = Path.Combine(Name, "conf"), LogName = "*.xml", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly},
        new LogInfo{Message = "Ravn Core", Type = LogType.Folder, Location = Path.Combine(InstallPath, "conf\\solr\\no-hl"), FolderName = Path.Combine(Name, "conf"), LogName = "solrconfig.xml", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly }

      };
      GetLogInfo(configFilelist, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);


      // The seven REST calls run one after another. Each call catches its own WebException, so a
      // failing endpoint is only reported and the remaining calls still run. With a 3-second
      // timeout each, they can add about 21 seconds if every one times out.
      GetAboutConfig();
      GetOverseerStatus();
      GetConnectionConfig();
      GetInstanceStatus();
      GetStatusAll();
      GetDatabaseRavnConfig();
      GetCoreStatus();
    }
    public override void GetLogs()
    {
      WorkSiteUtil.PrintLine("\t\tGathering Ravn Core Logs", _settings.IsVerbose);
      // wrapper.log comes from the install root. The *.log* pattern in logs and its database,
      // rights and service subfolders also matches rotated names such as app.log.1, and each
      // subfolder keeps its name under the product's logs folder.
      List<LogInfo> logFilelist = new List<LogInfo>
      {
        new LogInfo{
          Message = "Ravn Core", Type = LogType.Folder, Location = InstallPath, FolderName = Path.Combine(Name, "logs"), LogName = "wrapper.log", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly},

        new LogInfo{
          Message = "Ravn Core", Type = LogType.Folder, Location = Path.Combine(InstallPath,@"logs\"),FolderName = Path.Combine(Name, "logs"),LogName = "*.log*",DisplayMessage = false,SearchOption = SearchOption.TopDirectoryOnly},
        new LogInfo{Message = "Ravn Core", Type = LogType.Folder, Location = Path.Combine(InstallPath,@"logs\database\"), FolderName = Path.Combine(Name, "logs", "database"), LogName = "*.log*", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly},
        new LogInfo{Message = "Ravn Core", Type = LogType.Folder, Location = Path.Combine(InstallPath,@"logs\rights\"), FolderName = Path.Combine(Name, "logs", "rights"), LogName = "*.log*", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly},
        new LogInfo{Message = "Ravn Core", Type = LogType.Folder, Location = Path.Combine(InstallPath,@"logs\service\"), FolderName = Path.Combine(Name, "logs", "service"), LogName = "*.log*", DisplayMessage = false, SearchOption = SearchOption.TopDirectoryOnly}

      };
      GetLogInfo(logFilelist, _settings.SupportPath, _settings.filesCopied, _settings.directoryCreated);
    }

    public override void GetRegistry()
    {
      WorkSiteUtil.PrintLine("\t\tCapturing Ravn Core Registry Information", _settings.IsVerbose);

      // Platform is x64 whenever CheckInstallation found the product, so the 64-bit view is used
      // then.
      var regView = Platform == Bitness.x64 ? RegistryView.Registry64 : RegistryView.Registry32;

      // The same key path is read from the current user hive and the local machine hive. Both
      // results are kept on the object and exported to HKCU.txt and HKLM.txt in the product
      // folder, and each path is recorded right after its export call.
      CurrentUserRegistry = RegKeyUtil.GetCurrentUserSubKeys(@"SOFTWARE\RAVN\RAVN Core");
      LocalMachineRegistry = RegKeyUtil.GetLocalMachineSubKeys(@"SOFTWARE\RAVN\RAVN Core", regView);

      WorkSiteUtil.RegistryExport(CurrentUserRegistry, Path.Combine(_settings.SupportPath, Name, "HKCU.txt"), Environment.Is64BitOperatingSystem, false);
      _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKCU.txt"));
      WorkSiteUtil.RegistryExport(LocalMachineRegistry, Path.Combine(_settings.SupportPath, Name, "HKLM.txt"), Environment.Is64BitOperatingSystem, true);
      _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "HKLM.txt"));
    }

    public override void CheckPrerequisites()
    {
    }

    public override void GetFileInformation(bool runHash)
    {
      WorkSiteUtil.PrintLine("\t\tCapturing Ravn Core File Information", _settings.IsVerbose);

      // The shared collection in Server runs before the summary is written from this object.
      base.GetFileInformation(runHash);
      
      WorkSiteUtil.WriteFileSummary(this, Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
      _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, "FileSummary.txt"));
    }

    public override void RunHealthCheck()
    {
      
    }

    /// <summary>
    /// Each wrapper like this fetches one endpoint of the API on port 11040, addressed by this
    /// machine's name, into a fixed JSON file name. A WebException becomes a verbose message
    /// instead of stopping the run.
    /// </summary>
    private  void GetAboutConfig()
    {
        try
        {

            SaveGetWebRequest($"http://{Environment.MachineName}:11040/rest/api/v3.0/about", $"about.json");
        }
        catch (WebException ex)
        {
            WorkSiteUtil.PrintLine($"\t\tUnable to get AboutConfig:  {ex.Message}", _settings.IsVerbose);
        }
     
    }
    private void GetOverseerStatus()
    {
        try
        {

            SaveGetWebRequest($"http://{Environment.MachineName}:11040/rest/api/v3.0/overseerStatusAll", $"overseerStatusAll.json");
        }
        catch (WebException ex)
        {
            WorkSiteUtil.PrintLine($"\t\tUnable to get OverseerStatus:  {ex.Message}", _settings.IsVerbose);
        }

    }
    private void GetConnectionConfig()
    {
        try
        {

            SaveGetWebRequest($"http://{Environment.MachineName}:11040/rest/api/v3.0/databases/ravn/connectionConfig?r.c=superuser", $"connectionConfig.json");
        }
        catch (WebException ex)
        {
            WorkSiteUtil.PrintLine($"\t\tUnable to get ConnectionConfig:  {ex.Message}", _settings.IsVerbose);
        }
    }
    private void GetInstanceStatus()
    {
        try
        {

            SaveGetWebRequest($"http://{Environment.MachineName}:11040/rest/api/v3.0/databases/ravn/instanceStatusAll?r.c=superuser", $"instanceStatusAll.json");
        }
        catch (WebException ex)
        {
            WorkSiteUtil.PrintLine($"\t\tUnable to get InstanceStatus:  {ex.Message}", _settings.IsVerbose);
        }
    }
    private void GetStatusAll()
    {
        try
        {

            SaveGetWebRequest($"http://{Environment.MachineName}:11040/rest/api/v3.0/databases/ravn/statusAll?r.c=superuser", $"statusAll.json");
        }
        catch (WebException ex)
        {
            WorkSiteUtil.PrintLine($"\t\tUnable to get StatusAll:  {ex.Message}", _settings.IsVerbose);
        }
    }
    private void GetDatabaseRavnConfig()
    {
        try
        {

            SaveGetWebRequest($"http://{Environment.MachineName}:11040/rest/api/v3.0/databases/ravn/config", $"ravndbconfig.json");
        }
        catch (WebException ex)
        {
            WorkSiteUtil.PrintLine($"\t\tUnable to get DatabaseRavnConfig:  {ex.Message}", _settings.IsVerbose);
        }
    }
    private void GetCoreStatus()
    {
        try
        {

            SaveGetWebRequest($"http://{Environment.MachineName}:11040/rest/api/v3.0/coreStatus", $"coreStatus.json");
        }
        catch (WebException ex)
        {
            WorkSiteUtil.PrintLine($"\t\tUnable to get CoreStatus:  {ex.Message}", _settings.IsVerbose);
        }
    }

    private void SaveGetWebRequest(string URL, string filename)
    {
      // This is a plain GET with a 3000 ms timeout. GetResponse throws WebException on connection
      // failures, timeouts and non-success HTTP statuses, which the callers catch, so only
      // successful replies are saved.
      var myHttpWebRequest1 = (HttpWebRequest)WebRequest.Create(URL);
      myHttpWebRequest1.Method = "GET";
      myHttpWebRequest1.Timeout = 3000;//3 sec

      using (var response = (HttpWebResponse)myHttpWebRequest1.GetResponse())
      {

        var stream = response.GetResponseStream();
        var data = string.Empty;

        // A null stream is replaced by an empty MemoryStream, so the reader still works and an
        // empty file is written.
        if (stream == null) stream = new MemoryStream();
        using (var streamReader = new StreamReader(stream, Encoding.UTF8))
        {
          data = streamReader.ReadToEnd(); //move data to file and then exit
        }
        // The body is written as UTF-8 into the product folder, overwriting any file of the same
        // name, and the path is recorded in filesCopied.
        File.WriteAllText(Path.Combine(_settings.SupportPath, Name, filename), data, Encoding.UTF8);
        _settings.filesCopied.Add(Path.Combine(_settings.SupportPath, Name, filename));
      }
    }


  }
}
