/*
 * Each source file goes through three steps in turn: it is parsed to a JsonDocument, ToObject
 * turns it into plain .NET values (dictionaries, lists, strings, ints, doubles, booleans, nulls),
 * and AmfSerializer.Serialize encodes those values before a DeflateStream writes them out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using CyvoVia.Core.Serialization;

namespace CyvoVia.Gourmania.Tools
{
    /// <summary>
    /// DataPack &lt;source dir&gt; &lt;target dir&gt;: writes each source *.json as *.amf.z, raw deflate of AMF3.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] pArgs)
        {
            // With fewer than two arguments this throws before any file is read.
            Directory.CreateDirectory(pArgs[1]);
            // Only the top level of the source folder is searched.
            foreach (string lSource in Directory.GetFiles(pArgs[0], "*.json"))
            {
                object lData;
                using (JsonDocument lDocument = JsonDocument.Parse(File.ReadAllText(lSource)))
                {
                    // The conversion has to happen inside the using, because JsonElement values
                    // stop working once their JsonDocument is disposed.
                    lData = ToObject(lDocument.RootElement);
                }
                byte[] lBytes;
                AmfSerializer.Serialize(lData, out lBytes);

                // For example, levels.json becomes levels.amf.z, and File.Create overwrites any
                // file already there.
                string lTarget = Path.Combine(pArgs[1], Path.GetFileNameWithoutExtension(lSource) + ".amf.z");
                using (FileStream lFile = File.Create(lTarget))
                using (var lDeflate = new DeflateStream(lFile, CompressionLevel.Optimal))
                {
                    lDeflate.Write(lBytes, 0, lBytes.Length);
                }
                Console.WriteLine("DataPack: " + lTarget);
            }
            return 0;
        }

        private static object ToObject(JsonElement pElement)
        {
            switch (pElement.ValueKind)
            {
                case JsonValueKind.Object:
                    // ToDictionary throws if a JSON object repeats a key.
                    return pElement.EnumerateObject().ToDictionary(i => i.Name, i => ToObject(i.Value));
                case JsonValueKind.Array:
                    return pElement.EnumerateArray().Select(ToObject).ToList();
                case JsonValueKind.String:
                    return pElement.GetString();
                case JsonValueKind.Number:
                    int lInt;
                    // 42 becomes an int, while 3.5 or 3000000000 becomes a double.
                    return pElement.TryGetInt32(out lInt) ? (object)lInt : pElement.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
