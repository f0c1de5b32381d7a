/*
 * Names the two processor architectures: 32-bit x86 and 64-bit x64.
 */
namespace SupportToolLib.Models.v2
{
    public enum Bitness
    {
        x86, x64
    }
}
