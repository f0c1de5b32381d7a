/*
 * Client product entry whose only working steps are locating files and copying logs; every other
 * collection step is left empty. GetFileInformation checks the install path, then finds Acrobat
 * and Acrobat Reader through their App Paths registry entries and checks their plug-in folders for
 * specific plug-in files. GetLogInfo turns each LogInfo into a folder and a file pattern, either
 * read from a registry value or taken directly. It then copies the matching files into a subfolder
 * of the support path, keeping an older copy of a same-named file under a timestamped name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Win32;
using SupportToolLib.Models.Common;
using SupportTool;

namespace SupportToolLib.Models.v2
{
    [XmlInclude(typeof(DeskSite))]
    [XmlInclude(typeof(FileSite))]
    [XmlInclude(typeof(OffSite))]
    [XmlInclude(typeof(LinkSite))]
    [XmlInclude(typeof(WorkDesktop))]
    [XmlInclude(typeof(Drive))]
    [XmlInclude(typeof(IrmProfessional))]
    [XmlInclude(typeof(IrmStandard))]
    [XmlInclude(typeof(LotusNotes))]
    public class Client : BaseProduct
    {
        public Client()
		{

		}

        public override void CheckPrerequisites()
        {
        }

        public override void AntiVirusExclusionCheck()
        {

        }

        public override void GetFileInformation(bool runHash)
        {
            WorkSiteUtil.CheckForFiles(this, this.InstallPath, runHash);

            // An empty value name reads the key's default value, which holds the executable's full
            // path. Only the 32-bit view is searched, and RegKeyUtil returns an empty string when
            // the key or value is missing.
            string acrobatReaderFile = RegKeyUtil.GetLocalMachineString("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\AcroRd32.exe", string.Empty, RegistryView.Registry32);

            string acrobatFile = RegKeyUtil.GetLocalMachineString("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\Acrobat.exe", string.Empty, RegistryView.Registry32);

            // The plug-in checks run only when the registry path exists on disk, because the
            // plug-in folders are derived from the executable's directory.
            if (!string.IsNullOrWhiteSpace(acrobatReaderFile) && File.Exists(acrobatReaderFile))
            {
                WorkSiteUtil.CheckForWorkSiteFile(this, Path.Combine(Path.GetDirectoryName(acrobatReaderFile), "plug_ins"), "pelveVioAcrobatReader10.api", true);
                if (Directory.Exists(Path.Combine(Path.GetDirectoryName(acrobatReaderFile), "plug_ins", "daldaTia")))
                {
                    WorkSiteUtil.CheckForWorkSiteFile(this, Path.Combine(Path.GetDirectoryName(acrobatReaderFile), "plug_ins", "daldaTia"), "daldaTiaWorkPluginRd.api", true);
                }
            }

            // Same checks as above, for the full Acrobat executable and its own plug-in file
            // names.
            if (!string.IsNullOrWhiteSpace(acrobatFile) && File.Exists(acrobatFile))
            {
                WorkSiteUtil.CheckForWorkSiteFile(this, Path.Combine(Path.GetDirectoryName(acrobatFile), "plug_ins"), "pelveVioAcrobat10.api", true);
                if (Directory.Exists(Path.Combine(Path.GetDirectoryName(acrobatFile), "plug_ins", "daldaTia")))
                {
                    WorkSiteUtil.CheckForWorkSiteFile(this, Path.Combine(Path.GetDirectoryName(acrobatFile), "plug_ins", "daldaTia"), "daldaTiaWorkPlugin.api", true);
                }
            }
        }
        public override void CheckInstallation()
        {
        }

        public override void GetConfiguration()
        {
        }

        public override void GetLogs()
        {
        }

        public override void RunHealthCheck()
        {

        }

        public override void GetRegistry()
        {

        }
        
        public override void CleanRegistry()
        {
            
        }

        public override void SanitizeRegistry()
        {
            
        }
        
        internal override void GetLogInfo(List<LogInfo> logs, string supportPath, List<string> filesCopied, List<string> directoriesCreated)
        {
            string pathToCheck = string.Empty;
            string file = string.Empty;
            foreach (LogInfo info in logs)
            {
                // Registry entries keep the log location in a string value. The hive picks the
                // RegKeyUtil reader, and any hive other than the three listed falls back to HKLM
                // with the entry's view.
                if (info.Type == LogType.Registry)
                {
                    switch (info.RegistryHive)
                    {
                        case (RegistryHive.ClassesRoot):
                            pathToCheck = RegKeyUtil.GetClassesRootString(info.Location, info.RegistryName);
                            break;
                        case (RegistryHive.CurrentUser):
                            pathToCheck = RegKeyUtil.GetCurrentUserString(info.Location, info.RegistryName);
                            break;
                        case (RegistryHive.LocalMachine):
                            pathToCheck = RegKeyUtil.GetLocalMachineString(info.Location, info.RegistryName, info.RegistryBitness);
                            break;
                        default:
                            pathToCheck = RegKeyUtil.GetLocalMachineString(info.Location, info.RegistryName, info.RegistryBitness);
                            break;
                    }
                }
                else if (info.Type == LogType.Folder)
                {
                    pathToCheck = info.Location;
                }
                // An empty result, such as a missing registry value, skips the entry.
                if (!string.IsNullOrEmpty(pathToCheck))
                {
                    // With no LogName, the resolved path is split at its last backslash into a
                    // folder and a file name. Example: C:\App\Logs\trace.log gives the folder
                    // C:\App\Logs\ and the file trace.log. A path with no backslash gives an empty
                    // folder, which fails the Directory.Exists check below.
                    if (string.IsNullOrWhiteSpace(info.LogName))
                    {
                        file = pathToCheck.Substring(pathToCheck.LastIndexOf('\\') + 1);
                        pathToCheck = pathToCheck.Remove(pathToCheck.LastIndexOf('\\') + 1);
                    }
                    else
                    {
                        file = info.LogName;
                    }
                    if (Directory.Exists(pathToCheck))
                    {
                        try
                        {
                            // file is used as a search pattern, so a LogName such as *.log picks
                            // up several files, and info.SearchOption decides whether subfolders
                            // are searched.
                            IEnumerable<string> logsToAdd = Directory.EnumerateFiles(pathToCheck, file, info.SearchOption);
                            if (logsToAdd != null && logsToAdd.Any())
                            {
                                // The target folder is created only when there is at least one
                                // match, and it is recorded only when this call created it.
                                if (!Directory.Exists(Path.Combine(supportPath, info.FolderName)))
                                {
                                    Directory.CreateDirectory(Path.Combine(supportPath, info.FolderName));
                                    directoriesCreated.Add(Path.Combine(supportPath, info.FolderName));
                                }
                                foreach (string log in logsToAdd)
                                {
                                    string fileName = Path.GetFileName(log);

                                    // Files with the same name from different source subfolders
                                    // land on the same target path, which the rename step below
                                    // handles.
                                    string rename = Path.Combine(Path.Combine(supportPath, info.FolderName), fileName);

                                    // An existing copy is moved aside by appending its last write
                                    // time to its name, so app.log becomes app.log followed by the
                                    // MM-dd-yyyy-HH.mm.ss.ff stamp. Any earlier file with that
                                    // exact name is deleted first so that File.Move does not fail.
                                    if (File.Exists(rename))
                                    {
                                        FileInfo fi = new FileInfo(rename);
                                        string renamed = rename + fi.LastWriteTime.ToString("MM-dd-yyyy-HH.mm.ss.ff");
                                        if (File.Exists(renamed))
                                        {
                                            File.Delete(renamed);
                                        }
                                        // renamed is already a full path; when it is rooted,
                                        // Path.Combine returns it unchanged.
                                        File.Move(rename, Path.Combine(supportPath, renamed));
                                        File.Copy(log, rename, true);
                                        filesCopied.Add(Path.Combine(supportPath, renamed));
                                    }
                                    else
                                    {
                                        File.Copy(log, rename, true);
                                    }
                                    filesCopied.Add(rename);
                                }
                            }
                        }
                        catch (System.UnauthorizedAccessException error)
                        {
                            Console.ForegroundColor = ConsoleColor.Red;
                            Console.WriteLine("\t\tUnauthorized Error: {0}", error.Message);
                            Console.ResetColor();
                        }
                        catch (Exception except)
                        {
                            Console.ForegroundColor = ConsoleColor.Red;
                            Console.WriteLine("\t\tError Processing Client Log Files: {0}", except.Message);
                            Console.ResetColor();
                        }
                    }
                }
            }
        }
    }
}
