// Stand-in for the LZMA SDK's SevenZip.CoderPropID (outside code, not served as a package):
// ICoder.cs names the type, and nothing here sets a coder property.
namespace SevenZip
{
    /// <summary>
    /// Identifies a coder property passed to ISetCoderProperties.
    /// </summary>
    public enum CoderPropID
    {
    }
}
