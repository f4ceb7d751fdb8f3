/*
 * Checks the AMF serializer against the AMF3 wire format. It round-trips the shapes the requests
 * carry, reads hand-written bytes through a deflate stream wrapped in a progress stream, and
 * checks the exact bytes written for repeated objects, strings and traits. It also reads values in
 * turn from one stream and rejects truncated input. Integer keys come back as strings, object
 * identity survives through the reference tables, and numbers outside the 29-bit integer range
 * come back as doubles.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using CyvoVia.Core;
using CyvoVia.Core.Serialization;
using Xunit;

namespace Gourmania.Tests.Core
{
    public class AmfSerializerTests
    {
        [Fact]
        public void RequestShapesRoundTripWithReferences()
        {
            // One instance sits under two keys, so it is written once and then as a reference, and
            // the reader gives back the same object.
            var lShared = new Dictionary<string, string> { { "1", "repeated" } };
            var lData = new Dictionary<string, object>
            {
                { "items", new Dictionary<int, int> { { 12, 5 }, { 13, -1 } } },
                { "levels", new Dictionary<int, string> { { 3, "repeated" } } },
                { "reqout", lShared },
                { "reqin", lShared },
                { "tm", 1700000000L },
                { "big", 0x10000000 },
                { "small", -0x10000000 },
                { "neg", -300000000 },
                { "ratio", 0.25 },
                { "list", new List<object> { 1, "repeated", null, true, new object[] { 2.5f, false } } },
            };

            byte[] lBytes;
            AmfSerializer.Serialize(lData, out lBytes);
            var lBack = (IDictionary<string, object>)AmfSerializer.Deserialize(lBytes);

            Assert.Equal(new Dictionary<string, object> { { "12", 5 }, { "13", -1 } }, lBack["items"]);
            Assert.Equal("repeated", ((IDictionary<string, object>)lBack["levels"])["3"]);
            Assert.Same(lBack["reqout"], lBack["reqin"]);
            Assert.Equal(1700000000.0, lBack["tm"]);
            // AMF3 integers hold 29 signed bits, from -268435456 to 268435455. So 0x10000000
            // (268435456, one past the top) goes as a double, while -0x10000000 is the lowest that
            // fits and stays an int. The long tm and -300000000 go as doubles too.
            Assert.Equal(268435456.0, lBack["big"]);
            Assert.Equal(-268435456, lBack["small"]);
            Assert.Equal(-300000000.0, lBack["neg"]);
            Assert.Equal(0.25, lBack["ratio"]);
            // The float 2.5f widens to the double 2.5, and the nested object[] comes back as a
            // List<object>.
            Assert.Equal(new List<object> { 1, "repeated", null, true, new List<object> { 2.5, false } }, lBack["list"]);
        }

        [Fact]
        public void ReadsHandWrittenBytesThroughProgressAndDeflateStreams()
        {
            // String references count keys and values in reading order: a is 0, b 1, hi 2; the
            // empty class name takes no slot. Objects count root 0, array e 1, its inner object 2,
            // so f's 0x02 is reference 1.
            var lAmf = new byte[]
            {
                0x0A, 0x0B, 0x01,                   // anonymous dynamic object, class ""
                0x03, 0x61, 0x04, 0x81, 0x00,       // a: int 128
                0x03, 0x62, 0x06, 0x05, 0x68, 0x69, // b: "hi"
                0x03, 0x63, 0x06, 0x04,             // c: string reference 2 ("hi")
                0x03, 0x64, 0x04, 0xFF, 0xFF, 0xFF, 0xFF, // d: int -1
                0x03, 0x65, 0x09, 0x05, 0x01,       // e: dense array of 2
                0x05, 0x3F, 0xF8, 0, 0, 0, 0, 0, 0, //    1.5
                0x0A, 0x01,                         //    object with traits reference 0
                0x03, 0x78, 0x03, 0x01,             //    { x: true }
                0x03, 0x66, 0x09, 0x02,             // f: object reference 1 (the array)
                0x03, 0x67, 0x09, 0x03, 0x03, 0x6B, 0x02, 0x01, 0x04, 0x07, // g: [ k: false, 7 ]
                0x01,
            };
            var lPacked = new MemoryStream();
            // leaveOpen keeps lPacked usable after the deflater is disposed, and that dispose
            // writes the final block before the stream is rewound.
            using (var lDeflate = new DeflateStream(lPacked, CompressionMode.Compress, true))
                lDeflate.Write(lAmf, 0, lAmf.Length);
            lPacked.Position = 0;

            object lValue;
            var lProgress = new List<float>();
            using (var lProgressStream = new ProgressStream(lPacked))
            {
                lProgressStream.BytesRead += (sender, args) => lProgress.Add((float)args.StreamPosition / args.StreamLength);
                using (var lInflate = new DeflateStream(lProgressStream, CompressionMode.Decompress))
                    lValue = AmfSerializer.Deserialize(lInflate);
            }

            var lRoot = (IDictionary<string, object>)lValue;
            Assert.Equal(128, lRoot["a"]);
            Assert.Equal("hi", lRoot["b"]);
            Assert.Equal("hi", lRoot["c"]);
            Assert.Equal(-1, lRoot["d"]);
            var lE = (List<object>)lRoot["e"];
            Assert.Equal(1.5, lE[0]);
            Assert.Equal(true, ((IDictionary<string, object>)lE[1])["x"]);
            Assert.Same(lE, lRoot["f"]);
            // g has one dense entry and an associative k, so it comes back as a dictionary with
            // the dense index as the key "0".
            Assert.Equal(new Dictionary<string, object> { { "k", false }, { "0", 7 } }, lRoot["g"]);
            // The last report is position over length equal to 1, so inflating read the packed
            // stream to its end.
            Assert.Equal(1f, lProgress[lProgress.Count - 1]);
        }

        [Fact]
        public void WritesStringObjectAndTraitReferences()
        {
            var lA = new Dictionary<string, object> { { "a", 1 } };
            var lB = new Dictionary<string, object> { { "a", "a" } };

            byte[] lBytes;
            // lA twice is one instance, so the second copy is object reference 1 (the array is 0).
            // lB is another dictionary with the same empty class, so it reuses traits 0 and writes
            // both key and value "a" as string reference 0.
            AmfSerializer.Serialize(new List<object> { lA, lA, lB }, out lBytes);

            Assert.Equal(new byte[]
            {
                0x09, 0x07, 0x01,                               // dense array of 3
                0x0A, 0x0B, 0x01, 0x03, 0x61, 0x04, 0x01, 0x01, // { a: 1 }, traits inline
                0x0A, 0x02,                                     // object reference 1
                0x0A, 0x01, 0x00, 0x06, 0x00, 0x01,             // traits reference 0, { a: "a" } by string references
            }, lBytes);
        }

        [Fact]
        public void ValuesAreReadInTurnFromOneStream()
        {
            byte[] lFirst, lSecond;
            AmfSerializer.Serialize("first", out lFirst);
            AmfSerializer.Serialize(2, out lSecond);
            var lStream = new MemoryStream();
            lStream.Write(lFirst, 0, lFirst.Length);
            lStream.Write(lSecond, 0, lSecond.Length);
            lStream.Position = 0;

            // Each Deserialize consumes only one value's bytes, leaving the stream at the start of
            // the next.
            Assert.Equal("first", AmfSerializer.Deserialize(lStream));
            Assert.Equal(2, AmfSerializer.Deserialize(lStream));
        }

        [Fact]
        public void TruncatedDataThrows()
        {
            // 0x09 announces an inline string of 4 bytes (9 >> 1), but only one byte follows.
            Assert.Throws<EndOfStreamException>(() => AmfSerializer.Deserialize(new byte[] { 0x06, 0x09, 0x61 }));
        }
    }
}
