using System;

namespace SevenZip
{
    /// <summary>
    /// Progress callback for a coder; both sizes are Int64 so -1 can mark an unknown size without
    /// clashing with real counts, which are never negative.
    /// </summary>
    public interface ICodeProgress
    {
        /// <summary>
        /// Callback progress.
        /// </summary>
        /// <param name="inSize">
        /// Input size. -1 if unknown.
        /// </param>
        /// <param name="outSize">
        /// Output size. -1 if unknown.
        /// </param>
        void SetProgress(Int64 inSize, Int64 outSize);
    };

    /// <summary>
    /// The ISetCoderSettings class designed to set encoding settings.
    /// </summary>
    public interface ISetCoderProperties
    {
        /// <summary>
        /// Sets coder property values.
        /// </summary>
        /// <param name="propIDs">
        /// ID array of property.
        /// </param>
        /// <param name="properties">
        /// Values of properties.
        /// </param>
        void SetCoderProperties(CoderPropID[] propIDs, object[] properties);
    }

    /// <summary>
    /// The IWriteCoderProperties class designed to write encoded properties to the output stream.
    /// </summary>
    public interface IWriteCoderProperties
    {
        /// <summary>
        /// Writes predefined properties to the output stream.
        /// </summary>
        /// <param name="outStream">
        /// Output stream used for writing properties.
        /// </param>
        void WriteCoderProperties(System.IO.Stream outStream);
    }

    /// <summary>
    /// The ISetDecoderSettings class designed to set encoding settings.
    /// </summary>
    public interface ISetDecoderProperties
    {
        /// <summary>
        /// Sets decoder properties
        /// </summary>
        /// <param name="properties">
        /// Array of properties stored in 5 bytes
        /// </param>
        void SetDecoderProperties(byte[] properties);
    }
}
