/*
 * Main reads the command-line switches into Settings and makes sure the support directory exists
 * under local application data. It then fills a Configuration with machine, user, Office, Acrobat
 * and .NET details. Each known product checks whether it is installed, and each installed product
 * runs a fixed sequence of collection steps. The outputs are a health check report (only when
 * there are entries), the compressed serialized configuration, a text summary and event logs, each
 * recorded in the settings lists. With zipping on, the folder is compressed, recorded items are
 * removed and Explorer selects the zip; otherwise Explorer opens the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SupportTool.Framework;
using SupportTool.Models;
using SupportToolLib;
using SupportToolLib.Models.v2;

namespace SupportTool
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Every output path below is combined from this SupportPath.
            var settings = new Settings { SupportPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "support") };
            var cmdParser = new CmdParser(args);
            var configuration = new Configuration { Version = "2" };

            // -help returns before any directory is created or any data is gathered.
            if (cmdParser.Contains("-help"))
            {
                PrintUsage();
                return;
            }

            // Ziplocation
            if (cmdParser.Contains("-zipname"))
                settings.ZipFilename = cmdParser["-zipname"];

            // Disable Zip Creation
            if (cmdParser.Contains("-nozip") || !WorkSiteUtil.IsNet45())
                settings.CreateZip = false;

            // Cryptographic Hash
            if (cmdParser.Contains("-sha256"))
                settings.RunHash = true;

            // Days of Event Log Export
            if (cmdParser.Contains("-eventlog"))
            {
                var eventlogdays = 0;
                // A non-numeric value keeps the default of 30, and a number outside 1 to 45 is
                // reset to 30; for example "60" gives 30 and "7" gives 7.
                if (int.TryParse(cmdParser["-eventlog"], out eventlogdays))
                {
                    if (eventlogdays < 1 || eventlogdays > 45)
                    {
                        settings.Eventlogdays = 30;
                    }
                    else
                    {
                        settings.Eventlogdays = eventlogdays;
                    }
                }
            }

            // Anti-Virus Exclusion Check
            if (cmdParser.Contains("-avcheck"))
                settings.IsVirusCheck = true;

            // Capture Work Server DMP files
            if (cmdParser.Contains("-capturedmp"))
                settings.CaptureDMP = true;

            // Enable verbose logging
            if (cmdParser.Contains("-verbose"))
                settings.IsVerbose = true;

            // Failing to create the support directory ends the run with a message before anything
            // is collected. UnauthorizedAccessException is caught ahead of the general handler so
            // it gets its own message.
            if (!Directory.Exists(settings.SupportPath))
            {
                try
                {
                    Directory.CreateDirectory(settings.SupportPath);
                }
                catch (UnauthorizedAccessException)
                {
                    Console.WriteLine("Unauthorized Access: Unable to create Support directory.");
                    return;
                }
                catch (Exception)
                {
                    Console.WriteLine("Invalid path or unauthorized access.");
                    return;
                }
            }
            Console.WriteLine("\nUsing Path: {0}", settings.SupportPath);
            // GetSystemInfo fills the configuration first, and the assignments after it set
            // further fields on the same object.
            WorkSiteUtil.GetSystemInfo(configuration);
            configuration.MachineName = Environment.MachineName;
            configuration.IsCitrixXenApp = RdsUtil.IsCitrixXenApp();
            configuration.UserName = Environment.UserName;
            configuration.UAC = WorkSiteUtil.UACCheck();
            configuration.RunDate = DateTime.Now;
            configuration.OfficeVersion = WorkSiteUtil.GetOfficeVersion();
            configuration.OfficeBitness = WorkSiteUtil.GetOfficeBitness();
            configuration.IsOffice365 = WorkSiteUtil.IsOffice365();
            configuration.ExcelVersion = WorkSiteUtil.GetOfficeAppVersion("Excel", "excel.exe");
            configuration.WordVersion = WorkSiteUtil.GetOfficeAppVersion("Word", "winword.exe");
            configuration.PowerPointVersion = WorkSiteUtil.GetOfficeAppVersion("PowerPoint", "powerpnt.exe");
            configuration.OutlookVersion = WorkSiteUtil.GetOfficeAppVersion("Outlook", "outlook.exe");
            configuration.OutlookCachedMode = WorkSiteUtil.OutlookCachedMode();
            configuration.OfficeAddIns = WorkSiteUtil.GetOfficeAddIns();
            configuration.AcrobatReaderVersion = WorkSiteUtil.GetVersionFromAppPath("AcroRd32.exe");
            configuration.AcrobatVersion = WorkSiteUtil.GetVersionFromAppPath("Acrobat.exe");
            configuration.DotNetVersion = WorkSiteUtil.DotNetVersion();
            // The settings object is passed in here, which is how products can reach options such
            // as RunHash or CaptureDMP that Main does not use directly.
            var allProducts = WorkSiteUtil.GetKnownProducts(settings);

            WorkSiteUtil.PrintLine("Checking for Installed Products", true);
            // Every product must run CheckInstallation first, because IsInstalled drives the
            // filtering in the loop and the AddRange below.
            foreach (IProduct product in allProducts)
            {
                product.CheckInstallation();
            }

            // For each installed product, the registry is read, then cleaned, then sanitized,
            // before configuration and logs are gathered. The anti-virus check runs only with
            // -avcheck, and the health check always runs last.
            foreach (IProduct product in allProducts.Where(o => o.IsInstalled))
            {
                WorkSiteUtil.PrintLine("\tGathering details for " + product.Name, true);
                product.CheckPrerequisites();
                product.GetFileInformation(settings.RunHash);
                product.GetRegistry();
                product.CleanRegistry();
                product.SanitizeRegistry();
                product.GetConfiguration();
                product.GetLogs();

                if (settings.IsVirusCheck)
                    product.AntiVirusExclusionCheck();

                product.RunHealthCheck();
            }

            // Only installed products are stored, so the health check query and the serialized
            // output cover just those.
            configuration.Products.AddRange(allProducts.Where(o => o.IsInstalled));
            // hc is true when at least one installed product has any health check entry; otherwise
            // no HTML report is written.
            var hc =
                configuration.Products.SelectMany(o => o.HealthCheck)
                    .Any();
            if (hc)
            {
                // Health Check Report
                Console.WriteLine("Saving Health Check Report");
                var healthCheck = new HealthCheckReportUtil(configuration);
                healthCheck.WriteHealthCheck(Path.Combine(settings.SupportPath, "healthcheck.html"));
                // Each written file is recorded so CleanUp can delete it after it has been zipped.
                settings.filesCopied.Add(Path.Combine(settings.SupportPath, "healthcheck.html"));
            }

            // System Information
            Console.WriteLine("Saving System Information");
            // The configuration is serialized after the products are added, so the file includes
            // their gathered details.
            SupportToolLib.XmlUtil.SerializeAndCompress(configuration, Path.Combine(settings.SupportPath, "support.ws"));
            settings.filesCopied.Add(Path.Combine(settings.SupportPath, "support.ws"));
            WorkSiteUtil.WriteSystemSummary(configuration, Path.Combine(settings.SupportPath, "SystemSummary.txt"));
            settings.filesCopied.Add(Path.Combine(settings.SupportPath, "SystemSummary.txt"));

            Console.WriteLine("Saving EventLogs");
            // The EventLogs folder is recorded only when this run creates it, so a folder that
            // already existed is not added to the cleanup list.
            if (!Directory.Exists(Path.Combine(settings.SupportPath, "EventLogs")))
            {
                Directory.CreateDirectory(Path.Combine(settings.SupportPath, "EventLogs"));
                settings.directoryCreated.Add(Path.Combine(settings.SupportPath, "EventLogs"));
            }
            // The export receives both tracking lists, so it can record what it writes, along with
            // the clamped day count.
            WorkSiteUtil.ExportEventLogs(Path.Combine(settings.SupportPath, "EventLogs"), settings.filesCopied, settings.directoryCreated, settings.Eventlogdays);

            // CreateZip is false when -nozip was given or when IsNet45 returns false.
            if (settings.CreateZip)
            {
                // Create the zip
                Console.WriteLine("Generating Zip File");
                // The check ignores case: "logs" becomes "logs.zip", while "Logs.ZIP" stays as it
                // is.
                if (!settings.ZipFilename.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                {
                    settings.ZipFilename += ".zip";
                }
                WorkSiteUtil.CompressFiles(settings.SupportPath, settings.ZipFilename);
                // Remove Temporary Files
                Console.WriteLine("Cleaning Up Temporary Files");
                // Cleanup comes after compression, so the recorded files are deleted only once the
                // zip has been built.
                WorkSiteUtil.CleanUp(settings.filesCopied, settings.directoryCreated);

                // The zip is located in SupportPath, so Explorer is opened with it selected there.
                Process.Start("explorer.exe", string.Format("/select,\"{0}\"", Path.Combine(settings.SupportPath, settings.ZipFilename)));
            }
            else
            {
                // Without a zip, the gathered files are left in place and Explorer opens the
                // support folder itself.
                Process.Start("explorer.exe", string.Format("{0}", settings.SupportPath));
            }

        }

        /// <summary>
        /// This runs only for -help; the 1 to 45 range and the default of 30 shown here match the
        /// checks in Main.
        /// </summary>
        private static void PrintUsage()
        {
            Console.WriteLine("\nWorkSite Support Tool\n\n");
            Console.WriteLine("wssupport [-zipname filename.zip] [-nozip] [-sha256] [-avcheck] [-eventlog 30] [-capturedmp]");
            Console.WriteLine("\n-zipname:    Specify a filename for the zip file");
            Console.WriteLine("-nozip:      Skip zip file creation");
            Console.WriteLine("-sha256:     Perform a hash of Work files");
            Console.WriteLine("-avcheck:    Perform a anti-virus exclusion check");
            Console.WriteLine("-eventlog:   Specify number of days of eventlog exports (Range: 1-45, Default: 30)");
            Console.WriteLine("-capturedmp: Includes Work Server .dmp files if present");
            Console.WriteLine("-help:       Display this help screen");
        }
    }
}
