using System.IO;
using CyvoVia.Core.Serialization.Amf;

namespace CyvoVia.Core.Serialization
{
    /// <summary>
    /// Reads and writes single AMF3 values. Objects and associative arrays read back as IDictionary&lt;string, object&gt;,
    /// dense arrays as List&lt;object&gt;. Safe to use from several threads at once.
    /// </summary>
    public static class AmfSerializer
    {
        /// <summary>
        /// Reads one AMF3 value from the stream, sequentially (the stream need not be seekable).
        /// </summary>
        public static object Deserialize(Stream pStream)
        {
            return new AmfReader(pStream).ReadValue();
        }

        /// <summary>
        /// Reads one AMF3 value from the start of the buffer.
        /// </summary>
        public static object Deserialize(byte[] pData)
        {
            using (var vStream = new MemoryStream(pData))
                return new AmfReader(vStream).ReadValue();
        }

        /// <summary>
        /// Writes one AMF3 value and hands back the written bytes.
        /// </summary>
        public static void Serialize(object pValue, out byte[] pData)
        {
            using (var vStream = new MemoryStream())
            {
                new AmfWriter(vStream).WriteValue(pValue);
                // ToArray copies only the bytes written, not the stream's spare capacity.
                pData = vStream.ToArray();
            }
        }
    }
}
