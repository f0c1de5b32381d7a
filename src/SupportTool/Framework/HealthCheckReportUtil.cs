using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using SupportToolLib.Models.v2;

namespace SupportTool.Framework
{
    /// <summary>
    /// Writes healthcheck.html: the machine, then each installed product that has health checks or
    /// CSARs, with its checks grouped by category and its CSARs. One plain HTML file, no script.
    /// </summary>
    internal class HealthCheckReportUtil
    {
        private readonly Configuration configuration;

        /// <summary>
        /// Keeps the configuration whose machine and products the report shows.
        /// </summary>
        internal HealthCheckReportUtil(Configuration configuration)
        {
            this.configuration = configuration;
        }

        /// <summary>
        /// What a check of each type shows: its current value (not NoValue, RegistryNoCurrentValue)
        /// and its green, yellow and red values (not NoValue, NoRecommendation,
        /// RegistryNoRecommendation). The registry location is shown whenever the check has a hive.
        /// </summary>
        internal static (bool Current, bool Recommended) Shows(HealthCheckType type)
        {
            return (type != HealthCheckType.NoValue && type != HealthCheckType.RegistryNoCurrentValue,
                type != HealthCheckType.NoValue && type != HealthCheckType.NoRecommendation && type != HealthCheckType.RegistryNoRecommendation);
        }

        /// <summary>
        /// Writes the report to file. Categories come in their declared order, each headed by its
        /// Description attribute, with red checks first, then yellow, then green. Description fields
        /// already hold HTML and are written as they are; every other text is encoded.
        /// </summary>
        internal void WriteHealthCheck(string file)
        {
            try
            {
                var sb = new StringBuilder();
                sb.AppendLine("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Health Check Report</title><style>");
                sb.AppendLine("body{font-family:sans-serif} table{border-collapse:collapse;margin-bottom:1em} th,td{border:1px solid #999;padding:4px;text-align:left;vertical-align:top}");
                sb.AppendLine(".Green{background:#c6efce} .Yellow{background:#ffeb9c} .Red{background:#ffc7ce}");
                sb.AppendLine("</style></head><body><h1>Health Check Report</h1><table>");
                Row(sb, "Machine Name", configuration.MachineName);
                Row(sb, "User Name", configuration.UserName);
                Row(sb, "Run Date", configuration.RunDate.ToString());
                Row(sb, "OS", configuration.WindowsVersion + " (" + configuration.WindowsBitness + "-bit)");
                Row(sb, "Office", configuration.OfficeVersion + " (" + configuration.OfficeBitness + ")");
                sb.AppendLine("</table>");
                foreach (BaseProduct product in configuration.Products.Where(o => o.HealthCheck.Any() || o.Csars.Any()))
                {
                    sb.AppendLine("<h2>" + Encode(product.Name + " " + product.Version) + "</h2>");
                    foreach (var category in product.HealthCheck.OrderBy(o => o.Category).ThenByDescending(o => o.Status).GroupBy(o => o.Category))
                    {
                        sb.AppendLine("<h3>" + Encode(typeof(HealthCheckCategory).GetField(category.Key.ToString()).GetCustomAttribute<DescriptionAttribute>().Description) + "</h3>");
                        foreach (HealthCheck check in category)
                        {
                            var shows = Shows(check.Type);
                            sb.AppendLine("<table><tr class=\"" + check.Status + "\"><th>" + check.Status + "</th><th>" + Encode(check.Summary) + "</th></tr>");
                            sb.AppendLine("<tr><th>Description</th><td>" + check.Description + "</td></tr>");
                            sb.AppendLine("<tr><th>Technote</th><td>" + Link(check.TechNote, check.TechNoteLink) + "</td></tr>");
                            if (!string.IsNullOrEmpty(check.RegistryHive))
                                Row(sb, "Registry", check.RegistryHive + "\\" + check.RegistryKey + " : " + check.RegistryValue);
                            if (shows.Current)
                                Row(sb, "Current Value", check.CurrentValue);
                            if (shows.Recommended)
                            {
                                Row(sb, "Green Value", check.GreenValue);
                                Row(sb, "Yellow Value", check.YellowValue);
                                Row(sb, "Red Value", check.RedValue);
                            }
                            sb.AppendLine("</table>");
                        }
                    }
                    if (!product.Csars.Any())
                        continue;
                    sb.AppendLine("<h3>CSARs</h3><table><tr><th>CSAR</th><th>Summary</th><th>Description</th><th>Status</th><th>Installed</th></tr>");
                    // The CSAR checks call each other, so one CSAR can be recorded more than once.
                    foreach (CsarInfo csar in product.Csars.Distinct())
                        sb.AppendLine("<tr><td>" + Link(csar.Number, csar.Link) + "</td><td>" + Encode(csar.Summary) + "</td><td>" + csar.Description + "</td><td class=\"" + csar.Status + "\">" + csar.Status + "</td><td>" + (csar.IsInstalled ? "Installed" : "Missing") + "</td></tr>");
                    sb.AppendLine("</table>");
                }
                sb.Append("</body></html>");
                FileUtil.WriteFile(sb, file);
            }
            catch (Exception except)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("An error occurred saving the health check report: {0}", except.Message);
                Console.ResetColor();
            }
        }

        /// <summary>
        /// Appends a table row of a label and its encoded text.
        /// </summary>
        private static void Row(StringBuilder sb, string label, string text)
        {
            sb.AppendLine("<tr><th>" + label + "</th><td>" + Encode(text) + "</td></tr>");
        }

        /// <summary>
        /// The encoded text as a link to url.
        /// </summary>
        private static string Link(string text, string url)
        {
            return "<a href=\"" + Encode(url) + "\">" + Encode(text) + "</a>";
        }

        /// <summary>
        /// HTML-encodes plain text; null gives an empty string.
        /// </summary>
        private static string Encode(string text)
        {
            return WebUtility.HtmlEncode(text ?? string.Empty);
        }
    }
}
