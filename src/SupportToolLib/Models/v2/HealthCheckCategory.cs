using System.ComponentModel;

namespace SupportToolLib.Models.v2
{
    /// <summary>
    /// The Heath Check category is used to organize the Heath Check list into catagory sections in the UI
    /// </summary>
    public enum HealthCheckCategory
    {
        /// <summary>
        /// Category is used to categorize settings that are related to performance concerns
        /// </summary>
        [Description("Performance")]
        Performance = 0,

        /// <summary>
        /// Category is used to categorize settings that are related to unexpected behavior
        /// </summary>
        [Description("Unexpected Behavior")]
        UnexpectedBehavior = 1,

        /// <summary>
        /// Category is used to categorize settings that are related to application stability
        /// </summary>
        [Description("Stability")]
        Stability = 2,

        /// <summary>
        /// Category is used to categorize settings that are related to check-in failures
        /// </summary>
        [Description("Check-in Problems")]
        Checkin = 3,

        /// <summary>
        /// Category is used to categorize settings that are related to missing functionality
        /// </summary>
        [Description("Missing Functionality")]
        MissingFunctionality = 4,

        /// <summary>
        /// Category is used to categorize settings that are related to application security concerns, including AV requirements for the product to function properly
        /// </summary>
        [Description("Security")]
        Security = 5,

        /// <summary>
        /// Category is used to categorize settings that are related to login failures
        /// </summary>
        [Description("Login Problems")]
        Login = 6,
    }
}
