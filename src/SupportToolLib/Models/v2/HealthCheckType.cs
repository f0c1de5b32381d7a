/*
 * Kinds of health check, by what they read: registry, config file or file count.
 */
namespace SupportToolLib.Models.v2
{
    public enum HealthCheckType
    {
        Registry, ConfigFile, FileCount, RegistryRange, NoRecommendation, NoValue, RegistryNoCurrentValue, RegistryNoRecommendation
    }
}
