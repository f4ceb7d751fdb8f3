using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using CyvoVia.Core.Math;
using CyvoVia.Core.Serialization;
using CyvoVia.Gourmania.Model.Static;
using CyvoVia.Gourmania.Model.Static.Levels;
using CyvoVia.Gourmania.Model.Static.Levels.Elements;
using Xunit;

namespace Gourmania.Tests.Static
{
    /// <summary>
    /// The shipped data file (made by the build from the JSON sources) read as MobileModel reads it.
    /// One class: StaticData.Load fills the static LevelElements registry.
    /// </summary>
    public class StaticDataTests
    {
        internal static readonly Lazy<StaticData> Shipped = new Lazy<StaticData>(() =>
        {
            var data = new StaticData();
            data.Load(Read("data.amf.z"));
            return data;
        });

        private static object Read(string file)
        {
            using (var stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "data", file)))
            using (var deflate = new DeflateStream(stream, CompressionMode.Decompress))
                return AmfSerializer.Deserialize(deflate);
        }

        private static StaticData Data => Shipped.Value;

        [Fact]
        public void ShippedDataLoadsWithItsLinks()
        {
            Assert.All(Enumerable.Range(1, 235), id => Assert.NotNull(Data.Levels[id].Episode));
            Assert.Same(Data.Levels[15].Episode, Data.Levels[1].Episode);
            var second = Data.Levels[16].Episode;
            Assert.Same(Data.Items[3], second.Price.Item);

            var fair = Data.Fairs[1];
            var last = fair.LastLevel;
            Assert.Same(fair, last.Level.Fair);
            Assert.Same(last, last.Level.FairLevel);
            Assert.Same(fair, last.Fair);
            Assert.Same(Data.Levels[last.Level.Id], last.Level);
            Assert.Equal(fair.Levels.Count, last.Level.ViewId);
            Assert.Null(last.Level.Episode);
            Assert.Null(Data.Levels[1].Fair);

            Assert.Same(Data.Items[3], Data.Items[12].Price.Item);
            Assert.All(Enumerable.Range(1, 5), day => Assert.NotEmpty(Data.Drops["maraphon" + day].GetDrop()));
            Assert.Same(Data.Items[3], Data.Drops["maraphon1"].GetDrop().Keys.Single());

            Assert.Null(LevelElements.GetElement(99));
        }

        [Fact]
        public void EveryLevelCanStartAndRefill()
        {
            Assert.All(Data.Levels.Values, level =>
            {
                Assert.NotEmpty(level.Targets.NeedObjects);
                Assert.True(level.Targets.Stars[0] <= 100);
                Assert.True(level.GetElement(null, type => 0) > 0);
                for (var x = 0; x < level.Size.x; x++)
                {
                    var top = Enumerable.Range(0, level.Size.y).Select(y => level.GetCell(new Vector2i(x, y))).FirstOrDefault(c => !c.IsEmpty);
                    Assert.True(top == null || top.IsObjectGenerator);
                }
            });
        }

        [Fact]
        public void CellsComeFromTheLegend()
        {
            var first = Data.Levels[1];
            var fixedCell = first.GetCell(new Vector2i(2, 3));
            Assert.False(fixedCell.IsRandomGenerate);
            Assert.Equal(LevelElementType.Common1, fixedCell.Element.Type);
            Assert.True(first.GetCell(new Vector2i(0, 1)).IsRandomGenerate);

            var shaped = Data.Levels[3];
            Assert.True(shaped.GetCell(new Vector2i(0, 0)).IsEmpty);
            Assert.False(shaped.Back[0, 0]);
            Assert.True(shaped.Back[1, 0]);
            Assert.Equal(new Vector2i(7, 7), shaped.Size);
        }

        [Fact]
        public void StarsFromScore()
        {
            // Level 1: 100, 150, 200 percent; a percent scores 800.
            Assert.Equal(0, Data.Levels[1].GetStars(79999));
            Assert.Equal(1, Data.Levels[1].GetStars(80000));
            Assert.Equal(3, Data.Levels[1].GetStars(160000));
        }

        [Fact]
        public void GeneratedElementRespectsExclusionsAndLimits()
        {
            // Level 10 collects DropDown1 (element 7, at most one on the field) besides colours 1-5.
            var level = Data.Levels[10];
            var colours = new HashSet<int> { 1, 2, 3, 4, 5 };
            var onField = new Dictionary<int, int>();
            Func<int, int> count = type => onField.TryGetValue(type, out var n) ? n : 0;

            Assert.Equal(7, level.GetElement(colours, count));
            onField[(int)LevelElementType.DropDown1] = 1;
            Assert.Equal(0, level.GetElement(colours, count));
            Assert.All(Enumerable.Range(0, 50), i => Assert.Contains(level.GetElement(null, count), colours));
            Assert.Equal(0, Data.Levels[1].GetElement(new HashSet<int> { 1, 2, 3, 4 }, count));
        }
    }
}
