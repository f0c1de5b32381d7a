/*
 * Three colour-coded health check outcomes, valued 0 to 2 in this order.
 */
namespace SupportToolLib.Models.v2
{
    public enum HealthCheckStatus
    {
        Green, Yellow, Red
    }
}
