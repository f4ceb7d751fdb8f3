using System;
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Core;
using CyvoVia.Core.Math;
using CyvoVia.Gourmania.Model.Static.Episodes;
using CyvoVia.Gourmania.Model.Static.Fairs;
using CyvoVia.Gourmania.Model.Static.Levels.Elements;

namespace CyvoVia.Gourmania.Model.Static.Levels
{
    /// <summary>
    /// A level as the design sets it.
    /// </summary>
    public sealed class Level
    {
        /// <summary>
        /// Largest field. The tutorial masks are all this size.
        /// </summary>
        public static readonly Vector2i MaxSize = new Vector2i(9, 9);

        /// <summary>
        /// Score of one percent of the targets (PlayFieldStatistics.Score).
        /// </summary>
        internal const int ScorePerPercent = 800;

        private LevelCell[,] mCells;

        public int Id { get; internal set; }
        /// <summary>
        /// Number shown to the player: the id, or the place inside a fair.
        /// </summary>
        public int ViewId { get; internal set; }
        public LevelType Type { get; internal set; }
        public int Moves { get; internal set; }
        public bool IsMouse { get; internal set; }
        public LevelTargets Targets { get; internal set; }
        public Episode Episode { get; internal set; }
        public Fair Fair { get; internal set; }
        public FairLevel FairLevel { get; internal set; }
        /// <summary>
        /// Elements the level generates at random, with their weights.
        /// </summary>
        internal IDictionary<LevelElement, float> Random { get; set; }
        /// <summary>
        /// Most objects of an element type on the field at once (0 or absent = no limit).
        /// </summary>
        internal IDictionary<int, int> Limits { get; set; }

        /// <summary>
        /// Write-only. Size, Back and GetCell fail until it is set.
        /// </summary>
        internal LevelCell[,] Cells
        {
            set { mCells = value; }
        }

        public Vector2i Size
        {
            // x is the first array dimension, y the second.
            get { return new Vector2i(mCells.GetLength(0), mCells.GetLength(1)); }
        }

        /// <summary>
        /// Where the field has a cell, by [x, y].
        /// </summary>
        public bool[,] Back
        {
            get { return mCells.Select(c => !c.IsEmpty); }
        }

        public LevelCell GetCell(Vector2i pPosition)
        {
            return mCells[pPosition.x, pPosition.y];
        }

        /// <summary>
        /// Picks an element to generate.
        /// </summary>
        /// <param name="pExclude">Element ids not to pick, may be <c>null</c>.</param>
        /// <param name="pCount">Count of objects of a type (<c>(int)LevelElementType</c>) on the field.</param>
        /// <returns>The element id, 0 when none can be generated.</returns>
        public int GetElement(ISet<int> pExclude, Func<int, int> pCount)
        {
            // Random and Limits must be set, and pExclude may be null. An element is left out when
            // its id is excluded or its type has reached its limit.
            var lCandidates = Random.Where(i => (pExclude == null || !pExclude.Contains(i.Key.Id)) && !IsLimitReached(i.Key.Type, pCount)).ToList();
            if (lCandidates.Count == 0)
            {
                // 0 means none, so no element may use id 0.
                return 0;
            }
            // A pick weighted by the values in Random.
            return lCandidates.GetElement(i => i.Value).Key.Id;
        }

        private bool IsLimitReached(LevelElementType pType, Func<int, int> pCount)
        {
            int lLimit;
            // Limit 3 with 3 on the field is reached. A limit of 0, or no entry, is never reached.
            return Limits.TryGetValue((int)pType, out lLimit) && lLimit > 0 && pCount((int)pType) >= lLimit;
        }

        /// <summary>
        /// Stars (0-3) for a score: one for each star percent the score reaches.
        /// </summary>
        public int GetStars(int pScore)
        {
            // Each star is checked on its own, so the order of Stars does not matter. {30, 60, 90}
            // needs 24000, 48000 and 72000, and 50000 gives 2.
            return Targets.Stars.Count(i => pScore >= i * ScorePerPercent);
        }
    }
}
