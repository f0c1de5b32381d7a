using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using SupportTool;
using SupportToolLib;
using SupportToolLib.Models.v2;
using Xunit;

namespace wssupport.Tests
{
    /// <summary>
    /// The run frame of Program.Main on a machine with none of the vendor's products installed.
    /// </summary>
    public class RunTests
    {
        [Fact]
        public void HelpPrintsUsageAndCreatesNoFolder()
        {
            using (var machine = new StandInMachine())
            {
                var run = machine.Run("-help");
                Assert.Contains("wssupport [-zipname filename.zip]", run.Output);
                Assert.False(Directory.Exists(machine.SupportPath));
            }
        }

        [Fact]
        public void PlainRunZipsMachineDetailsAndEventLogsThenCleansUp()
        {
            using (var machine = new StandInMachine())
            {
                var run = machine.Run();
                Assert.Equal(0, run.ExitCode);
                Assert.DoesNotContain("Exception", run.Output);
                string zip = Path.Combine(machine.SupportPath, "support.zip");
                Assert.Contains("explorer.exe: showing /select," + zip, run.Output);
                Assert.Equal(new[] { "support.zip" }, Directory.GetFileSystemEntries(machine.SupportPath).Select(Path.GetFileName));

                string unpacked = Path.Combine(machine.Root, "unpacked");
                ZipFile.ExtractToDirectory(zip, unpacked);
                var configuration = XmlUtil.DeserializeAndDecompress<Configuration>(Path.Combine(unpacked, "support.ws"));
                Assert.Equal(Environment.ProcessorCount.ToString(), configuration.LogicalProcessors);
                Assert.True(long.Parse(configuration.TotalPhysicalMemory) > 0);
                Assert.Equal(Environment.OSVersion.VersionString, configuration.WindowsVersion);
                Assert.Equal(CultureInfo.InstalledUICulture.DisplayName, configuration.WindowsLocale);
                Assert.Equal(TimeZoneInfo.Local.StandardName, configuration.TimeZone);
                Assert.Contains(configuration.DriveInformation, o => o.Name == "/" && o.TotalSize > 0);

                string summary = File.ReadAllText(Path.Combine(unpacked, "SystemSummary.txt"));
                Assert.Contains("Logical Processors: " + configuration.LogicalProcessors, summary);
                Assert.Contains("Time Zone: " + configuration.TimeZone, summary);
                Assert.Contains("Total Physical Memory: " + configuration.TotalPhysicalMemory, summary);
                foreach (string log in new[] { "Application", "System" })
                    Assert.Contains("timediff(@SystemTime) <= 2592000000", File.ReadAllText(Path.Combine(unpacked, "EventLogs", log + ".evtx")));
            }
        }

        [Fact]
        public void SerializedXmlReadsBackWithDeserialize()
        {
            string file = Path.GetTempFileName();
            XmlUtil.Serialize(new LogConfig { ConfigSections = new ConfigSections { Section = new ConfigSection { Name = "log4net" } } }, file);
            Assert.Equal("log4net", XmlUtil.Deserialize<LogConfig>(file)?.ConfigSections.Section.Name);
            File.Delete(file);
        }

        [Fact]
        public void NoZipLeavesTheFilesAndOpensTheFolder()
        {
            using (var machine = new StandInMachine())
            {
                var run = machine.Run("-nozip");
                Assert.Contains("explorer.exe: showing " + machine.SupportPath, run.Output);
                Assert.True(File.Exists(Path.Combine(machine.SupportPath, "support.ws")));
                Assert.True(File.Exists(Path.Combine(machine.SupportPath, "SystemSummary.txt")));
                Assert.False(File.Exists(Path.Combine(machine.SupportPath, "support.zip")));
            }
        }

        [Fact]
        public void ZipNameGetsTheZipSuffix()
        {
            using (var machine = new StandInMachine())
            {
                machine.Run("-zipname", "case1");
                Assert.True(File.Exists(Path.Combine(machine.SupportPath, "case1.zip")));
            }
        }

        [Theory]
        [InlineData("7", 7)]
        [InlineData("60", 30)]
        public void EventLogDaysOutsideTheRangeFallBackToThirty(string days, long expected)
        {
            using (var machine = new StandInMachine())
            {
                machine.Run("-nozip", "-eventlog", days);
                Assert.Contains("timediff(@SystemTime) <= " + expected * 86400000, File.ReadAllText(Path.Combine(machine.SupportPath, "EventLogs", "System.evtx")));
            }
        }

        [Fact]
        public void VerboseShowsEveryProductNotFound()
        {
            using (var machine = new StandInMachine())
            {
                var run = machine.Run("-verbose", "-nozip");
                Assert.Contains("Checking for DeskSite: Not Found", run.Output);
                Assert.Contains("Checking for Work Server: Not Found", run.Output);
                Assert.Equal(WorkSiteUtil.GetKnownProducts(new SupportTool.Models.Settings()).Count,
                    run.Output.Split('\n').Count(o => o.StartsWith("Checking for ") && o.TrimEnd().EndsWith(": Not Found")));
            }
        }

        [Fact]
        public void CleanUpDeletesOnlyWhatIsListedAndZipLeavesOtherZipsOut()
        {
            string root = Path.Combine(Path.GetTempPath(), "wssupport-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "made", "inner"));
            Directory.CreateDirectory(Path.Combine(root, "kept"));
            File.WriteAllText(Path.Combine(root, "made", "inner", "a.txt"), "a");
            File.WriteAllText(Path.Combine(root, "kept", "b.txt"), "b");
            File.WriteAllText(Path.Combine(root, "old.zip"), "not a zip");

            WorkSiteUtil.CompressFiles(root, "new.zip");
            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(root, "new.zip")))
                Assert.Equal(new[] { "kept/b.txt", "made/inner/a.txt" }, zip.Entries.Select(o => o.FullName).OrderBy(o => o));

            WorkSiteUtil.CleanUp(new List<string> { Path.Combine(root, "made", "inner", "a.txt") },
                new List<string> { Path.Combine(root, "made"), Path.Combine(root, "made", "inner"), Path.Combine(root, "kept") });
            Assert.False(Directory.Exists(Path.Combine(root, "made")));
            Assert.True(File.Exists(Path.Combine(root, "kept", "b.txt")));
            Assert.True(File.Exists(Path.Combine(root, "old.zip")));
            Directory.Delete(root, true);
        }
    }
}
