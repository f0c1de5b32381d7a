using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Win32;
using SupportToolLib.Models.Common;
using SupportTool;

namespace SupportToolLib.Models.v2
{
    #region Server Prerequisites

    // XmlSerializer needs each derived product type listed here to serialize or deserialize it
    // through a Server reference; a product missing from this list fails at run time.
    [XmlInclude(typeof(WorkServer))]
    [XmlInclude(typeof(WorkCluster))]
    [XmlInclude(typeof(WorkMsh))]
    [XmlInclude(typeof(WorkWeb))]
    [XmlInclude(typeof(FileShare))]
    [XmlInclude(typeof(ShareAgent))]
    [XmlInclude(typeof(Wcse))]
    [XmlInclude(typeof(WcsNotes))]
    [XmlInclude(typeof(WorkOcr))]
    [XmlInclude(typeof(WorkPreview))]
    [XmlInclude(typeof(WorkRefile))]
    [XmlInclude(typeof(WorkSiteWeb))]
    [XmlInclude(typeof(IdolActiveContent))]
    [XmlInclude(typeof(IdolActiveDih))]
    [XmlInclude(typeof(IdolConnector))]
    [XmlInclude(typeof(IdolContent))]
    [XmlInclude(typeof(IdolDiffTool))]
    [XmlInclude(typeof(IdolIngestion))]
    [XmlInclude(typeof(IdolMetadataContent))]
    [XmlInclude(typeof(IdolMetadataIndextasks))]
    [XmlInclude(typeof(IdolProxy))]
    [XmlInclude(typeof(IdolSyncTool))]
    [XmlInclude(typeof(IdolWorkDih))]
    [XmlInclude(typeof(IdolWorkspaceContent))]
    [XmlInclude(typeof(RavnPipeline))]
    [XmlInclude(typeof(RavnCore))]
    [XmlInclude(typeof(RavnZookeeper))]
    [XmlInclude(typeof(RavnSecurity))]
    [XmlInclude(typeof(RavnPreview))]
    [XmlInclude(typeof(RavnManage))]
    [XmlInclude(typeof(RavnManageProxy))]
    [XmlInclude(typeof(RavnSolr))]
    [XmlInclude(typeof(RavnMongo))]
    [XmlInclude(typeof(RavnInsight))]
    [XmlInclude(typeof(RavnReconciliation))]
    [XmlInclude(typeof(SPMServer))]
    [XmlInclude(typeof(SPMWorkAgent))]
    [XmlInclude(typeof(SpmIrmAgent))]
    [XmlInclude(typeof(IrmServer))]
    [XmlInclude(typeof(IrmIndexer))]
    [XmlInclude(typeof(IrmPolicyService))]
    [XmlInclude(typeof(IrmApplicationDesigner))]
    [XmlInclude(typeof(IrmDataLoader))]
    [XmlInclude(typeof(IrmDataModelMergeUtility))]
    [XmlInclude(typeof(SpmFilesystemAgent))]
    public class Server : BaseProduct
    {
        public Server()
        {
        }

        // Values are read from the machine scope only, so a variable set for the user or process
        // alone shows as null. Each call appends a new entry without clearing the list.
        internal void GetEnvironmentVariables()
        {
            foreach (var variableName in new[]
            {
                "APACHE_SERVER_ROOT", "APACHE_SERVER_ROOT_MSH", "CC_HOME", "CC_PORT",
                "CC_PROTOCOL", "CC_SERVERNAME", "CC1_PORT", "IM_BASE_URL",
                "IM_DMS_READ_TIMEOUT", "IM_MICROSERVICE_HOME", "IM_MICROSERVICE_HOST",
                "IM_MICROSERVICE_PORT", "IMCC_PORT", "IMCC_PROTOCOL", "IMCC_SERVERNAME",
                "IM_SHARED_SERVICES_STORE", "PLUGIN0_ENDPOINT", "PYTHONPATH",
                "REQUESTS_CA_BUNDLE", "SHARE_AGENT_CFG", "SHARE_AGENT_HOME", "WORKSITE_HOME", "JAVA_HOME", "JRE_HOME"
            })
            {
                EnvironmentVariables.Add(new EnvironmentVariable
                {
                    Name = variableName,
                    Value = Environment.GetEnvironmentVariable(variableName, EnvironmentVariableTarget.Machine)
                });
            }
        }

        public override void AntiVirusExclusionCheck()
        {
            //No Anti Virus Exceptions for this Product
        }

        /// <summary>
        /// Generates file hashes if wanted.  Also grabs file version information
        /// </summary>
        /// <param name="runHash">Ability to skip hashes</param>
        public override void GetFileInformation(bool runHash)
        {
            // This collects file versions from InstallPath and computes hashes only when runHash
            // is true.
            WorkSiteUtil.CheckForFiles(this, InstallPath, runHash);
        }
        
        #region Placeholder Methods

        /// <summary>
        /// Method to check if the Server is installed
        /// </summary>
        public override void CheckInstallation()
        {
            //Placeholder method for use with servers
        }

        /// <summary>
        /// Gathers prerequisite information for the server
        /// </summary>
        public override void CheckPrerequisites()
        {
            //Placeholder method for use with servers
        }

        /// <summary>
        /// Gathers configuration information for the server
        /// </summary>
        public override void GetConfiguration()
        {
            //Placeholder method for use with servers
        }

        /// <summary>
        /// Gathers logs for particular server
        /// </summary>
        public override void GetLogs()
        {
            //Placeholder method for use with servers
        }

        /// <summary>
        /// Runs a healthcheck for the server
        /// </summary>
        public override void RunHealthCheck()
        {
            //Placeholder method for use with servers
        }

        /// <summary>
        /// Gathers Registry information
        /// </summary>
        public override void GetRegistry()
        {
            //Placeholder method for use with servers
        }

        /// <summary>
        /// Removes any need passwords from the registry export in the clean registry folder (Work Web and Middle Tier Only)
        /// </summary>
        public override void CleanRegistry()
        {
            //Placeholder method for use with servers
        }

        /// <summary>
        /// Removes any need passwords from the registry export in the sanitized registry folder(Middle Tier Only)
        /// </summary>
        public override void SanitizeRegistry()
        {
            //Placeholder method for use with servers
        }
        #endregion Placeholder Methods

        #region Custom Members

        // Copies files described by each LogInfo into supportPath\FolderName and records every
        // copied file and created folder. An error while processing one entry is written to the
        // console, and the loop moves on to the next entry.
        internal override void GetLogInfo(List<LogInfo> logs, string supportPath, List<string> filesCopied, List<string> directoriesCreated)
        {
            // filePath keeps its value between iterations. An entry whose type matches none of the
            // branches below reuses the previous entry's path.
            var filePath = string.Empty;
            var fileName = string.Empty;
            foreach (var log in logs)
            {
                if (log.Type == LogType.Registry)
                {
                    // Any hive other than ClassesRoot or CurrentUser, including the default value,
                    // is read from LocalMachine with the entry's bitness.
                    switch (log.RegistryHive)
                    {
                        case RegistryHive.ClassesRoot:
                            filePath = RegKeyUtil.GetClassesRootString(log.Location, log.RegistryName);
                            break;
                        case RegistryHive.CurrentUser:
                            filePath = RegKeyUtil.GetCurrentUserString(log.Location, log.RegistryName);
                            break;
                        case RegistryHive.LocalMachine:
                            filePath = RegKeyUtil.GetLocalMachineString(log.Location, log.RegistryName,
                                log.RegistryBitness);
                            break;
                        default:
                            filePath = RegKeyUtil.GetLocalMachineString(log.Location, log.RegistryName,
                                log.RegistryBitness);
                            break;
                    }
                }
                else if (log.Type == LogType.Folder)
                {
                    filePath = log.Location;
                }
                else if (log.Type == LogType.Service)
                {
                    filePath = WorkSiteUtil.GetServicePath(log.Location);
                    filePath = WorkSiteUtil.GetFilePathFromServiceImagePath(filePath);
                }

                if (!string.IsNullOrEmpty(filePath))
                {
                    if (string.IsNullOrWhiteSpace(log.LogName))
                    {
                        // With no LogName, the file name is derived from the path, with "??"
                        // inserted before its extension. For example, "C:\L\app.log" gives
                        // "app??.log", which matches app01.log. A path whose last part has no
                        // dot, such as a plain folder, takes every file.
                        fileName = filePath.LastIndexOf('.') > filePath.LastIndexOf('\\') ? filePath.Insert(filePath.LastIndexOf('.'), "??").Substring(filePath.LastIndexOf('\\') + 1) : "*";
                    }
                    else
                    {
                        fileName = log.LogName;
                    }

                    if (Directory.Exists(filePath) || File.Exists(filePath))
                    {
                        FileAttributes attr = File.GetAttributes(filePath);
                        // A path that ends in a backslash, or that names a file, is cut back to
                        // its parent folder. For "C:\a\logs\" this removes only the trailing
                        // backslash.
                        if (filePath[filePath.Length - 1] == '\\' || (attr & FileAttributes.Directory) != FileAttributes.Directory)
                        {
                            filePath = filePath.Remove(filePath.LastIndexOf('\\'));
                        }
                    }

                    if (Directory.Exists(filePath))
                    {
                        try
                        {
                            var files = Directory.EnumerateFiles(filePath, fileName, log.SearchOption);
                            // Any() starts the enumeration, so an access error is raised here
                            // inside the try block. Nothing is copied and no folder is created
                            // when the pattern matches no files.
                            if (files != null && files.Any())
                            {
                                if (!Directory.Exists(Path.Combine(supportPath, log.FolderName)))
                                {
                                    Directory.CreateDirectory(Path.Combine(supportPath, log.FolderName));
                                    directoriesCreated.Add(Path.Combine(supportPath, log.FolderName));
                                }

                                foreach (var file in files)
                                {
                                    var tempFileName = Path.GetFileName(file);
                                    var destFile = Path.Combine(Path.Combine(supportPath, log.FolderName), tempFileName);

                                    // A file that already exists in the destination is renamed by
                                    // appending its last-write time in 24-hour form, so AM and PM
                                    // copies differ. An older file already stored under that name is
                                    // deleted, so the fresh copy can take the plain name.
                                    if (File.Exists(destFile))
                                    {
                                        var prevLog = new FileInfo(destFile);
                                        var newName = destFile + prevLog.LastWriteTime.ToString("MM-dd-yyyy-HH.mm.ss.ff");
                                        if (File.Exists(newName))
                                        {
                                            File.Delete(newName);
                                        }
                                        // newName is already a full path, so Path.Combine returns
                                        // it unchanged.
                                        File.Move(destFile, Path.Combine(supportPath, newName));
                                        File.Copy(file, destFile, true);
                                        filesCopied.Add(Path.Combine(supportPath, newName));
                                    }
                                    else
                                    {
                                        File.Copy(file, destFile, true);
                                    }
                                    // destFile is recorded in both branches, so after a rename the
                                    // list holds the renamed file and the new copy.
                                    filesCopied.Add(destFile);
                                }
                            }
                        }
                        catch (UnauthorizedAccessException unauthorizedAccessException)
                        {
                            Console.ForegroundColor = ConsoleColor.Red;
                            Console.WriteLine("\t\tUnauthorized Error: {0}", unauthorizedAccessException.Message);
                            Console.ResetColor();
                        }
                        catch (Exception ex)
                        {
                            Console.ForegroundColor = ConsoleColor.Red;
                            Console.WriteLine("\t\tError Processing Client Log Files: {0}", ex.Message);
                            Console.ResetColor();
                        }
                    }
                }
            }
        }

        #endregion Custom Members
    }

    #endregion Server Prerequisites
}
