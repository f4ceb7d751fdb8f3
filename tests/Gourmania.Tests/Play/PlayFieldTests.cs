using System;
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Core.Math;
using CyvoVia.Gourmania.Model.Play.Boosts;
using CyvoVia.Gourmania.Model.Play.Combinations;
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.Model.Play.Objects;
using CyvoVia.Gourmania.Model.Static;
using CyvoVia.Gourmania.Model.Static.Levels;
using CyvoVia.Gourmania.Model.Static.Levels.Elements;
using Xunit;

namespace Gourmania.Tests.Play
{
    /// <summary>
    /// PlayField driven as LevelPresenter drives it, on small hand-made levels over the shipped elements.
    /// A board is rows joined by '|', top row first: 1-6 colours, d dirty colour 1, a/b/c egg in state 0/1/2,
    /// w wafer, S super fruit, T turbo splinter, M mega boom, O oven, X mixer, W waffle iron, ' ' no cell, _ empty cell.
    /// Unless told otherwise, each level also has a strip "aaba" of eggs right of it, behind a column of holes,
    /// so that a move is always left and no test shuffles at random. With no generator, gaps stay open and objects
    /// slide into them diagonally once nothing falls straight.
    /// </summary>
    public class PlayFieldTests
    {
        // the shipped data, loaded once for both classes
        private static readonly Lazy<StaticData> Data = Static.StaticDataTests.Shipped;

        private const string Reserve = " aaba";
        private const string Kinds = "wSTMOXW";
        private static readonly LevelElementType[] KindTypes =
        {
            LevelElementType.Wafer, LevelElementType.SuperFruit, LevelElementType.TurboSplinter, LevelElementType.MegaBoom,
            LevelElementType.Oven, LevelElementType.Mixer, LevelElementType.WaffleIron
        };
        private static readonly int[] KindIds = { 21, 17, 18, 20 };

        private static LevelElement Element(char c)
        {
            if (c >= '1' && c <= '6') return LevelElements.GetElement(c - '0');
            if (c == 'd') return new LevelElement { Id = 1, Type = LevelElementType.Common1, IsDirty = true };
            if (c >= 'a' && c <= 'c') return new LevelElement { Type = LevelElementType.Egg, State = c - 'a', MaxState = 3 };
            var i = Kinds.IndexOf(c);
            return i < KindIds.Length ? LevelElements.GetElement(KindIds[i]) : new LevelElement { Type = KindTypes[i] };
        }

        private static Level Make(string board, string targets = "5:9", int moves = 10, bool reserve = true, int refill = 0)
        {
            var data = Data.Value;
            var rows = board.Split('|').Select((r, y) => reserve ? r + (y == 0 ? Reserve : new string(' ', Reserve.Length)) : r).ToArray();
            var cells = new LevelCell[rows[0].Length, rows.Length];
            for (var y = 0; y < rows.Length; y++)
                for (var x = 0; x < rows[y].Length; x++)
                {
                    var c = rows[y][x];
                    cells[x, y] = c == ' ' ? new LevelCell { IsEmpty = true } : c == '?' ? new LevelCell() : new LevelCell { Object = c, Element = Element(c) };
                }
            return new Level
            {
                Cells = cells,
                Moves = moves,
                Random = refill > 0 ? new Dictionary<LevelElement, float> { { LevelElements.GetElement(refill), 1f } } : new Dictionary<LevelElement, float>(),
                Limits = new Dictionary<int, int>(),
                Targets = new LevelTargets
                {
                    NeedObjects = targets.Split(' ').Select(t => t.Split(':')).ToDictionary(t => int.Parse(t[0]), t => int.Parse(t[1])),
                    Stars = new List<int> { 30, 60, 90 },
                    CollectionObjects = new HashSet<int>()
                }
            };
        }

        // As LevelPresenter.OnCreate/OnPlay: the field, then its start sequence.
        private static PlayField Start(Level level)
        {
            var field = new PlayField(level);
            field.ApplyStart();
            return field;
        }

        private static PlayFieldChangeSequence Swap(PlayField field, int ax, int ay, int bx, int by)
        {
            return field.ApplySwap(field.Matrix[ax, ay], field.Matrix[bx, by]);
        }

        private static char Char(PlayObject o)
        {
            if (o == null) return '_';
            if (o.Type.IsCommon()) return o.IsDirty ? 'd' : (char)('0' + (int)o.Type);
            if (o.Type == LevelElementType.Egg) return (char)('a' + o.State);
            return Kinds[Array.IndexOf(KindTypes, o.Type)];
        }

        private static string Board(PlayField field, string like)
        {
            var rows = like.Split('|');
            return string.Join("|", rows.Select((r, y) => new string(Enumerable.Range(0, r.Length)
                .Select(x => field.Matrix.GetCell(x, y) == null ? ' ' : Char(field.Matrix[x, y])).ToArray())));
        }

        private static int Increments(PlayField field)
        {
            return field.Matrix.Objects.Sum(i => i.Increment);
        }

        private const string Simple = "23234|32324|11215|23453";

        [Fact]
        public void SwapThatMakesALineRemovesItAndTheColumnsFallAndRefill()
        {
            var level = Make(Simple, "1:10", refill: 5);
            level.GetCell(new Vector2i(0, 0)).IsObjectGenerator = true;
            var field = Start(level);

            var sequence = Swap(field, 3, 2, 2, 2);

            Assert.True(sequence.IsMove);
            Assert.Equal("5__34|23224|32325|23453", Board(field, Simple));
            Assert.Equal(9, field.Statistics.MovesLeft);
            Assert.Equal(3, field.Statistics.Collected[1]);
            Assert.Equal(30, field.Statistics.Percent);
            Assert.Equal(24000, field.Statistics.Score);
            Assert.Equal(1, field.Statistics.Stars);
        }

        [Fact]
        public void SwapThatMakesNothingIsRefused()
        {
            var field = Start(Make(Simple));

            var sequence = Swap(field, 0, 0, 1, 0);

            Assert.False(sequence.IsMove);
            Assert.Equal(2, sequence.FieldChanges.Count);
            Assert.Equal(Simple, Board(field, Simple));
            Assert.Equal(10, field.Statistics.MovesLeft);
            Assert.True(Swap(field, 0, 0, 2, 0).IsEmpty);
        }

        [Theory]
        // A line of four: +1 to the target objects beside it (and +1 as a neighbour of what was destroyed).
        [InlineData("24142|11312|42424", 2, 0, 2, 1, "3:9", "____2|24342|42424", 2, 0)]
        // A line of five destroys every object of its colour.
        [InlineData("2213231|1131142|3223212", 2, 0, 2, 1, "5:9", "_______|2233232|3223242", 0, 0)]
        // Two crossing lines: +3 to the target objects in the row and column of the crossing.
        [InlineData("3241423|2421242|3412143|2341432", 3, 2, 3, 3, "3:9", "32____3|244_242|3424243|2342432", 6, 0)]
        // Super fruit: itself and the colours around it, each collected with +2.
        [InlineData("12341|23S12|34123|41234", 2, 1, 3, 1, "1:9", "1____|23___|342__|41234", 0, 9)]
        // Turbo splinter: three columns on a vertical swap, three rows on a horizontal one.
        [InlineData("12341|23T12|34123|41234", 2, 1, 2, 2, "5:9", "_____|_____|32__3|41214", 0, 0)]
        [InlineData("12341|23T12|34123|41234", 2, 1, 3, 1, "5:9", "_____|_____|_____|41234", 0, 0)]
        // Mega boom: itself and everything around it, each colour collected with +2.
        [InlineData("12341|23M12|34123|41234", 2, 1, 2, 2, "1:9", "_____|2___2|31_13|42344", 0, 9)]
        // Oven: turns the other colours (up to six) into the colour it was swapped with.
        [InlineData("1a2a|O1a3|a2a1", 0, 1, 1, 1, "5:9", "1_1a|1aa1|a1a1", 0, 0)]
        // Mixer with a colour 6: its cell and the cells around it give +2 to what stands on them.
        [InlineData("121|2X6|121", 1, 1, 2, 1, "1:9 2:9", "1__|221|121", 6, 0)]
        public void CombinationsAndSpecialObjectsDoTheirEffect(string board, int ax, int ay, int bx, int by, string targets, string after, int increments, int collected)
        {
            var field = Start(Make(board, targets));

            Assert.True(Swap(field, ax, ay, bx, by).IsMove);

            Assert.Equal(after, Board(field, after));
            Assert.Equal(increments, Increments(field));
            Assert.Equal(collected, field.Statistics.CollectedObjects);
        }

        [Fact]
        public void LineTouchingALineOfFiveMakesNoCross()
        {
            // Lines already on the board go at the start: five in row 0, three in column 2 and three in row 2.
            var field = new PlayField(Make("2311111|3212323|1113232|2322323"));

            var types = field.ApplyStart().FieldChanges.SelectMany(c => c.Destroyed.Values).Distinct().OrderBy(i => i);

            Assert.Equal(new[] { CombinationType.Unknown, CombinationType.Match3, CombinationType.Match5 }, types);
        }

        [Theory]
        // Scoop: the chosen object.
        [InlineData("1234|2341|3412|4123", 40, 1, 1, "3:9", "1_34|2241|3412|4123", 0, 1)]
        // Splinter: the colours of the chosen row.
        [InlineData("1234|2341|3412|4123", 41, 0, 1, "3:9", "____|1234|3412|4123", 0, 1)]
        // Bucket: every object of the chosen colour.
        [InlineData("1234|2341|3412|4123", 34, 0, 0, "1:9", "____|2234|3342|4423", 0, 4)]
        // Cooker: +1 to every target colour.
        [InlineData("1234|2341|3412|4123", 35, -1, -1, "1:9", "1234|2341|3412|4123", 4, 0)]
        // Primus: cleans the dirty objects.
        [InlineData("d234|2341|34d2|4123", 38, -1, -1, "5:9", "1234|2341|3412|4123", 0, 0)]
        // Hammer: every egg grows a state, and goes at the last one.
        [InlineData("1234|2c41|3412|412a", 46, -1, -1, "13:9", "1_34|2241|3412|412b", 0, 1)]
        // Wafer maker: every wafer.
        [InlineData("1234|2w41|3412|4123", 47, -1, -1, "11:9", "1_34|2241|3412|4123", 0, 1)]
        public void BoostsDoTheirEffectWithoutAMove(string board, int item, int x, int y, string targets, string after, int increments, int collected)
        {
            var field = Start(Make(board, targets));
            var boost = PlayBoostFactory.Create(Data.Value.Items[item]);
            boost.Field = field;
            if (!boost.IsGlobal) boost.ChangePosition(new Vector2i(x, y));

            Assert.False(field.ApplyBoost(boost).IsEmpty);

            Assert.Equal(after, Board(field, after));
            Assert.Equal(increments, Increments(field));
            Assert.Equal(collected, field.Statistics.CollectedObjects);
            Assert.Equal(10, field.Statistics.MovesLeft);
        }

        [Fact]
        public void WaffleIronJumpsAndLeavesAWafer()
        {
            const string board = "34234|43423|1211W";
            var field = Start(Make(board));

            Assert.True(Swap(field, 0, 2, 1, 2).IsMove);

            Assert.Equal('w', Char(field.Matrix[4, 2]));
            Assert.Single(field.Matrix.Objects.OfType<PlayObjectWaffleIron>());
        }

        [Fact]
        public void LevelIsWonWhenTargetsAreMetAndItsMovesLeftGoOffAsMegaBooms()
        {
            // The colour 1 on an increment cell starts with its increment and is collected as two.
            var level = Make(Simple, "1:4", 2);
            level.GetCell(new Vector2i(0, 2)).Increment = 1;
            var field = Start(level);

            Swap(field, 3, 2, 2, 2);

            Assert.True(field.Statistics.IsTargetsComplete);
            Assert.Equal(4, field.Statistics.Collected[1]);
            Assert.Equal(1, field.Statistics.MovesLeft);
            var booms = field.ApplyMegaBoom();
            Assert.Single(booms.FieldChanges.SelectMany(c => c.CurveAdded.Keys).OfType<PlayObjectMegaBoom>());
            Assert.True(booms.HasAnimation(PlayFieldAnimation.AnimationType.MegaBoom));
        }

        [Fact]
        public void LevelIsLostWhenMovesRunOut()
        {
            var field = Start(Make(Simple, "1:3", 1));

            Assert.True(Swap(field, 1, 1, 1, 0).IsMove);

            Assert.False(field.Statistics.IsTargetsComplete);
            Assert.Equal(0, field.Statistics.MovesLeft);
        }

        [Fact]
        public void StartBoostsAddMovesAndPutTheirObjects()
        {
            var field = new PlayField(Make("123412|234123|341234|412341|123412|234123"));

            field.ApplyStartBoosts(new[] { 42, 43, 44, 45 }.Select(i => Data.Value.Items[i]).ToList());
            field.ApplyStart();

            var types = field.Matrix.Objects.Select(i => i.Type).ToList();
            Assert.Equal(1, types.Count(i => i == LevelElementType.SuperFruit));
            Assert.Equal(3, types.Count(i => i == LevelElementType.TurboSplinter));
            Assert.Equal(1, types.Count(i => i == LevelElementType.MegaBoom));
            Assert.Equal(13, field.Statistics.MovesLeft);
        }

        [Fact]
        public void RandomCellsAreFilledEvenWhenNoTryAvoidsALine()
        {
            var field = new PlayField(Make("???|???|???", reserve: false, refill: 1));

            Assert.Equal(9, field.Matrix.Objects.Count());
        }

        [Fact]
        public void BoardWithNoMoveIsShuffledFromWhereEachObjectStands()
        {
            var field = new PlayField(Make("232|331|211", reserve: false));
            Assert.Null(field.GetCandidate());
            var before = field.Matrix.Objects.ToDictionary(i => i, i => i.Position);

            var sequence = field.ApplyStart();

            Assert.NotNull(field.GetCandidate());
            var shifted = sequence.FieldChanges.Single().Shifted;
            Assert.Equal(9, shifted.Count);
            Assert.All(shifted, i => Assert.Equal(before[i.Key], i.Value.First()));
            Assert.All(shifted, i => Assert.Equal(i.Key.Position, i.Value.Last()));
        }
    }
}
