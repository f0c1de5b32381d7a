/*
 * Tests how installed products are gathered. Most tests write files and registry values on a
 * StandInMachine and run the tool. They then read the folders it creates under SupportPath and the
 * support.ws configuration, which they load with XmlUtil.DeserializeAndDecompress. Compile and Pe
 * build executables at test time so that the files carry real PE headers and version resources.
 * Helpers whose results depend on the registry run in a child probe process built the same way.
 * The remaining tests call static helpers directly: service ImagePath parsing, PE bitness,
 * registry sanitising, CsarInfo and Prerequisite equality, and file pattern matching.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using SupportTool;
using SupportToolLib;
using SupportToolLib.Models.Common;
using SupportToolLib.Models.v2;
using Xunit;

namespace wssupport.Tests
{
    /// <summary>
    /// Installed products gathered as Program runs them on a stand-in machine, then the rules the
    /// product helpers rest on.
    /// </summary>
    public class ProductTests
    {
        /// <summary>
        /// Compiles source to an exe under the machine's root and returns its path.
        /// </summary>
        internal static string Compile(StandInMachine machine, string relativePath, string platform, string source)
        {
            // The file sits under machine.Root. Its parent folder is created first so the compiler
            // can write the output file.
            string file = Path.Combine(machine.Root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // GenerateExecutable means the source must define Main. The platform value ("x86",
            // "x64" or "anycpu") is passed straight to the -platform option and sets the bitness
            // in the PE header.
            var parameters = new CompilerParameters { OutputAssembly = file, GenerateExecutable = true, CompilerOptions = "-platform:" + platform };
            // Errors also holds warnings, so a warning fails the test as well as an error.
            Assert.Empty(new CSharpCodeProvider().CompileAssemblyFromSource(parameters, source).Errors);
            return file;
        }

        /// <summary>
        /// A PE file with the given FileDescription and FileVersion.
        /// </summary>
        internal static string Pe(StandInMachine machine, string relativePath, string description, string version, string platform = "x86")
        {
            // An empty Main is added because Compile builds an exe. The default platform "x86"
            // gives a 32-bit header, as PeHeaderTellsBitness relies on. Description and version
            // must not hold a double quote.
            return Compile(machine, relativePath, platform, "[assembly: System.Reflection.AssemblyTitle(\"" + description +
                "\")] [assembly: System.Reflection.AssemblyFileVersion(\"" + version + "\")] class P { static void Main() { } }");
        }

        [Fact]
        public void DeskSiteIsGatheredWithHashesBlockedFilesAndNoPassword()
        {
            using (var machine = new StandInMachine())
            {
                // Only thinclient.exe should appear with its full line in FileSummary.txt.
                // blocked.dll exists to be reported as blocked.
                string exe = Pe(machine, "desksite/thinclient.exe", "Work client", "9.3.6.310");
                string blocked = Pe(machine, "desksite/blocked.dll", "Blocked", "9.3.6.310");
                // A Zone.Identifier stream with ZoneId=3 marks the file as downloaded, and the
                // tool is expected to list it, alone, in BlockedFiles.txt.
                machine.WriteFile("desksite/blocked.dll:Zone.Identifier:$DATA", "[ZoneTransfer]\nZoneId=3\n");
                // This ini file is expected to be copied to NRTDDE/nrtdde.ini in the product
                // folder.
                machine.WriteFile("home/.local/share/Interwoven/WorkSite/nrtdde.ini", "[DDE]");
                machine.SetValue("HKLM", @"Software\Interwoven\WorkSite\Client\Common\Installroot", "path", Path.Combine(machine.Root, "desksite"));
                // The Password value must be left out of HKCU.txt, while ServerName under the same
                // key is kept.
                machine.SetValue("HKCU", @"Software\Interwoven\WorkSite\8.0\Common\Login\RegisteredServers\dms1", "Password", "secret");
                machine.SetValue("HKCU", @"Software\Interwoven\WorkSite\8.0\Common\Login\RegisteredServers\dms1", "ServerName", "dms1");
                // The final true makes the value an ExpandString. It is expected in HKCU.txt with
                // %HOME% expanded to machine.Home.
                machine.SetValue("HKCU", @"Software\Interwoven\WorkSite\8.0\Common\Login\RegisteredServers\dms1", "LogFolder", "%HOME%/logs", true);
                // 1L << 40 is 0x10000000000, which the tool writes as a QWord padded to 16 hex
                // digits: 0000010000000000.
                machine.SetValue("HKCU", @"Software\Interwoven\WorkSite\8.0\Common\Login\RegisteredServers\dms1", "CacheSize", 1L << 40);

                // -sha256 adds the hash to each FileSummary line and -avcheck writes
                // AntivirusExclusions.txt. The second half of the next test shows the reverse when
                // the flags are left out.
                string output = machine.Run("-verbose", "-sha256", "-avcheck", "-nozip").Output;
                string folder = Path.Combine(machine.SupportPath, "DeskSite");
                Assert.Contains("Checking for DeskSite: Found", output);
                // Each summary line is the path followed by tab-separated fields, ending with the
                // hash computed by the same FileUtil method.
                Assert.Contains(exe + "\tDescription: Work client\tFile Version: 9.3.6.310\tProduct Version: 9.3.6.310\tSHA256: " + FileUtil.ComputeFileSHA256(exe),
                    File.ReadAllText(Path.Combine(folder, "FileSummary.txt")));
                // Trim drops the line ending, so blocked.dll must be the only listed file.
                Assert.Equal(blocked, File.ReadAllText(Path.Combine(folder, "BlockedFiles.txt")).Trim());
                string hkcu = File.ReadAllText(Path.Combine(folder, "HKCU.txt"));
                Assert.Contains("\"ServerName\" (String) = dms1", hkcu);
                Assert.Contains("\"LogFolder\" (ExpandString) = " + machine.Home + "/logs", hkcu);
                Assert.Contains("\"CacheSize\" (QWord) = 0000010000000000", hkcu);
                Assert.DoesNotContain("Password", hkcu);
                Assert.All(new[] { "HKLM.txt", "MissingPrereqSummary.txt", "AntivirusExclusions.txt", "NRTDDE/nrtdde.ini" },
                    o => Assert.True(File.Exists(Path.Combine(folder, o)), o));
            }
        }

        [Fact]
        public void WorkServerCopiesServiceLogsAndCrashDumpsOnlyWhenAsked()
        {
            using (var machine = new StandInMachine())
            {
                // An x64 server library under the path given as Install Path, which makes the
                // server product count as installed.
                Pe(machine, "server/imdmssvc.dll", "Server service", "10.1.5.20", "x64");
                // The dump sits in the folder named by Crash Dump Directory. It is expected under
                // "Crash Dumps" only when -capturedmp is given.
                machine.WriteFile("dumps/imDmsSvc_1.dmp", "dump");
                machine.WriteFile("redis/redis-server.exe", "MZ");
                machine.WriteFile("redis/logs/redis.txt", "log");
                machine.SetValue("HKLM", @"Software\Interwoven\WorkSite\Server Common", "Install Path", Path.Combine(machine.Root, "server"));
                // The Password value under imDmsSvc must not reach HKLM.txt.
                machine.SetValue("HKLM", @"Software\Interwoven\WorkSite\imDmsSvc", "Crash Dump Directory", Path.Combine(machine.Root, "dumps"));
                machine.SetValue("HKLM", @"Software\Interwoven\WorkSite\imDmsSvc", "Password", "secret");
                // Windows paths: Server.GetLogInfo cuts a service's executable at its last backslash.
                machine.SetValue("HKLM", @"SYSTEM\CurrentControlSet\Services\Redis", "ImagePath", "\"" + machine.Root + @"\redis\redis-server.exe"" --service-run");
                string folder = Path.Combine(machine.SupportPath, "Work Server");

                Assert.Contains("Checking for Work Server: Found", machine.Run("-verbose", "-sha256", "-avcheck", "-capturedmp", "-nozip").Output);
                Assert.All(new[] { "Crash Dumps/imDmsSvc_1.dmp", "Redis/redis.txt", "AntivirusExclusions.txt", "MissingPrereqSummary.txt", "HKCU.txt" },
                    o => Assert.True(File.Exists(Path.Combine(folder, o)), o));
                Assert.Contains("SHA256: ", File.ReadAllText(Path.Combine(folder, "FileSummary.txt")));
                Assert.DoesNotContain("Password", File.ReadAllText(Path.Combine(folder, "HKLM.txt")));

                // The support folder is removed so the second run, without -capturedmp, -avcheck
                // or -sha256, starts empty. Anything found afterwards comes from that run alone.
                Directory.Delete(machine.SupportPath, true);
                machine.Run("-nozip");
                // Without those flags there must be no Crash Dumps folder, no
                // AntivirusExclusions.txt and no hashes.
                Assert.False(Directory.Exists(Path.Combine(folder, "Crash Dumps")) || File.Exists(Path.Combine(folder, "AntivirusExclusions.txt")));
                Assert.DoesNotContain("SHA256", File.ReadAllText(Path.Combine(folder, "FileSummary.txt")));
            }
        }

        [Fact]
        public void ConnectorLogsComeFromItsCfgAndSupportWsListsIt()
        {
            using (var machine = new StandInMachine())
            {
                string exe = Pe(machine, "connector/connector.exe", "Connector", "10.2.0.1", "x64");
                // The cfg's [Logging] LogDirectory names an absolute folder. The log found there
                // is expected under logs/, and the cfg itself under conf/.
                machine.WriteFile("connector/WorkSite Connector.cfg", "[Service]\nPort=1\n[Logging]\nLogDirectory=" + Path.Combine(machine.Root, "connector-logs") + "\n");
                machine.WriteFile("connector-logs/application.log", "log");
                // The service ImagePath quotes the exe and adds an argument, and the exe path is
                // taken from it.
                machine.SetValue("HKLM", @"SYSTEM\CurrentControlSet\Services\WorkSite Connector", "ImagePath", "\"" + exe + "\" -service");

                var run = machine.Run("-verbose", "-sha256", "-nozip");
                // The connector's folder is nested inside a "WorkSite Indexer" folder.
                string folder = Path.Combine(machine.SupportPath, "WorkSite Indexer", "WorkSite Connector");
                Assert.Contains("Checking for WorkSite Connector: Found", run.Output);
                Assert.All(new[] { "logs/application.log", "conf/WorkSite Connector.cfg", "FileSummary.txt", "MissingPrereqSummary.txt" },
                    o => Assert.True(File.Exists(Path.Combine(folder, o)), o));
                // Single also asserts that the connector is the only product gathered.
                BaseProduct product = XmlUtil.DeserializeAndDecompress<Configuration>(Path.Combine(machine.SupportPath, "support.ws")).Products.Single();
                // The platform comes from the x64 PE header of the service exe.
                Assert.Equal(Bitness.x64, product.Platform);
                // With -sha256 the hash is also stored in support.ws, on the product's single
                // file.
                Assert.Equal(FileUtil.ComputeFileSHA256(exe), product.Files.Single().SHA256);
            }
        }

        [Fact]
        public void ServerProductsGatherTheirOwnPlacesWithoutCredentials()
        {
            using (var machine = new StandInMachine())
            {
                Pe(machine, "wcse/imEmailSvc.exe", "Exchange", "10.2.0.5");
                // SMTP Password and the Password of Databases\db1 must be dropped, while the
                // Server value of the same database is kept.
                machine.SetValue("HKLM", @"Software\Interwoven\WorkSite\imEmailSvc", "Install Path", Path.Combine(machine.Root, "wcse"));
                machine.SetValue("HKLM", @"Software\Interwoven\WorkSite\imEmailSvc", "SMTP Password", "wcse-smtp-pw");
                machine.SetValue("HKLM", @"Software\Interwoven\WorkSite\imEmailSvc\Databases\db1", "Password", "db-pw");
                machine.SetValue("HKLM", @"Software\Interwoven\WorkSite\imEmailSvc\Databases\db1", "Server", "sql1");
                Pe(machine, "web/bin/iManage.WorkSite.Web.dll", "Web", "10.3.0.1", "x64");
                machine.SetValue("HKLM", @"Software\Interwoven\WorkSite\8.0\Web Components", "InstallPath", Path.Combine(machine.Root, "web"));
                // The impersonation password must not appear in the web product's HKLM.txt.
                machine.SetValue("HKLM", @"Software\Interwoven\WorkSite\Web", "Impersonation Password", "web-pw");
                string ocr = Pe(machine, "ocr/bin/ocr.exe", "OCR", "10.0.0.1", "x64");
                machine.WriteFile("ocr/config/rendition.cfg", "cfg");
                machine.WriteFile("ocr/apache/logs/ocr_access.log", "log");
                // The OCR service's exe leads the tool to its config and apache logs. They are
                // expected under conf/ and logs/ of the OCR product folder.
                machine.SetValue("HKLM", @"SYSTEM\CurrentControlSet\Services\iManageWorkOCR", "ImagePath", "\"" + ocr + "\" -srv");
                machine.WriteFile("prizm/svc/PrizmService.exe", "MZ");
                machine.WriteFile("prizm/svc/logs/prizm.log", "log");
                // InstallPath names the exe itself, with backslashes, and the logs beside it are
                // expected under "Preview Server Logs".
                machine.SetValue("HKLM", @"SOFTWARE\Accusoft\PrizmService", "InstallPath", machine.Root + @"\prizm\svc\PrizmService.exe");
                string content = Pe(machine, "content/content.exe", "Content", "11.0.0.1", "x64");
                // LogDirectory is relative here. It is expected to resolve against the cfg's
                // folder, giving content/content-logs.
                machine.WriteFile("content/WorkSite Workspace Content.cfg", "[Logging]\nLogDirectory=content-logs\n");
                machine.WriteFile("content/content-logs/application.log", "log");
                // This ImagePath has no quotes and no arguments.
                machine.SetValue("HKLM", @"SYSTEM\CurrentControlSet\Services\WorkSite Workspace Content", "ImagePath", content);
                // Under Mono the Program Files folders are empty, so these installs sit in the run folder.
                Pe(machine, "iManage/Records Manager/Application Designer/ApplicationDesigner.exe", "IRM", "5.0.0.1");
                Pe(machine, "iManage/Records Manager/Data Loader/IRMDataLoader.exe", "IRM", "5.0.0.1");
                Pe(machine, "daldaTia/Records Manager/Data Model Merge Utility/DataModelUpgradeUtility.exe", "IRM", "5.0.0.1");
                Pe(machine, "irm/iManageRM.exe", "IRM", "5.0.0.1");
                Pe(machine, "irm/iManageRMStandard.exe", "IRM", "5.0.0.1");
                machine.SetValue("HKLM", @"SOFTWARE\Interwoven\iManageRM\KeyView\General", "Home", Path.Combine(machine.Root, "irm", "keyview"));
                // These per-user config files under home/.config are expected in the AppData
                // folders of the matching products.
                machine.WriteFile("home/.config/imanage/recordsmanager/user.config", "<c/>");
                machine.WriteFile("home/.config/daldatia/DataModelUpgradeUtility/user.config", "<c/>");

                string output = machine.Run("-nozip").Output;
                string exchange = File.ReadAllText(Path.Combine(machine.SupportPath, "Communications Server for Exchange", "HKLM.txt"));
                Assert.Contains("\"Server\" (String) = sql1", exchange);
                Assert.DoesNotContain("Password", exchange + File.ReadAllText(Path.Combine(machine.SupportPath, "WorkSite Web", "HKLM.txt")));
                // The OCR summary must not list the Exchange server files, so each product lists
                // only its own files.
                Assert.DoesNotContain("imEmailSvc", File.ReadAllText(Path.Combine(machine.SupportPath, "Work OCR Server", "FileSummary.txt")));
                Assert.All(new[] { "Work OCR Server/conf/rendition.cfg", "Work OCR Server/logs/ocr_access.log", "Preview Server Logs/prizm.log",
                    "WorkSite Indexer/WorkSite Workspace Content/logs/application.log", "IRM Application Designer/AppData/user.config",
                    "IRM Data Loader/AppData/user.config", "IRM Data Model Merge Utility/AppData/user.config",
                    "IRM Desktop Client for Records Managers/AppData/user.config", "IRM Desktop Client for Users/AppData/user.config" },
                    o => Assert.True(File.Exists(Path.Combine(machine.SupportPath, o)), o + output));
            }
        }

        [Fact]
        public void ServerProductsWithoutOptionalPartsAreGatheredWithTheirVersions()
        {
            using (var machine = new StandInMachine())
            {
                string wcse = Pe(machine, "wcse/imEMSSvc.exe", "Exchange", "9.0.1.5");
                // Service Path names the exe. The install path is expected to be its folder and
                // the version its FileVersion, 9.0.1.5.
                machine.SetValue("HKLM", @"Software\Interwoven\WorkSite\imEMSSvc", "Service Path", wcse);
                machine.WriteFile("msh/apache/bin/httpd.exe", "MZ");
                machine.WriteFile("msh/apache/logs/error.log", "log");
                // The MSH install root leads the tool to apache/logs, and error.log is expected
                // under Logs.
                machine.SetValue("HKLM", @"SOFTWARE\Interwoven\Worksite\8.0\MSH", "INSTALL_ROOT", Path.Combine(machine.Root, "msh"));
                machine.WriteFile("refile/imRefileSvc.exe", "MZ");
                // WriteFile returns the path it wrote, which becomes the Config File Path value.
                machine.SetValue("HKLM", @"SOFTWARE\Interwoven\WorkSite\imRefileSvc", "Config File Path", machine.WriteFile("refile/refile.yml", "yml"));
                machine.WriteFile("ww/WorkWebServer/workwebserver.wsgi", "wsgi");
                machine.WriteFile("ww/WorkWebServer/venv/Lib/site-packages/workclient/static/index.html", "<html>\n    <head><!-- version: 10.3.2 --></head>");
                // WORKSITE_HOME is read from the machine environment key. The version comes from
                // the comment in the web client's index.html, giving 10.3.2.
                machine.SetValue("HKLM", @"SYSTEM\CurrentControlSet\Control\Session Manager\Environment", "WORKSITE_HOME", Path.Combine(machine.Root, "ww"));
                machine.WriteFile("spm/blocks-agents-2.1.0.jar", "jar");
                // The agent version comes from the jar name: blocks-agents-2.1.0.jar gives 2.1.0.
                machine.SetValue("HKLM", @"SYSTEM\CurrentControlSet\Services\daldatia-agent-Work", "ImagePath", "\"" + machine.WriteFile("spm/agent.exe", "MZ") + "\" //RS");
                // Ravn Manage without its pom.xml.
                machine.SetValue("HKLM", @"SYSTEM\CurrentControlSet\Services\ravn-manage", "ImagePath", machine.WriteFile("manage/bin/svc.exe", "MZ"));

                string output = machine.Run("-nozip").Output;
                Assert.True(File.Exists(Path.Combine(machine.SupportPath, "Micro Services Hub", "Logs", "error.log")), output);
                var products = XmlUtil.DeserializeAndDecompress<Configuration>(Path.Combine(machine.SupportPath, "support.ws")).Products.ToDictionary(o => o.Name);
                Assert.Equal(Path.Combine(machine.Root, "wcse") + " 9.0.1.5", products["Communications Server for Exchange"].InstallPath + " " + products["Communications Server for Exchange"].Version);
                // The refile exe holds only "MZ" and no version resource, yet its version is
                // expected to be 10.2.0.0.
                Assert.Equal("10.2.0.0", products["Work Refile Service"].Version);
                Assert.Equal("10.3.2", products["Work Web"].Version);
                Assert.Equal("2.1.0", products["SPM Work Agent"].Version);
                // With no pom.xml, the version must be an empty string, not null, and the run must
                // not fail.
                Assert.Equal("", products["Ravn Manage"].Version);
            }
        }

        [Fact]
        public void ServicesWithoutJobsTasksOrReleaseJarsAreGathered()
        {
            using (var machine = new StandInMachine())
            {
                // Writes a tiny exe and registers it as the named service with a quoted ImagePath
                // plus an argument. It returns the service's support folder, which no caller uses.
                Func<string, string, string> service = (name, exe) =>
                {
                    machine.SetValue("HKLM", @"SYSTEM\CurrentControlSet\Services\" + name, "ImagePath", "\"" + machine.WriteFile(exe, "MZ") + "\" run");
                    return Path.Combine(machine.SupportPath, name);
                };
                service("ravn-manage", "manage/bin/svc.exe");
                // The version is read from the parent element of the pom, giving Ravn Manage
                // 4.2.1.
                machine.WriteFile("manage/webapps/ravn-manage/META-INF/maven/com.ravn/ravn-manage-webapp/pom.xml",
                    "<project xmlns=\"http://maven.apache.org/POM/4.0.0\"><parent><version>4.2.1</version></parent></project>");
                // No job has run and no task is set up yet, so logs\jobs and tasks do not exist.
                service("ravn-pipeline", "pipeline/bin/svc.exe");
                machine.WriteFile("pipeline/ravn-pipeline/conf/serverconfig.xml", "<root><version>3.1.0</version></root>");
                // Only the server log exists, so gathering must cope without jobs or tasks
                // folders.
                machine.WriteFile("pipeline/ravn-pipeline/logs/server/server.log", "log");
                service("ravn-reconciliation", "recon/bin/svc.exe");
                machine.WriteFile("recon/logs/recon.log", "log");
                // Jars named without the "-spm-releases-" part.
                service("daldatia-spm", "spm/svc.exe");
                // blocks-server-2.0.9.jar gives SPM Server 2.0.9, and blocks-agents-2.0.8.jar
                // gives SPM IRM Agent 2.0.8.
                machine.WriteFile("spm/blocks-server-2.0.9.jar", "jar");
                service("daldatia-agent-IRM", "irmagent/svc.exe");
                machine.WriteFile("irmagent/blocks-agents-2.0.8.jar", "jar");
                // The clustering service's log path names a plain folder.
                machine.WriteFile("cluster/imFmaSvc.exe", "MZ");
                machine.WriteFile("cluster/logs/imFmaSvc.log", "log");
                machine.SetValue("HKLM", @"SOFTWARE\Interwoven\WorkSite\imFmaSvc", "Service Path", machine.Root + @"\cluster\imFmaSvc.exe");
                // The log path is a folder written with backslashes. Its imFmaSvc.log is expected
                // under "Work Clustering Service/Logs".
                machine.SetValue("HKLM", @"SOFTWARE\Interwoven\WorkSite\imFmaSvc", "Log File Path", machine.Root + @"\cluster\logs");

                string output = machine.Run("-nozip").Output;
                Assert.All(new[] { "Ravn Pipeline/logs/server/server.log", "Ravn Reconciliation Tool/logs/recon.log", "Work Clustering Service/Logs/imFmaSvc.log" },
                    o => Assert.True(File.Exists(Path.Combine(machine.SupportPath, o)), o + output));
                var versions = XmlUtil.DeserializeAndDecompress<Configuration>(Path.Combine(machine.SupportPath, "support.ws")).Products.ToDictionary(o => o.Name, o => o.Version);
                Assert.Equal("4.2.1", versions["Ravn Manage"]);
                Assert.Equal("2.0.9", versions["SPM Server"]);
                Assert.Equal("2.0.8", versions["SPM IRM Agent"]);
            }
        }

        [Fact]
        public void CsarsAndPrerequisitesWithNullFieldsHashAsTheyCompare()
        {
            // Distinct compares hash codes before Equals. Two objects with only Number or Name
            // set, and every other field null, must hash alike and collapse to one.
            Assert.Single(new[] { new CsarInfo { Number = "CSAR-1" }, new CsarInfo { Number = "CSAR-1" } }.Distinct());
            Assert.Single(new[] { new Prerequisite { Name = ".NET" }, new Prerequisite { Name = ".NET" } }.Distinct());
        }

        [Theory]
        [InlineData("\"/opt/a b/svc.exe\" -service", "/opt/a b/svc.exe")]
        [InlineData("/opt/ab/svc.EXE -k run", "/opt/ab/svc.EXE")]
        [InlineData("%WSSUPPORT_TEST_ROOT%/svc.exe", "/opt/root/svc.exe")]
        [InlineData("", null)]
        public void ImagePathGivesTheExecutable(string imagePath, string expected)
        {
            // The variable is set on the process, so the third case expands %WSSUPPORT_TEST_ROOT%
            // to /opt/root. It stays set for the rest of the test run.
            Environment.SetEnvironmentVariable("WSSUPPORT_TEST_ROOT", "/opt/root");
            // Cases: quotes are removed from a path with spaces; an unquoted path is cut after
            // ".EXE" whatever its case, dropping "-k run"; variables are expanded; and an empty
            // ImagePath gives null.
            Assert.Equal(expected, WorkSiteUtil.GetFilePathFromServiceImagePath(imagePath));
        }

        [Fact]
        public void PeHeaderTellsBitness()
        {
            using (var machine = new StandInMachine())
            {
                // The same source is built for x64 and for the default x86, so only the PE header
                // differs.
                Assert.True(WorkSiteUtil.IsExe64Bit(Pe(machine, "x64.exe", "x", "1.0.0.0", "x64")));
                Assert.False(WorkSiteUtil.IsExe64Bit(Pe(machine, "x86.exe", "x", "1.0.0.0")));
            }
        }

        [Fact]
        public void VerboseChecksPreferHkcuOverHklm()
        {
            using (var machine = new StandInMachine())
            {
                machine.SetValue("HKLM", @"Software\Interwoven\WorkSite\8.0\iManExt", "DebugLog", 1);
                // HKCU's 0 must win over HKLM's 1 for DebugLog. Middleware Logging is set only in
                // HKLM, so the HKLM value decides it.
                machine.SetValue("HKCU", @"Software\Interwoven\WorkSite\8.0\iManExt", "DebugLog", 0);
                machine.SetValue("HKLM", @"Software\Interwoven\WorkSite\Client\Common", "Middleware Logging", 1);
                // The checks read the registry, so they run in a child process on the stand-in machine.
                string probe = Compile(machine, "probe.exe", "anycpu", @"using System; using System.Reflection; class P { static void Main(string[] a) {
                    var assembly = Assembly.LoadFrom(a[0]); var platform = Enum.Parse(assembly.GetType(""SupportToolLib.Models.v2.Bitness""), ""x64"");
                    foreach (string name in new[] { ""IsIManExtVerbose"", ""IsMiddlewareVerbose"" })
                        Console.Write(assembly.GetType(""SupportTool.WorkSiteUtil"").GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new[] { platform }) + "" ""); } }");
                // The probe prints both results separated by spaces. "False True" means HKCU took
                // precedence where present and HKLM was used as the fallback.
                Assert.Equal("False True", machine.RunExe(probe, "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wssupport.exe") + "\"").Output.Trim());
            }
        }

        [Fact]
        public void SanitizeRemovesPasswordsUnderRegisteredServersOnly()
        {
            // Each key gets an upper-case PASSWORD value and a ServerName value. The key names are
            // lower case, so the match must ignore case.
            Func<string, RegistrySettings> key = name => new RegistrySettings
            {
                RegistryKeyName = name,
                RegistryKeyValues = { new RegistryValue { Name = "PASSWORD" }, new RegistryValue { Name = "ServerName" } }
            };
            var deskSite = new DeskSite { CurrentUserRegistry = new List<RegistrySettings>
            {
                key(@"HKEY_CURRENT_USER\software\interwoven\worksite\8.0\common\login\registeredservers\dms1"),
                key(@"HKEY_CURRENT_USER\software\interwoven\worksite\8.0\common\login\registeredservers")
            } };
            // Only the server subkey below registeredservers loses PASSWORD. The registeredservers
            // key itself keeps both values.
            deskSite.SanitizeRegistry();
            Assert.Equal(new[] { "ServerName" }, deskSite.CurrentUserRegistry[0].RegistryKeyValues.Select(o => o.Name));
            Assert.Equal(2, deskSite.CurrentUserRegistry[1].RegistryKeyValues.Count);
        }

        [Fact]
        public void WorkSiteFilePatternMatchesTopLevelFiles()
        {
            using (var machine = new StandInMachine())
            {
                var product = new WorkServer();
                machine.WriteFile("spm/blocks-agents-fs-spm-releases-v1.2.jar", "jar");
                machine.WriteFile("spm/blocks-server-spm-releases-v1.2.jar", "jar");
                machine.WriteFile("spm/old/blocks-agents-fs-spm-releases-v1.1.jar", "jar");
                // The pattern matches the agents jar but not the server jar. The matching jar in
                // old/ is skipped, so only the top-level file is found.
                WorkSiteUtil.CheckForWorkSiteFile(product, Path.Combine(machine.Root, "spm"), "blocks-agents-*-spm-releases-v*.jar", false);
                Assert.Equal("blocks-agents-fs-spm-releases-v1.2.jar", Path.GetFileName(product.Files.Single().FileName));
            }
        }
    }
}
