using Microsoft.Win32;
using SupportToolLib;

namespace SupportTool.Framework
{
    /// <summary>
    /// Remote desktop and published application helpers.
    /// </summary>
    internal static class RdsUtil
    {
        /// <summary>
        /// True when Citrix XenApp is installed on this machine, in either registry view.
        /// </summary>
        internal static bool IsCitrixXenApp()
        {
            return RegKeyUtil.HKLMExists(@"SOFTWARE\Citrix\XenApp", RegistryView.Registry64) ||
                   RegKeyUtil.HKLMExists(@"SOFTWARE\Citrix\XenApp", RegistryView.Registry32);
        }
    }
}
