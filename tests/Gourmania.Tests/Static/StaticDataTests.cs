/*
 * Loads the shipped compressed static data once and checks it as loaded: links between levels,
 * episodes, fairs, items and drops, whether every level can start, cell parsing, star thresholds
 * and generated elements. All tests share the single StaticData behind Shipped, so they must only
 * read it.
 */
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
        /// <summary>
        /// Lazy's default thread-safe mode runs Load only once, even when tests start in parallel.
        /// </summary>
        internal static readonly Lazy<StaticData> Shipped = new Lazy<StaticData>(() =>
        {
            var lData = new StaticData();
            lData.Load(Read("data.amf.z"));
            return lData;
        });

        private static object Read(string pFile)
        {
            // The path is relative to the test assembly's folder; the raw deflate stream feeds AMF
            // deserialisation, and both streams close afterwards.
            using (var lStream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "data", pFile)))
            using (var lDeflate = new DeflateStream(lStream, CompressionMode.Decompress))
                return AmfSerializer.Deserialize(lDeflate);
        }

        private static StaticData Data
        {
            get { return Shipped.Value; }
        }

        [Fact]
        public void ShippedDataLoadsWithItsLinks()
        {
            // Levels 1 to 235 each have an episode; the same-object checks below prove that links
            // point at the loaded instances, not at copies.
            Assert.All(Enumerable.Range(1, 235), id => Assert.NotNull(Data.Levels[id].Episode));
            Assert.Same(Data.Levels[15].Episode, Data.Levels[1].Episode);
            var lSecond = Data.Levels[16].Episode;
            Assert.Same(Data.Items[3], lSecond.Price.Item);

            var lFair = Data.Fairs[1];
            // The last level of fair 1 links back to its fair both directly and through its fair
            // level, is the same object that Levels holds, has a ViewId equal to the fair's level
            // count and has no episode.
            var lLast = lFair.LastLevel;
            Assert.Same(lFair, lLast.Level.Fair);
            Assert.Same(lLast, lLast.Level.FairLevel);
            Assert.Same(lFair, lLast.Fair);
            Assert.Same(Data.Levels[lLast.Level.Id], lLast.Level);
            Assert.Equal(lFair.Levels.Count, lLast.Level.ViewId);
            Assert.Null(lLast.Level.Episode);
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
                // With no exclusions and nothing on the field, each level must yield a positive
                // element type.
                Assert.True(level.GetElement(null, type => 0) > 0);
                for (var x = 0; x < level.Size.x; x++)
                {
                    // The first non-empty cell from the top (y 0) of each column must be a
                    // generator so the column can refill; a column that is empty throughout
                    // passes.
                    var lTop = Enumerable.Range(0, level.Size.y).Select(y => level.GetCell(new Vector2i(x, y))).FirstOrDefault(c => !c.IsEmpty);
                    Assert.True(lTop == null || lTop.IsObjectGenerator);
                }
            });
        }

        [Fact]
        public void CellsComeFromTheLegend()
        {
            var lFirst = Data.Levels[1];
            var lFixedCell = lFirst.GetCell(new Vector2i(2, 3));
            Assert.False(lFixedCell.IsRandomGenerate);
            Assert.Equal(LevelElementType.Common1, lFixedCell.Element.Type);
            Assert.True(lFirst.GetCell(new Vector2i(0, 1)).IsRandomGenerate);

            var lShaped = Data.Levels[3];
            Assert.True(lShaped.GetCell(new Vector2i(0, 0)).IsEmpty);
            Assert.False(lShaped.Back[0, 0]);
            Assert.True(lShaped.Back[1, 0]);
            Assert.Equal(new Vector2i(7, 7), lShaped.Size);
        }

        [Fact]
        public void StarsFromScore()
        {
            // Level 1: 100, 150, 200 percent; a percent scores 800.
            Assert.Equal(0, Data.Levels[1].GetStars(79999));
            // 80000 is 100 percent at 800 per percent, which meets the first threshold; 160000 is
            // 200 percent, which is enough for three stars.
            Assert.Equal(1, Data.Levels[1].GetStars(80000));
            Assert.Equal(3, Data.Levels[1].GetStars(160000));
        }

        [Fact]
        public void GeneratedElementRespectsExclusionsAndLimits()
        {
            // Level 10 collects DropDown1 (element 7, at most one on the field) besides colours 1-5.
            var lLevel = Data.Levels[10];
            var lColours = new HashSet<int> { 1, 2, 3, 4, 5 };
            var lOnField = new Dictionary<int, int>();
            Func<int, int> lCount = type => { int lN; return lOnField.TryGetValue(type, out lN) ? lN : 0; };

            // Excluding colours 1-5 leaves only DropDown1 (7); once one is on the field it is at
            // its limit, so 0 comes back.
            Assert.Equal(7, lLevel.GetElement(lColours, lCount));
            lOnField[(int)LevelElementType.DropDown1] = 1;
            Assert.Equal(0, lLevel.GetElement(lColours, lCount));
            // With DropDown1 still at its limit, fifty unrestricted draws must each be a colour.
            Assert.All(Enumerable.Range(0, 50), i => Assert.Contains(lLevel.GetElement(null, lCount), lColours));
            Assert.Equal(0, Data.Levels[1].GetElement(new HashSet<int> { 1, 2, 3, 4 }, lCount));
        }
    }
}
