/*
 * Tests the HTML health check report and the CSAR checks that feed it. One test runs the whole
 * tool on a StandInMachine that has compiled files and registry values, then reads the report it
 * writes. Other tests build a Configuration in memory and render it through Report, or call
 * private static CsarUtil methods by reflection. Compile writes a library with a chosen title and
 * file version, and Flat joins lines so that regex patterns can span the report. The one check
 * that reads the registry runs in a child process compiled at test time.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.CSharp;
using SupportTool.Framework;
using SupportToolLib.Models.Common;
using SupportToolLib.Models.v2;
using Xunit;

namespace wssupport.Tests
{
    public class HealthCheckReportTests
    {
        [Fact]
        public void RunReportsInstalledProductsChecksAndCsars()
        {
            using (var machine = new StandInMachine())
            {
                // A first run, before any product is set up, must leave no report, so the file
                // found later comes from the second run alone.
                string report = Path.Combine(machine.SupportPath, "healthcheck.html");
                machine.Run("-nozip");
                Assert.False(File.Exists(report));

                string folder = Path.Combine(machine.Root, "DeskSite");
                Directory.CreateDirectory(folder);
                Compile(Path.Combine(folder, "thinclient.exe"), "DeskSite", "9.3.6.50");
                Compile(Path.Combine(folder, "imanext.dll"), "daldaTia COM Extension Library (CSAR-2715)", "9.3.6.50");
                // The install root value points the tool at the folder that holds the two compiled
                // files.
                machine.SetValue("HKLM", @"Software\Interwoven\WorkSite\Client\Common\Installroot", "path", folder);
                // Browser "n" is expected to rate Green under Performance, and LegacyGridView 7 to
                // rate Red under Unexpected Behavior.
                machine.SetValue("HKLM", @"SOFTWARE\Interwoven\WorkSite\Client\Common\Options", "Browser", "n");
                machine.SetValue("HKLM", @"SOFTWARE\Interwoven\WorkSite\Client\DeskSite", "LegacyGridView", 7);
                var (exitCode, output) = machine.Run("-nozip");

                // The tool's console output is the failure message, so a non-zero exit shows what
                // it printed.
                Assert.True(exitCode == 0, output);
                string html = File.ReadAllText(report);
                Assert.Contains("<h2>DeskSite 9.3.6.50</h2>", html);
                // ((?!<h3>).)* keeps the match inside the Performance section, and
                // ((?!</table>).)* keeps "Current Value n" inside the Browser check's own table.
                // Flat is needed because "." does not match a newline.
                Assert.Matches("<h3>Performance</h3>((?!<h3>).)*<tr class=\"Green\"><th>Green</th><th>Browser</th>((?!</table>).)*Current Value</th><td>n</td>", Flat(html));
                Assert.Matches("<h3>Unexpected Behavior</h3>((?!<h3>).)*<tr class=\"Red\"><th>Red</th><th>LegacyGridView</th>((?!</table>).)*Current Value</th><td>7</td>", Flat(html));
                // The CSAR checks of 9.3.6.50 run some of them more than once; each is listed once.
                Assert.Single(Regex.Matches(Flat(html), "CSAR-2715</a>((?!</tr>).)*<td>Installed</td>"));
                // No compiled file names CSAR-2731, so it is expected once with the status
                // Missing.
                Assert.Single(Regex.Matches(Flat(html), "CSAR-2731</a>((?!</tr>).)*<td>Missing</td>"));
            }
        }

        /// <summary>
        /// Compiles a small library at file whose version resource holds description and version.
        /// </summary>
        private static void Compile(string file, string description, string version)
        {
            // GenerateExecutable is left false, so a library is built from nothing but two
            // assembly attributes. The description and version are pasted into a string literal
            // and must not hold a double quote or a backslash.
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters { OutputAssembly = file },
                "[assembly: System.Reflection.AssemblyTitle(\"" + description + "\")][assembly: System.Reflection.AssemblyFileVersion(\"" + version + "\")]");
            // Any compile error fails the test here, before a later assertion can fail for an
            // unclear reason.
            Assert.False(results.Errors.HasErrors);
        }

        /// <summary>
        /// The text on one line, for patterns that span lines.
        /// </summary>
        private static string Flat(string html) => html.Replace("\n", " ");

        /// <summary>
        /// Writes the report of one configuration holding products into a temporary file and returns it.
        /// </summary>
        private static string Report(params BaseProduct[] products)
        {
            // The machine and user names are fixed. Only the products passed in vary between
            // calls.
            var configuration = new Configuration { MachineName = "pc-1", UserName = "ann" };
            configuration.Products.AddRange(products);
            // GetTempFileName creates an empty file, which WriteHealthCheck then fills. It is
            // deleted after reading, so each call leaves no file behind.
            string file = Path.GetTempFileName();
            new HealthCheckReportUtil(configuration).WriteHealthCheck(file);
            string html = File.ReadAllText(file);
            File.Delete(file);
            return html;
        }

        /// <summary>
        /// Each row gives a check type, its hive, whether the current value should be shown and
        /// whether the green, yellow and red values should be shown. For example,
        /// RegistryNoCurrentValue hides only "cur-9", and NoValue hides all four values and the key
        /// path.
        /// </summary>
        [Theory]
        [InlineData(HealthCheckType.Registry, "HKLM", true, true)]
        [InlineData(HealthCheckType.RegistryRange, "HKCU", true, true)]
        [InlineData(HealthCheckType.RegistryNoCurrentValue, "HKLM", false, true)]
        [InlineData(HealthCheckType.RegistryNoRecommendation, "HKLM", true, false)]
        [InlineData(HealthCheckType.ConfigFile, null, true, true)]
        [InlineData(HealthCheckType.FileCount, "HKLM", true, true)]
        [InlineData(HealthCheckType.NoRecommendation, null, true, false)]
        [InlineData(HealthCheckType.NoValue, null, false, false)]
        public void EachTypeShowsItsValues(HealthCheckType type, string hive, bool current, bool recommended)
        {
            var product = new Client { Name = "Prod", Version = "1.2" };
            // Every field is filled whatever the type, so what is missing from the HTML comes from
            // the type alone.
            product.HealthCheck.Add(new HealthCheck { Type = type, Status = HealthCheckStatus.Red, Summary = "Check", RegistryHive = hive, RegistryKey = @"Software\K", RegistryValue = "V",
                CurrentValue = "cur-9", GreenValue = "green-9", YellowValue = "yellow-9", RedValue = "red-9" });
            string html = Report(product);

            Assert.Contains("<tr class=\"Red\"><th>Red</th><th>Check</th></tr>", html);
            // With a null hive the searched text is "\Software\K : V" and the expected result is
            // false, so types with no hive must not show the key path.
            Assert.Equal(hive != null, html.Contains(hive + @"\Software\K : V"));
            Assert.Equal(current, html.Contains("cur-9"));
            foreach (string value in new[] { "green-9", "yellow-9", "red-9" })
                Assert.Equal(recommended, html.Contains(value));
        }

        [Fact]
        public void ChecksAreGroupedByCategoryInDeclaredOrderRedFirst()
        {
            var product = new Client { Name = "Prod", Version = "1.2" };
            product.HealthCheck.Add(new HealthCheck { Category = HealthCheckCategory.Login, Status = HealthCheckStatus.Green, Summary = "login-green" });
            product.HealthCheck.Add(new HealthCheck { Category = HealthCheckCategory.Performance, Status = HealthCheckStatus.Green, Summary = "perf-green" });
            // The "<" in the summary must be escaped to "&lt;", while the description is written
            // as is.
            product.HealthCheck.Add(new HealthCheck { Category = HealthCheckCategory.Performance, Status = HealthCheckStatus.Red, Summary = "perf-red a<b", Description = "<b>as is</b>" });
            product.HealthCheck.Add(new HealthCheck { Category = HealthCheckCategory.Performance, Status = HealthCheckStatus.Yellow, Summary = "perf-yellow" });
            // The Idle product has no checks and must not appear in the report at all.
            string html = Report(product, new Client { Name = "Idle", Version = "3.4" });

            // Performance must come before Login Problems although the login check was added
            // first. Within Performance the order is Red, then Yellow, then Green.
            string[] order = { "<h2>Prod 1.2</h2>", "<h3>Performance</h3>", "perf-red a&lt;b", "<b>as is</b>", "perf-yellow", "perf-green", "<h3>Login Problems</h3>", "login-green" };
            // Each pair checks that the earlier string is present and found before the next. The
            // later string is the message. IndexOf finds first occurrences only.
            for (int i = 1; i < order.Length; i++)
                Assert.True(html.IndexOf(order[i - 1]) >= 0 && html.IndexOf(order[i - 1]) < html.IndexOf(order[i]), order[i]);
            Assert.DoesNotContain("Idle", html);
            // No check has a Stability category, so a category without checks must get no heading.
            Assert.DoesNotContain("Stability", html);
            Assert.DoesNotContain("<script", html);
        }

        /// <summary>
        /// A CSAR check on a product whose files (path|description|version) are as its hotfix lists them.
        /// </summary>
        [Theory]
        [InlineData("Has934CSAR2658", true, "/opt/ds/emm.dll|EMM for WorkSite (CSAR-2658)|9.3.4.10")]
        [InlineData("Has85SP3CSAR2037", true, "/opt/ds/DevComponents.DotNetBar2.dll|DevComponents.DotNetBar|12.1.0.0",
            "/opt/ds/emm.dll|EMM for WorkSite CSAR-2037|8.5.3006.76", "/opt/ds/imanext.dll|WorkSite COM Extension Library (REABuild20141022)|8.5.3006.93",
            "/opt/ds/imanext2.dll|WorkSite COM Extension Library (REABuild20141022)|8.5.3006.93", "/opt/ds/imanext3.dll|WorkSite COM Extension Library (REABuild20141022)|8.5.3006.93",
            "/opt/ds/imanextc.dll|iManExtC Module (REABuild20141022)|8.5.3006.93", "/opt/ds/queryboxactivexctrl.ocx|WorkSite desktop common express search control module (REABuild20141022)|8.5.3006.59")]
        [InlineData("Has936CSAR2738", false, "/opt/ds/WorkSiteOffice2007Addins.dll|daldaTia Office 2007 Integration|9.3.6.600")]
        public void CsarCheckFindsItsListedFiles(string check, bool installed, params string[] files)
        {
            // A bare product whose Files list is the only input the CSAR check reads here.
            var product = new DeskSite();
            // Each entry splits on '|' into path, description and version, so none of the three
            // may contain '|'.
            foreach (string[] file in files.Select(o => o.Split('|')))
                product.Files.Add(new FileVersionInfoWrapper { FileName = file[0], FileDescription = file[1], FileVersion = file[2] });
            // The check is found by name as a private static method and returns a boxed bool,
            // which is compared with the expected value.
            Assert.Equal(installed, typeof(CsarUtil).GetMethod(check, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { product }));
        }

        [Fact]
        public void ReaderFixIsFoundByItsListedHash()
        {
            using (var machine = new StandInMachine())
            {
                // The App Paths default value (empty name) points at a compiled exe with the
                // description "Reader" and version 11.0.23.22.
                machine.SetValue("HKLM", @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\AcroRd32.exe", "", ProductTests.Pe(machine, "reader/AcroRd32.exe", "Reader", "11.0.23.22"));
                // The check applies only where Reader is installed, which it reads from the registry, so it runs in a child process.
                string probe = ProductTests.Compile(machine, "probe.exe", "anycpu", @"using System; using System.Collections; using System.Reflection; class P { static void Main(string[] a) {
                    var assembly = Assembly.LoadFrom(a[0]); object product = Activator.CreateInstance(assembly.GetType(""SupportToolLib.Models.v2.DeskSite""));
                    object file = Activator.CreateInstance(assembly.GetType(""SupportToolLib.Models.Common.FileVersionInfoWrapper""));
                    foreach (string[] p in new[] { new[] { ""FileName"", ""/opt/ds/IManAcrobatReader10.api"" }, new[] { ""FileDescription"", ""IManAcrobatReader10.api"" },
                        new[] { ""SHA256"", ""143F55CBEDD38FDCCDC31693B63D15B2C40BC137F1EEAAD4C39A90C7E9F13FCA"" } })
                        file.GetType().GetProperty(p[0]).SetValue(file, p[1], null);
                    ((IList)product.GetType().GetProperty(""Files"").GetValue(product, null)).Add(file);
                    Console.Write(assembly.GetType(""SupportTool.Framework.CsarUtil"").GetMethod(""Has85SP3CSAR1911"", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new[] { product })); } }");
                // The probe gets the tool's path quoted, in case it holds spaces. Console.Write of
                // a bool prints "True" or "False", and Trim drops any trailing whitespace.
                Assert.Equal("True", machine.RunExe(probe, "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wssupport.exe") + "\"").Output.Trim());
            }
        }

        [Fact]
        public void MappedFoldersSettingRatesWhateverItsCase()
        {
            // A capitalised "True" must still be rated, and the expected rating is Yellow.
            Assert.Equal(HealthCheckStatus.Yellow, HealthCheckUtil.CheckWork10ProcessMappedFoldersOnStartup("True").Status);
        }
    }
}
