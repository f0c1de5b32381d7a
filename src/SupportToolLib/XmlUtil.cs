using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace SupportToolLib
{
    /// <summary>
    /// XML helpers. The Serialize pair reads and writes plain XML; the SerializeAndCompress pair
    /// writes LZMA-compressed output.
    /// </summary>
    internal static class XmlUtil
    {
        /// <summary>
        /// node must belong to a document: OwnerDocument is null for an XmlDocument itself, so
        /// passing the document throws.
        /// </summary>
        internal static void AppendAttribute(XmlNode node, string name, string value)
        {
            XmlAttribute attr = node.OwnerDocument.CreateAttribute(name);
            attr.Value = value;
            node.Attributes.Append(attr);
        }
        /// <summary>
        /// Serializes the object to an XML document in the file, which Deserialize reads back.
        /// </summary>
        /// <typeparam name="T">Type of serializable object to write to XML</typeparam>
        /// <param name="obj">object to serialixe into XML document</param>
        /// <param name="file">file to write the generated XML document to</param>
        internal static void Serialize<T>(T obj, string file)
        {
            try
            {
                // Serialize object
                XmlSerializer x = new XmlSerializer(typeof(T)); // create the serializer

                using (MemoryStream writer = new MemoryStream()) // set up the writer
                {
                    // XmlSerializer writes UTF-8 XML into memory. The whole document is held in
                    // memory before it is written.
                    x.Serialize(writer, obj);
                    File.WriteAllBytes(file, writer.ToArray());
                }
            }
            catch (Exception except) // for debugging
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("An error occurred saving system information: {0}", except.Message);
                Console.WriteLine("An error occurred saving system information: {0}", except.InnerException);
                Console.ResetColor();
            }
        }
        /// <summary>
        /// Deserializes an XML document stored in a file to an object of type T.
        /// </summary>
        /// <typeparam name="T">Type of object this document serializes into</typeparam>
        /// <param name="file">file to retreive the object from</param>
        /// <returns></returns>
        internal static T Deserialize<T>(string file)
        {
            try
            {
                // deserialize 
                XmlSerializer ser = new XmlSerializer(typeof(T));
                using (MemoryStream reader = new MemoryStream(File.ReadAllBytes(file)))
                {
                    return (T)ser.Deserialize(reader);
                }
            }
            catch (System.InvalidOperationException)
            {
                return default(T);
            }
        }
        /// <summary>
        /// Attempts to serialize an XML Document, then compress it with the Lempel Ziv Markov algorithm
        /// into the file.
        /// </summary>
        /// <typeparam name="T">Type of serializable object to write to XML</typeparam>
        /// <param name="obj">object to serialixe into XML document</param>
        /// <param name="file">file to write the generated XML document to</param>
        internal static void SerializeAndCompress<T>(T obj, string file)
        {
            try
            {
                // Serialize object
                XmlSerializer x = new XmlSerializer(typeof(T)); // create the serializer

                using (MemoryStream writer = new MemoryStream()) // set up the writer
                {
                    x.Serialize(writer, obj);
                    // Using SevenZip.Compression.LZMA, compress the XML document into the file.
                    SevenZip.Compression.LZMA.SevenZipHelper.Compress(writer.ToArray(), file);
                }
            }
            catch (Exception except) // for debugging
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("An error occurred saving system information: {0}", except.Message);
                Console.WriteLine("An error occurred saving system information: {0}", except.InnerException);
                Console.ResetColor();
            }
        }
        /// <summary>
        /// Tries to decompress an LZMA compressed file, and deserialize the resulting XML document.
        /// </summary>
        /// <typeparam name="T">Type of object this XML document deserializes to</typeparam>
        /// <param name="file">file to retreive the object from</param>
        /// <returns></returns>
        internal static T DeserializeAndDecompress<T>(string file)
        {
            try
            {
                // deserialize 
                XmlSerializer ser = new XmlSerializer(typeof(T));
                using (MemoryStream reader = new MemoryStream(SevenZip.Compression.LZMA.SevenZipHelper.Decompress(File.ReadAllBytes(file))))
                {
                    return (T)ser.Deserialize(reader);
                }
            }
            catch (System.InvalidOperationException)
            {
                return default(T);
            }
        }
    }
}
