/*
 * Defines the fixed list of tutorial steps, each keyed by level number and part, with the cell
 * mask, boost or position that step carries. It also provides a check that limits where certain
 * boosts may be placed on tutorial levels. The static constructor fills Steps once, in order, and
 * links steps of the same level through Previous. The sentinel steps Win and Enter stand in as
 * Previous for part-0 steps. Masks come from TutorialLevelMask getters, and each getter builds a
 * fresh LevelMask of Level.MaxSize with a handful of cells marked. IsValidGenerateBoost scans
 * Steps to decide whether a boost position is allowed.
 */
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Core.Math;
using CyvoVia.Gourmania.Model.Static.Levels;

namespace CyvoVia.Gourmania.Model.Static.Tutorials
{
    internal static class Tutorial
    {
        /// <summary>
        /// Filled only by the static constructor, in ascending level order, and scanned linearly by
        /// lookups such as IsValidGenerateBoost; one level can appear several times with different
        /// parts.
        /// </summary>
        internal static readonly IList<TutorialStep> Steps = new List<TutorialStep>();
        /// <summary>
        /// Sentinel built with the parameterless constructor: Level and Part are 0, Type is its
        /// default value, and Mask and Previous are null.
        /// </summary>
        internal static readonly TutorialStep Any = new TutorialStep();
        /// <summary>
        /// Sentinel set as Previous of the level 3 part 0 Bank step; TutorialStep does not override
        /// equality, so it matches only itself by reference.
        /// </summary>
        internal static readonly TutorialStep Win = new TutorialStep();
        /// <summary>
        /// Sentinel set as Previous of each BoostEnter step, which are the part 0 steps of levels
        /// 23, 27 and 34.
        /// </summary>
        internal static readonly TutorialStep Enter = new TutorialStep();

        /// <summary>
        /// Runs once, before Tutorial is first used; the order of the Add calls becomes the order
        /// of Steps.
        /// </summary>
        static Tutorial()
        {
            // Holds the most recently added step, so the next step of the same level can link back
            // to it through Previous.
            TutorialStep step = null;
            /* 1 - 1 */
            Steps.Add(step = new TutorialStep(1, 1, TutorialStepType.Field) { Mask = TutorialLevelMask.Tutor_1_1 });
            // The object initializer reads step before the assignment to step completes, so
            // Previous here is the 1-1 step and not the new one; the same pattern links 13-1
            // through 13-3, 28-1 to 28-2, 56-1 to 56-2 and 102-1 to 102-2.
            Steps.Add(step = new TutorialStep(1, 2, TutorialStepType.Field) { Mask = TutorialLevelMask.Tutor_1_2, Previous = step });
            /* 2 - 1 */
            Steps.Add(step = new TutorialStep(2, 1, TutorialStepType.Targets) { Mask = TutorialLevelMask.Tutor_2_1 });
            /* 3 - 0 */
            Steps.Add(step = new TutorialStep(3, 0, TutorialStepType.Bank) { Previous = Win });
            /* 6 - 1 */
            Steps.Add(step = new TutorialStep(6, 1, TutorialStepType.Boost) { Boost = 40, Position = new Vector2i(6, 3) });
            /* 10 - 1 */
            Steps.Add(step = new TutorialStep(10, 1, TutorialStepType.Boost) { Boost = 41, Position = new Vector2i(0, 2) });
            /* 11 - 1 */
            Steps.Add(step = new TutorialStep(11, 1, TutorialStepType.Targets) { Mask = TutorialLevelMask.Tutor_11_1 });
            /* 13 - 1 */
            Steps.Add(step = new TutorialStep(13, 1, TutorialStepType.Field) { Mask = TutorialLevelMask.Tutor_13_1 });
            Steps.Add(step = new TutorialStep(13, 2, TutorialStepType.Field) { Mask = TutorialLevelMask.Tutor_13_2, Previous = step });
            // The chain has three links: 13-3 points to 13-2, 13-2 points to 13-1, and 13-1 has no
            // Previous.
            Steps.Add(step = new TutorialStep(13, 3, TutorialStepType.Field) { Mask = TutorialLevelMask.Tutor_13_3, Previous = step });
            /* 14 - 1 */
            Steps.Add(step = new TutorialStep(14, 1, TutorialStepType.BoostUse) { Boost = 40, Position = new Vector2i(4, 2) });
            /* 15 - 1 */
            Steps.Add(step = new TutorialStep(15, 1, TutorialStepType.Boost) { Boost = 35 });
            /* 19 - 1 */
            Steps.Add(step = new TutorialStep(19, 1, TutorialStepType.Boost) { Boost = 34, Position = new Vector2i(1, 1) });
            /* 23 - 0 */
            Steps.Add(step = new TutorialStep(23, 0, TutorialStepType.BoostEnter) { Boost = 42, Previous = Enter });
            /* 23 - 1 */
            Steps.Add(step = new TutorialStep(23, 1, TutorialStepType.BoostObject) { Boost = 42 });
            /* 27 - 0 */
            Steps.Add(step = new TutorialStep(27, 0, TutorialStepType.BoostEnter) { Boost = 45, Previous = Enter });
            /* 27 - 1 */
            Steps.Add(step = new TutorialStep(27, 1, TutorialStepType.BoostObject) { Boost = 45 });
            /* 28 - 1 */
            Steps.Add(step = new TutorialStep(28, 1, TutorialStepType.Field) { Mask = TutorialLevelMask.Tutor_28_1 });
            Steps.Add(step = new TutorialStep(28, 2, TutorialStepType.Field) { Mask = TutorialLevelMask.Tutor_28_2, Previous = step });
            /* 29 - 1 */
            Steps.Add(step = new TutorialStep(29, 1, TutorialStepType.Boost) { Boost = 47 });
            /* 31 - 1 */
            Steps.Add(step = new TutorialStep(31, 1, TutorialStepType.Field) { Mask = TutorialLevelMask.Tutor_31_1 });
            /* 34 - 0 */
            Steps.Add(step = new TutorialStep(34, 0, TutorialStepType.BoostEnter) { Boost = 44, Previous = Enter });
            /* 34 - 1 */
            Steps.Add(step = new TutorialStep(34, 1, TutorialStepType.BoostObject) { Boost = 44 });
            /* 41 - 1 */
            Steps.Add(step = new TutorialStep(41, 1, TutorialStepType.Field) { Mask = TutorialLevelMask.Tutor_41_1 });
            /* 56 - 1 */
            Steps.Add(step = new TutorialStep(56, 1, TutorialStepType.Field) { Mask = TutorialLevelMask.Tutor_56_1 });
            Steps.Add(step = new TutorialStep(56, 2, TutorialStepType.Field) { Mask = TutorialLevelMask.Tutor_56_2, Previous = step });
            /* 71 - 1 */
            Steps.Add(step = new TutorialStep(71, 1, TutorialStepType.Field) { Mask = TutorialLevelMask.Tutor_71_1 });
            /* 73 - 1 */
            Steps.Add(step = new TutorialStep(73, 1, TutorialStepType.Boost) { Boost = 38 });
            /* 102 - 1 */
            Steps.Add(step = new TutorialStep(102, 1, TutorialStepType.Field) { Mask = TutorialLevelMask.Tutor_102_1 });
            // Previous can point to a step of another type: this Boost step follows the Field step
            // 102-1.
            Steps.Add(step = new TutorialStep(102, 2, TutorialStepType.Boost) { Boost = 46, Previous = step });
            /* 116 - 1 */
            Steps.Add(step = new TutorialStep(116, 1, TutorialStepType.Field));
            /* 131 - 1 */
            Steps.Add(step = new TutorialStep(131, 1, TutorialStepType.Field) { Mask = TutorialLevelMask.Tutor_131_1 });
            /* 161 - 1 */
            Steps.Add(step = new TutorialStep(161, 1, TutorialStepType.Field) { Mask = TutorialLevelMask.Tutor_161_1 });
            /* 164 - 1 */
            Steps.Add(step = new TutorialStep(164, 1, TutorialStepType.Field) { Mask = TutorialLevelMask.Tutor_164_1 });
            /* 191 - 1 */
            Steps.Add(step = new TutorialStep(191, 1, TutorialStepType.Field) { Mask = TutorialLevelMask.Tutor_191_1 });
        }

        /// <summary>
        /// Returns true unless pLevel has a BoostObject step for pBoost. On such levels boost 45
        /// needs x above 4, boost 44 needs x below 5, and any other boost passes. Example: level 27
        /// pairs with 45, so x 3 gives false and x 5 gives true; level 34 pairs with 44, so x 4
        /// gives true and x 5 gives false.
        /// </summary>
        public static bool IsValidGenerateBoost(int pLevel, int pBoost, Vector2i pPosition)
        {
            // Only BoostObject steps count here, so a Boost or BoostEnter step for the same boost
            // on that level does not restrict placement.
            var has = Steps.Any(i => i.Level == pLevel && i.Type == TutorialStepType.BoostObject && i.Boost == pBoost);
            if (!has) return true;
            // Level 23's BoostObject step uses boost 42, which falls to the default case and
            // passes at any position.
            switch (pBoost)
            {
                case 45: return pPosition.x > 4;
                case 44: return pPosition.x < 5;
                default: return true;
            }
        }
    }
    /// <summary>
    /// Each getter returns a new LevelMask sized by Level.MaxSize, so changing a returned mask
    /// never affects another step's mask or a later read of the same property.
    /// </summary>
    internal static class TutorialLevelMask
    {
        /* 1 - 1 */
        public static LevelMask Tutor_1_1 {
            get {
                var m = new LevelMask(Level.MaxSize);
                // Marks a block with first index 2 to 4 and second index 3 to 4, six cells in all.
                m[2, 3] = m[3, 3] = m[4, 3] = true;
                m[2, 4] = m[3, 4] = m[4, 4] = true;
                return m;
            }
        }
        /* 1 - 2 */
        public static LevelMask Tutor_1_2 {
            get {
                var m = new LevelMask(Level.MaxSize);
                // Four cells with first index 6 and second index 2 through 5.
                m[6, 2] = m[6, 3] = m[6, 4] = m[6, 5] = true;
                return m;
            }
        }
        /* 2 - 1 */
        public static LevelMask Tutor_2_1 {
            get {
                var m = new LevelMask(Level.MaxSize);
                // Block with first index 2 to 3 and second index 3 to 5, six cells.
                m[2, 3] = m[3, 3] = true;
                m[2, 4] = m[3, 4] = true;
                m[2, 5] = m[3, 5] = true;
                return m;
            }
        }
        /* 11 - 1 */
        public static LevelMask Tutor_11_1 {
            get {
                var m = new LevelMask(Level.MaxSize);
                m[1, 2] = m[2, 2] = m[3, 2] = true;
                m[1, 3] = m[2, 3] = m[3, 3] = true;
                return m;
            }
        }
        /* 13 - 1 */
        public static LevelMask Tutor_13_1 {
            get {
                var m = new LevelMask(Level.MaxSize);
                m[1, 3] = m[2, 3] = true;
                m[1, 4] = m[2, 4] = true;
                m[1, 5] = m[2, 5] = true;
                // Adds three separate cells to the block above, giving nine cells; [3,5] lies
                // outside the block because the block's first index covers only 1 and 2.
                m[2, 1] = m[5, 1] = m[3, 5] = true;
                return m;
            }
        }
        /* 13 - 2 */
        public static LevelMask Tutor_13_2 {
            get {
                var m = new LevelMask(Level.MaxSize);
                m[3, 3] = m[4, 3] = true;
                m[3, 4] = m[4, 4] = true;
                m[3, 5] = m[4, 5] = true;
                // One extra cell outside the block, giving seven cells.
                m[5, 1] = true;
                return m;
            }
        }
        /* 13 - 3 */
        public static LevelMask Tutor_13_3 {
            get {
                var m = new LevelMask(Level.MaxSize);
                // Four cells along second index 6 plus [3,5], five cells in all.
                m[1, 6] = m[2, 6] = m[3, 6] = m[4, 6] = true;
                m[3, 5] = true;
                return m;
            }
        }
        /* 28 - 1 */
        public static LevelMask Tutor_28_1 {
            get {
                var m = new LevelMask(Level.MaxSize);
                m[3, 2] = m[4, 2] = m[5, 2] = true;
                m[3, 3] = m[4, 3] = m[5, 3] = true;
                return m;
            }
        }
        /* 28 - 2 */
        public static LevelMask Tutor_28_2 {
            get {
                var m = new LevelMask(Level.MaxSize);
                m[4, 2] = m[4, 3] = m[4, 4] = m[4, 5] = true;
                return m;
            }
        }
        /* 31 - 1 */
        public static LevelMask Tutor_31_1
        {
            get
            {
                var m = new LevelMask(Level.MaxSize);
                // The four corners [2,2], [5,2], [2,5] and [5,5] surround a centre block with both
                // indexes 3 to 4, eight cells in all.
                m[2, 2] = m[5, 2] = true;
                m[3, 3] = m[4, 3] = true;
                m[3, 4] = m[4, 4] = true;
                m[2, 5] = m[5, 5] = true;
                return m;
            }
        }
        /* 41 - 1 */
        public static LevelMask Tutor_41_1
        {
            get
            {
                var m = new LevelMask(Level.MaxSize);
                // Marks every cell whose indexes both lie from 2 to 5 inclusive: 4 × 4 = 16 cells.
                for (var x = 2; x <= 5; x++) for (var y = 2; y <= 5; y++) m[x, y] = true;
                return m;
            }
        }
        /* 56 - 1 */
        public static LevelMask Tutor_56_1
        {
            get 
            {
                var m = new LevelMask(Level.MaxSize);
                // Irregular shape of 2 + 3 + 1 + 2 = 8 cells.
                m[4, 1] = m[5, 1] = true;
                m[3, 2] = m[4, 2] = m[5, 2] = true;
                m[5, 3] = true;
                m[3, 4] = m[4, 4] = true;
                return m;
            }
        }
        /* 56 - 2 */
        public static LevelMask Tutor_56_2
        {
            get
            {
                var m = new LevelMask(Level.MaxSize);
                m[3, 2] = m[4, 2] = true;
                // A row of four cells at second index 3 with two cells above and below it, 8 cells
                // in all.
                m[1, 3] = m[2, 3] = m[3, 3] = m[4, 3] = true;
                m[3, 4] = m[4, 4] = true;
                return m;
            }
        }
        /* 71 - 1 */
        public static LevelMask Tutor_71_1
        {
            get
            {
                var m = new LevelMask(Level.MaxSize);
                m[2, 3] = m[3, 3] = m[4, 3] = true;
                m[2, 4] = m[3, 4] = m[4, 4] = true;
                return m;
            }
        }
        /* 102 - 1 */
        public static LevelMask Tutor_102_1
        {
            get
            {
                var m = new LevelMask(Level.MaxSize);
                m[3, 3] = m[4, 3] = m[5, 3] = true;
                m[3, 4] = m[4, 4] = m[5, 4] = true;
                return m;
            }
        }
        /* 131 - 1 */
        public static LevelMask Tutor_131_1
        {
            get
            {
                var m = new LevelMask(Level.MaxSize);
                m[2, 3] = m[3, 3] = m[4, 3] = m[5, 3] = true;
                m[2, 4] = m[3, 4] = m[4, 4] = m[5, 4] = true;
                return m;
            }
        }
        /* 161 - 1 */
        public static LevelMask Tutor_161_1
        {
            get
            {
                var m = new LevelMask(Level.MaxSize);
                // Only two cells, [3,2] and [4,2].
                m[3, 2] = m[4, 2] = true;
                return m;
            }
        }
        /* 164 - 1 */
        public static LevelMask Tutor_164_1
        {
            get
            {
                var m = new LevelMask(Level.MaxSize);
                // A 3-by-3 block with first index 4 to 6 and second index 3 to 5, nine cells.
                m[4, 3] = m[5, 3] = m[6, 3] = true;
                m[4, 4] = m[5, 4] = m[6, 4] = true;
                m[4, 5] = m[5, 5] = m[6, 5] = true;
                return m;
            }
        }
        /* 191 - 1 */
        public static LevelMask Tutor_191_1
        {
            get
            {
                var m = new LevelMask(Level.MaxSize);
                // A 3-by-3 block with first index 4 to 6 and second index 2 to 4, nine cells.
                m[4, 2] = m[5, 2] = m[6, 2] = true;
                m[4, 3] = m[5, 3] = m[6, 3] = true;
                m[4, 4] = m[5, 4] = m[6, 4] = true;
                return m;
            }
        }
    }
    /// <summary>
    /// The setters are internal, so only code in this assembly, such as Tutorial's static
    /// constructor, fills in a step. Properties that no initializer sets keep their defaults: Boost
    /// 0, and Mask and Previous null.
    /// </summary>
    public sealed class TutorialStep
    {
        public TutorialStep()
        {
        }
        /// <summary>
        /// Sets only the level, part and type; Mask, Boost, Position and Previous come from object
        /// initializers.
        /// </summary>
        public TutorialStep(int pLevel, int pPart, TutorialStepType pType)
        {
            this.Type = pType;
            this.Level = pLevel;
            this.Part = pPart;
        }
        public TutorialStepType Type { get; internal set; }
        /// <summary>
        /// The step that must come before this one: the earlier part of the same level, or the Win
        /// or Enter sentinel. It is null when a step has no such link.
        /// </summary>
        public TutorialStep Previous { get; internal set; }
        public int Level { get; internal set; }
        public int Part { get; internal set; }
        public int Boost { get; internal set; }
        public LevelMask Mask { get; internal set; }
        /// <summary>
        /// Set only on some Boost and BoostUse steps; on other steps it keeps its type's default
        /// value.
        /// </summary>
        public Vector2i Position { get; internal set; }
    }
}
