using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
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

        /// <summary>
        /// The leading space is the column of holes; the eggs go on row 0 only, and the lower rows
        /// are padded with the same number of no-cells.
        /// </summary>
        private const string Reserve = " aaba";
        /// <summary>
        /// Each char's index here matches KindTypes. The first four also have a shipped element id
        /// in KindIds, and the rest are built from their type alone.
        /// </summary>
        private const string Kinds = "wSTMOXW";
        private static readonly LevelElementType[] KindTypes =
        {
            LevelElementType.Wafer, LevelElementType.SuperFruit, LevelElementType.TurboSplinter, LevelElementType.MegaBoom,
            LevelElementType.Oven, LevelElementType.Mixer, LevelElementType.WaffleIron
        };
        private static readonly int[] KindIds = { 21, 17, 18, 20 };

        private static LevelElement Element(char pC)
        {
            // The chars '1' to '6' map to the shipped elements 1 to 6.
            if (pC >= '1' && pC <= '6') return LevelElements.GetElement(pC - '0');
            if (pC == 'd') return new LevelElement { Id = 1, Type = LevelElementType.Common1, IsDirty = true };
            // Egg states run 0 to 2 for a, b and c, with 3 states in all.
            if (pC >= 'a' && pC <= 'c') return new LevelElement { Type = LevelElementType.Egg, State = pC - 'a', MaxState = 3 };
            var lI = Kinds.IndexOf(pC);
            return lI < KindIds.Length ? LevelElements.GetElement(KindIds[lI]) : new LevelElement { Type = KindTypes[lI] };
        }

        private static Level Make(string pBoard, string pTargets = "5:9", int pMoves = 10, bool pReserve = true, int pRefill = 0)
        {
            var lData = Data.Value;
            var lRows = pBoard.Split('|').Select((r, y) => pReserve ? r + (y == 0 ? Reserve : new string(' ', Reserve.Length)) : r).ToArray();
            // Cells are indexed [x, y], and the width comes from row 0, so every row must be as
            // long as the first.
            var lCells = new LevelCell[lRows[0].Length, lRows.Length];
            for (var y = 0; y < lRows.Length; y++)
                for (var x = 0; x < lRows[y].Length; x++)
                {
                    var lC = lRows[y][x];
                    // A space makes no cell, a '?' makes a cell with no object that the field
                    // fills at random, and any other char makes a cell holding that object.
                    lCells[x, y] = lC == ' ' ? new LevelCell { IsEmpty = true } : lC == '?' ? new LevelCell() : new LevelCell { Object = lC, Element = Element(lC) };
                }
            return new Level
            {
                Cells = lCells,
                Moves = pMoves,
                Random = pRefill > 0 ? new Dictionary<LevelElement, float> { { LevelElements.GetElement(pRefill), 1f } } : new Dictionary<LevelElement, float>(),
                Limits = new Dictionary<int, int>(),
                Targets = new LevelTargets
                {
                    NeedObjects = pTargets.Split(' ').Select(t => t.Split(':')).ToDictionary(t => int.Parse(t[0]), t => int.Parse(t[1])),
                    Stars = new List<int> { 30, 60, 90 },
                    CollectionObjects = new HashSet<int>()
                }
            };
        }

        // As LevelPresenter.OnCreate/OnPlay: the field, then its start sequence.
        private static PlayField Start(Level pLevel)
        {
            var lField = new PlayField(pLevel);
            lField.ApplyStart();
            return lField;
        }

        private static PlayFieldChangeSequence Swap(PlayField pField, int pAx, int pAy, int pBx, int pBy)
        {
            return pField.ApplySwap(pField.Matrix[pAx, pAy], pField.Matrix[pBx, pBy]);
        }

        private static char Char(PlayObject pO)
        {
            if (pO == null) return '_';
            // Common colours read back as the digit of their enum value, so Element and Char must
            // keep the same numbering.
            if (pO.Type.IsCommon()) return pO.IsDirty ? 'd' : (char)('0' + (int)pO.Type);
            if (pO.Type == LevelElementType.Egg) return (char)('a' + pO.State);
            return Kinds[Array.IndexOf(KindTypes, pO.Type)];
        }

        private static string Board(PlayField pField, string pLike)
        {
            var lRows = pLike.Split('|');
            // Only the shape of pLike is read back, so the reserve columns right of it are never
            // compared.
            return string.Join("|", lRows.Select((r, y) => new string(Enumerable.Range(0, r.Length)
                .Select(x => pField.Matrix.GetCell(x, y) == null ? ' ' : Char(pField.Matrix[x, y])).ToArray())));
        }

        private static int Increments(PlayField pField)
        {
            return pField.Matrix.Objects.Sum(i => i.Increment);
        }

        private const string Simple = "23234|32324|11215|23453";

        [Fact]
        public void SwapThatMakesALineRemovesItAndTheColumnsFallAndRefill()
        {
            var lLevel = Make(Simple, "1:10", pRefill: 5);
            // Column 0 alone has a generator, so only its gap is refilled, with colour 5.
            lLevel.GetCell(new Vector2i(0, 0)).IsObjectGenerator = true;
            var lField = Start(lLevel);

            var lSequence = Swap(lField, 3, 2, 2, 2);

            Assert.True(lSequence.IsMove);
            // Swapping (3,2) with (2,2) turns row 2 into 11125. The three 1s go, and columns 0 to
            // 2 drop by one. Only column 0 refills, giving 5__34 on top.
            Assert.Equal("5__34|23224|32325|23453", Board(lField, Simple));
            Assert.Equal(9, lField.Statistics.MovesLeft);
            Assert.Equal(3, lField.Statistics.Collected[1]);
            // 3 collected of the 10 needed is 30 percent, which reaches the first star threshold
            // of 30.
            Assert.Equal(30, lField.Statistics.Percent);
            Assert.Equal(24000, lField.Statistics.Score);
            Assert.Equal(1, lField.Statistics.Stars);
        }

        [Fact]
        public void SwapThatMakesNothingIsRefused()
        {
            var lField = Start(Make(Simple));

            var lSequence = Swap(lField, 0, 0, 1, 0);

            Assert.False(lSequence.IsMove);
            Assert.Equal(2, lSequence.FieldChanges.Count);
            Assert.Equal(Simple, Board(lField, Simple));
            Assert.Equal(10, lField.Statistics.MovesLeft);
            // Cells that aren't neighbours give an empty sequence and cost no move.
            Assert.True(Swap(lField, 0, 0, 2, 0).IsEmpty);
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
        public void CombinationsAndSpecialObjectsDoTheirEffect(string pBoard, int pAx, int pAy, int pBx, int pBy, string pTargets, string pAfter, int pIncrements, int pCollected)
        {
            var lField = Start(Make(pBoard, pTargets));

            Assert.True(Swap(lField, pAx, pAy, pBx, pBy).IsMove);

            Assert.Equal(pAfter, Board(lField, pAfter));
            Assert.Equal(pIncrements, Increments(lField));
            Assert.Equal(pCollected, lField.Statistics.CollectedObjects);
        }

        [Fact]
        public void LineTouchingALineOfFiveMakesNoCross()
        {
            // Lines already on the board go at the start: five in row 0, three in column 2 and three in row 2.
            var lField = new PlayField(Make("2311111|3212323|1113232|2322323"));

            var lTypes = lField.ApplyStart().FieldChanges.SelectMany(c => c.Destroyed.Values).Distinct().OrderBy(i => i);

            Assert.Equal(new[] { CombinationType.Unknown, CombinationType.Match3, CombinationType.Match5 }, lTypes);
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
        public void BoostsDoTheirEffectWithoutAMove(string pBoard, int pItem, int pX, int pY, string pTargets, string pAfter, int pIncrements, int pCollected)
        {
            var lField = Start(Make(pBoard, pTargets));
            var lBoost = PlayBoostFactory.Create(Data.Value.Items[pItem]);
            lBoost.Field = lField;
            // A global boost acts on the whole board, so -1, -1 means no position is set.
            if (!lBoost.IsGlobal) lBoost.ChangePosition(new Vector2i(pX, pY));

            Assert.False(lField.ApplyBoost(lBoost).IsEmpty);

            Assert.Equal(pAfter, Board(lField, pAfter));
            Assert.Equal(pIncrements, Increments(lField));
            Assert.Equal(pCollected, lField.Statistics.CollectedObjects);
            // A boost never spends a move, so all 10 moves are left.
            Assert.Equal(10, lField.Statistics.MovesLeft);
        }

        [Fact]
        public void WaffleIronJumpsAndLeavesAWafer()
        {
            const string lBoard = "34234|43423|1211W";
            var lField = Start(Make(lBoard));

            // The swap makes row 2 read 2111W, a line of three 1s next to the waffle iron.
            Assert.True(Swap(lField, 0, 2, 1, 2).IsMove);

            Assert.Equal('w', Char(lField.Matrix[4, 2]));
            Assert.Single(lField.Matrix.Objects.OfType<PlayObjectWaffleIron>());
        }

        [Fact]
        public void LevelIsWonWhenTargetsAreMetAndItsMovesLeftGoOffAsMegaBooms()
        {
            // The colour 1 on an increment cell starts with its increment and is collected as two.
            var lLevel = Make(Simple, "1:4", 2);
            // The cell's increment of 1 makes its colour 1 count twice: 3 objects collected as 4,
            // which meets "1:4".
            lLevel.GetCell(new Vector2i(0, 2)).Increment = 1;
            var lField = Start(lLevel);

            Swap(lField, 3, 2, 2, 2);

            Assert.True(lField.Statistics.IsTargetsComplete);
            Assert.Equal(4, lField.Statistics.Collected[1]);
            Assert.Equal(1, lField.Statistics.MovesLeft);
            // After the win, the one move left goes off as a single mega boom.
            var lBooms = lField.ApplyMegaBoom();
            Assert.Single(lBooms.FieldChanges.SelectMany(c => c.CurveAdded.Keys).OfType<PlayObjectMegaBoom>());
            Assert.True(lBooms.HasAnimation(PlayFieldAnimation.AnimationType.MegaBoom));
            // the object the boom replaced is gone from the field, and so is the boom once it went off
            var lReplaced = lBooms.FieldChanges.SelectMany(c => c.Destroyed).Single(i => i.Value == CombinationType.Changed).Key;
            Assert.True(lReplaced.IsDestroyed);
            Assert.DoesNotContain(lReplaced, lField.Matrix.Objects);
            Assert.Empty(lField.Matrix.Objects.OfType<PlayObjectMegaBoom>());
        }

        [Fact]
        public void LevelIsLostWhenMovesRunOut()
        {
            var lField = Start(Make(Simple, "1:3", 1));

            // This swap makes a line of 2s, so the single move is spent without touching the
            // colour-1 target.
            Assert.True(Swap(lField, 1, 1, 1, 0).IsMove);

            Assert.False(lField.Statistics.IsTargetsComplete);
            Assert.Equal(0, lField.Statistics.MovesLeft);
        }

        [Fact]
        public void StartBoostsAddMovesAndPutTheirObjects()
        {
            var lField = new PlayField(Make("123412|234123|341234|412341|123412|234123"));

            // The start boosts are applied before the start sequence. The 13 moves left are the
            // board's 10 plus 3 from these boosts.
            lField.ApplyStartBoosts(new[] { 42, 43, 44, 45 }.Select(i => Data.Value.Items[i]).ToList());
            lField.ApplyStart();

            var lTypes = lField.Matrix.Objects.Select(i => i.Type).ToList();
            Assert.Equal(1, lTypes.Count(i => i == LevelElementType.SuperFruit));
            Assert.Equal(3, lTypes.Count(i => i == LevelElementType.TurboSplinter));
            Assert.Equal(1, lTypes.Count(i => i == LevelElementType.MegaBoom));
            Assert.Equal(13, lField.Statistics.MovesLeft);
        }

        [Fact]
        public void RandomCellsAreFilledEvenWhenNoTryAvoidsALine()
        {
            // With colour 1 the only refill, every fill makes a line, yet all 9 cells must still
            // get an object.
            var lField = new PlayField(Make("???|???|???", pReserve: false, pRefill: 1));

            Assert.Equal(9, lField.Matrix.Objects.Count());
        }

        [Fact]
        public void BoardWithNoMoveIsShuffledFromWhereEachObjectStands()
        {
            // Without the reserve strip this board has no move at all.
            var lField = new PlayField(Make("232|331|211", pReserve: false));
            Assert.Null(lField.GetCandidate());
            var lBefore = lField.Matrix.Objects.ToDictionary(i => i, i => i.Position);

            var lSequence = lField.ApplyStart();

            Assert.NotNull(lField.GetCandidate());
            var lShifted = lSequence.FieldChanges.Single().Shifted;
            Assert.Equal(9, lShifted.Count);
            // Each shifted path starts where the object stood before the start and ends where it
            // stands now.
            Assert.All(lShifted, i => Assert.Equal(lBefore[i.Key], i.Value.First()));
            Assert.All(lShifted, i => Assert.Equal(i.Key.Position, i.Value.Last()));
        }

        [Fact]
        public void BoardWhereNoMoveCanBeMadeIsShuffledOnceAndTheStartEnds()
        {
            // No swap on a 2 by 2 board of two colours can make three, so the start may shuffle
            // only once.
            var lField = new PlayField(Make("12|21", pReserve: false));

            // The start runs off the test thread, so a start that never ends fails at the 20 s
            // limit instead of hanging the run.
            var lStart = Task.Run(() => lField.ApplyStart());

            Assert.True(lStart.Wait(TimeSpan.FromSeconds(20)), "the start shuffles forever");
            Assert.Single(lStart.Result.FieldChanges);
            Assert.Null(lField.GetCandidate());
        }

        [Fact]
        public void MergedChangesKeepTheAnimationsOfTheSameCell()
        {
            var lFirst = new PlayFieldChange();
            var lSecond = new PlayFieldChange();
            lFirst.Animate(new PlayFieldAnimation { Position = new Vector2i(1, 1), Type = PlayFieldAnimation.AnimationType.MatchCross });
            lSecond.Animate(new PlayFieldAnimation { Position = new Vector2i(1, 1), Type = PlayFieldAnimation.AnimationType.MegaBoom });

            // Merging keeps both animations of a cell in order rather than letting the second
            // replace the first.
            lFirst.Merge(lSecond);

            Assert.Equal(new[] { PlayFieldAnimation.AnimationType.MatchCross, PlayFieldAnimation.AnimationType.MegaBoom },
                lFirst.Animations[new Vector2i(1, 1)].Select(i => i.Type));
        }
    }
}
