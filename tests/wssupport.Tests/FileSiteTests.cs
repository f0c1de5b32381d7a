/*
 * Tests FileSite detection and reporting by running the tool against a machine prepared per test.
 * Install puts a compiled add-in carrying a chosen file version under an install root and points
 * the registry key's path value at that root, which is what CheckInstallation probes. Each test
 * then runs the tool and reads back its output, summary files, health-check page or the
 * decompressed support.ws.
 */
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using SupportToolLib;
using SupportToolLib.Models.v2;
using Xunit;

namespace wssupport.Tests
{
    public class FileSiteTests
    {
        /// <summary>
        /// Installs FileSite on the machine at a build: the add-in file compiled with that file version
        /// in the iOutlook folder of the install root that the registry key names.
        /// </summary>
        private static void Install(StandInMachine machine, string version, string addIn = "imFileSiteEx.dll", string key = "Client")
        {
            string root = Path.Combine(machine.Root, "client");
            Directory.CreateDirectory(Path.Combine(root, "iOutlook"));
            string source = machine.WriteFile("addin.cs", "[assembly: System.Reflection.AssemblyFileVersion(\"" + version + "\")]");
            // Compiling the file-version attribute into a real assembly gives FileVersionInfo a
            // genuine version resource, so the detected Version matches the string passed in.
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromFile(new CompilerParameters { OutputAssembly = Path.Combine(root, "iOutlook", addIn) }, source);
            Assert.Empty(results.Errors);
            machine.SetValue("HKLM", @"Software\Interwoven\WorkSite\" + key + @"\Common\Installroot", "path", root);
        }

        [Fact]
        public void RunFindsFileSiteAndReportsItsChecks()
        {
            using (var machine = new StandInMachine())
            {
                Install(machine, "9.3.6.150");
                var (exitCode, output) = machine.Run("-verbose", "-nozip");
                Assert.Equal(0, exitCode);
                Assert.Contains("Checking for FileSite: Found", output);
                Assert.True(File.Exists(Path.Combine(machine.SupportPath, "FileSite", "FileSummary.txt")), output);
                string html = File.ReadAllText(Path.Combine(machine.SupportPath, "healthcheck.html"));
                Assert.Contains("<h2>FileSite 9.3.6.150</h2>", html);
                Assert.Contains("Check to ensure the daldaTia FileSite add-in is enabled in Microsoft Outlook", html);
                Assert.Contains("If Outlook disables the daldaTia FileSite add-in", html);
                Assert.Contains("CSAR-2750 for FileSite 9.3.6 Update 1", html);
            }
        }

        /// <summary>
        /// At each build the CSARs of its range run (named by number, in the order run; the update of a CSAR-2750), and the view files are counted
        /// in iOutlook before 9.3.6 and in iOutlook\Views\EN from it. With no build, FileSite is absent.
        /// </summary>
        [Theory]
        [InlineData(null, null, null)]
        [InlineData("8.5.3006.93", "2020,1689", "3", "imFileSite.dll", "8.0")]
        [InlineData("9.0.6.135", "2441,2246,2245,2174", "3")]
        [InlineData("9.3.1.50", "2410,2324v3", "3")]
        [InlineData("9.3.3.50", "2552", "3")]
        [InlineData("9.3.5.50", "2689,2688,2675,2667,2657,2627", "3")]
        [InlineData("9.3.6.150", "2750 Update 1,2785,2716,2712,2683", "2")]
        [InlineData("9.3.6.450", "2750 Update 4,2785,2716,2712,2683", "2")]
        public void BuildPicksItsCsarsAndViewFolder(string version, string csars, string vdmCount, string addIn = "imFileSiteEx.dll", string key = "Client")
        {
            using (var machine = new StandInMachine())
            {
                if (version != null)
                    Install(machine, version, addIn, key);
                // Files 0 to 2 go in iOutlook and files 3 and 4 in Views/EN, giving a count of 3
                // before 9.3.6 and 2 from it.
                for (int i = 0; i < 5; i++)
                    machine.WriteFile(Path.Combine("home", ".config", "iOutlook", i < 3 ? "" : "Views/EN", i + ".vdm"), "");
                machine.Run("-nozip");
                // SingleOrDefault gives null when FileSite was not found, so the null row expects
                // a null Version, CSAR list and count.
                var fileSite = XmlUtil.DeserializeAndDecompress<Configuration>(Path.Combine(machine.SupportPath, "support.ws")).Products.OfType<FileSite>().SingleOrDefault();
                // The product folder is created only on detection.
                Assert.Equal(version != null, Directory.Exists(Path.Combine(machine.SupportPath, "FileSite")));
                Assert.Equal(version, fileSite?.Version);
                // Substring(5) drops "CSAR-", so "CSAR-2750" becomes "2750", and for CSAR-2750 the
                // summary's tail from " Update", such as " Update 4", is appended.
                Assert.Equal(csars, fileSite == null ? null : string.Join(",", fileSite.Csars.Select(o => o.Number.Substring(5) + (o.Number == "CSAR-2750" ? o.Summary.Substring(o.Summary.LastIndexOf(" Update")) : ""))));
                Assert.Equal(vdmCount, fileSite?.HealthCheck.Single(o => o.Summary == "VDM file count").CurrentValue);
            }
        }
    }
}
