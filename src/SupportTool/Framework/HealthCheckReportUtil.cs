using System;
using SupportToolLib.Models.v2;

namespace SupportTool.Framework
{
    internal class HealthCheckReportUtil
    {
        internal HealthCheckReportUtil(Configuration configuration) { }
        internal void WriteHealthCheck(string file) { throw new NotImplementedException("issue 4"); }
    }
}
