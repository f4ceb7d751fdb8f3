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
            var sent = new Dictionary<string, object>
            {
                { "tm", 1700000000L },
                { "user", new Dictionary<string, object>
                    {
                        { "items", new Dictionary<string, object> { { "12", 5 }, { "13", "7" } } },
                        { "episodes", new Dictionary<string, object> { { "2", 1 }, { "2:tm", 1700000000.0 } } },
                        { "reqout", new List<object>() },
                    } },
            };
            AmfSerializer.Serialize(sent, out var bytes);
            var answer = (IDictionary<string, object>)AmfSerializer.Deserialize(bytes);
            var user = answer.ToDictionary("user");

            Assert.Equal(1700000000L, answer.ToLong("tm"));
            Assert.Equal(new Dictionary<int, int> { { 12, 5 }, { 13, 7 } }, user.ToDictionary<int, int>("items"));
            Assert.Equal(new Dictionary<string, string> { { "2", "1" }, { "2:tm", "1700000000" } }, user.ToDictionary<string, string>("episodes"));
            Assert.Empty(user.ToDictionary<string, string>("reqout"));
            Assert.Null(user.ToDictionary<string, string>("reqin"));
            Assert.Null(Convert.ToDictionary(null, "levels"));
            Assert.Null(Convert.ToString(answer, "akey"));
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
