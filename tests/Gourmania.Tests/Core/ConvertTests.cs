/*
 * Reads an answer as the operations do, after a serialize and deserialize round trip so that
 * values arrive as their wire types, and checks the prefix parse of Parse.Int.
 */
using System.Collections.Generic;
using CyvoVia.Core.Serialization;
using Xunit;

namespace Gourmania.Tests.Core
{
    public class ConvertTests
    {
        [Fact]
        public void ReadsAnAnswerAsTheOperationsDo()
        {
            var lSent = new Dictionary<string, object>
            {
                { "tm", 1700000000L },
                { "user", new Dictionary<string, object>
                    {
                        { "items", new Dictionary<string, object> { { "12", 5 }, { "13", "7" } } },
                        { "episodes", new Dictionary<string, object> { { "2", 1 }, { "2:tm", 1700000000.0 } } },
                        { "reqout", new List<object>() },
                    } },
            };
            byte[] lBytes;
            AmfSerializer.Serialize(lSent, out lBytes);
            var lAnswer = (IDictionary<string, object>)AmfSerializer.Deserialize(lBytes);
            var lUser = lAnswer.ToDictionary("user");

            // tm arrives as a double because it is past the 29-bit integer range, and ToLong turns
            // it back into 1700000000.
            Assert.Equal(1700000000L, lAnswer.ToLong("tm"));
            Assert.Equal(new Dictionary<int, int> { { 12, 5 }, { 13, 7 } }, lUser.ToDictionary<int, int>("items"));
            // Above, the string "7" became the int 7; here the double 1700000000.0 becomes
            // "1700000000", with no decimal part.
            Assert.Equal(new Dictionary<string, string> { { "2", "1" }, { "2:tm", "1700000000" } }, lUser.ToDictionary<string, string>("episodes"));
            Assert.Empty(lUser.ToDictionary<string, string>("reqout"));
            // A missing key, a null source and a missing string each give null, and ToLong on a
            // null source gives 0.
            Assert.Null(lUser.ToDictionary<string, string>("reqin"));
            Assert.Null(Convert.ToDictionary(null, "levels"));
            Assert.Null(Convert.ToString(lAnswer, "akey"));
            Assert.Equal(0L, Convert.ToLong(null, "tm"));
        }

        [Fact]
        public void ParseIntTakesTheNumberAfterThePrefix()
        {
            Assert.Equal(12, Parse.Int("level_12", "level_"));
            Assert.Equal(0, Parse.Int("level_x", "level_"));
            Assert.Equal(0, Parse.Int("back_12", "level_"));
        }
    }
}
