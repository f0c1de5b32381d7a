// Stand-in for the LZMA SDK's SevenZip.Compression.LZMA.SevenZipHelper (outside code, not served as a
// package). The LZMA coding itself is handed to the NuGet package SharpCompress.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
    /// <summary>
    /// Packs and unpacks data in the .lzma layout: 5 property bytes, the unpacked length as 8
    /// little-endian bytes, then the LZMA stream.
    /// </summary>
    public static class SevenZipHelper
    {
        /// <summary>
        /// Compresses data into file, replacing it.
        /// </summary>
        public static void Compress(byte[] data, string file)
        {
            using (FileStream output = File.Create(file))
            {
                using (var packed = new MemoryStream())
                {
                    byte[] properties;
                    using (var encoder = new LzmaStream(new LzmaEncoderProperties(), false, packed))
                    {
                        encoder.Write(data, 0, data.Length);
                        properties = encoder.Properties;
                    }
                    output.Write(properties, 0, properties.Length);
                    output.Write(BitConverter.GetBytes((long)data.Length), 0, 8);
                    byte[] stream = packed.ToArray();
                    output.Write(stream, 0, stream.Length);
                }
            }
        }

        /// <summary>
        /// Decompresses data written by Compress.
        /// </summary>
        public static byte[] Decompress(byte[] data)
        {
            byte[] properties = new byte[5];
            Array.Copy(data, properties, 5);
            long length = BitConverter.ToInt64(data, 5);
            byte[] result = new byte[length];
            using (var input = new MemoryStream(data, 13, data.Length - 13))
            using (var decoder = new LzmaStream(properties, input, data.Length - 13, length))
            {
                int read = 0;
                while (read < length)
                {
                    int count = decoder.Read(result, read, (int)(length - read));
                    if (count == 0)
                        throw new EndOfStreamException("LZMA stream ended early");
                    read += count;
                }
            }
            return result;
        }
    }
}
