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
            var shared = new Dictionary<string, string> { { "1", "repeated" } };
            var data = new Dictionary<string, object>
            {
                { "items", new Dictionary<int, int> { { 12, 5 }, { 13, -1 } } },
                { "levels", new Dictionary<int, string> { { 3, "repeated" } } },
                { "reqout", shared },
                { "reqin", shared },
                { "tm", 1700000000L },
                { "big", 0x10000000 },
                { "small", -0x10000000 },
                { "neg", -300000000 },
                { "ratio", 0.25 },
                { "list", new List<object> { 1, "repeated", null, true, new object[] { 2.5f, false } } },
            };

            AmfSerializer.Serialize(data, out var bytes);
            var back = (IDictionary<string, object>)AmfSerializer.Deserialize(bytes);

            Assert.Equal(new Dictionary<string, object> { { "12", 5 }, { "13", -1 } }, back["items"]);
            Assert.Equal("repeated", ((IDictionary<string, object>)back["levels"])["3"]);
            Assert.Same(back["reqout"], back["reqin"]);
            Assert.Equal(1700000000.0, back["tm"]);
            Assert.Equal(268435456.0, back["big"]);
            Assert.Equal(-268435456, back["small"]);
            Assert.Equal(-300000000.0, back["neg"]);
            Assert.Equal(0.25, back["ratio"]);
            Assert.Equal(new List<object> { 1, "repeated", null, true, new List<object> { 2.5, false } }, back["list"]);
        }

        [Fact]
        public void ReadsHandWrittenBytesThroughProgressAndDeflateStreams()
        {
            var amf = new byte[]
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
            var packed = new MemoryStream();
            using (var deflate = new DeflateStream(packed, CompressionMode.Compress, true))
                deflate.Write(amf, 0, amf.Length);
            packed.Position = 0;

            object value;
            var progress = new List<float>();
            using (var progressStream = new ProgressStream(packed))
            {
                progressStream.BytesRead += (sender, args) => progress.Add((float)args.StreamPosition / args.StreamLength);
                using (var inflate = new DeflateStream(progressStream, CompressionMode.Decompress))
                    value = AmfSerializer.Deserialize(inflate);
            }

            var root = (IDictionary<string, object>)value;
            Assert.Equal(128, root["a"]);
            Assert.Equal("hi", root["b"]);
            Assert.Equal("hi", root["c"]);
            Assert.Equal(-1, root["d"]);
            var e = (List<object>)root["e"];
            Assert.Equal(1.5, e[0]);
            Assert.Equal(true, ((IDictionary<string, object>)e[1])["x"]);
            Assert.Same(e, root["f"]);
            Assert.Equal(new Dictionary<string, object> { { "k", false }, { "0", 7 } }, root["g"]);
            Assert.Equal(1f, progress[progress.Count - 1]);
        }

        [Fact]
        public void WritesStringObjectAndTraitReferences()
        {
            var a = new Dictionary<string, object> { { "a", 1 } };
            var b = new Dictionary<string, object> { { "a", "a" } };

            AmfSerializer.Serialize(new List<object> { a, a, b }, out var bytes);

            Assert.Equal(new byte[]
            {
                0x09, 0x07, 0x01,                               // dense array of 3
                0x0A, 0x0B, 0x01, 0x03, 0x61, 0x04, 0x01, 0x01, // { a: 1 }, traits inline
                0x0A, 0x02,                                     // object reference 1
                0x0A, 0x01, 0x00, 0x06, 0x00, 0x01,             // traits reference 0, { a: "a" } by string references
            }, bytes);
        }

        [Fact]
        public void TruncatedDataThrows()
        {
            Assert.Throws<EndOfStreamException>(() => AmfSerializer.Deserialize(new byte[] { 0x06, 0x09, 0x61 }));
        }
    }
}
