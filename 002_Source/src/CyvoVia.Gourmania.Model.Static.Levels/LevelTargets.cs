using System.Collections.Generic;
using CyvoVia.Gourmania.Model.Static.Levels.Elements;

namespace CyvoVia.Gourmania.Model.Static.Levels
{
    /// <summary>
    /// What a level asks for: objects to collect and the percents that give the stars.
    /// </summary>
    public sealed class LevelTargets
    {
        /// <summary>
        /// Count to collect by <c>(int)LevelElementType</c>; on a boss level the types that hurt the boss.
        /// </summary>
        public IDictionary<int, int> NeedObjects { get; internal set; }
        /// <summary>
        /// Target total on a boss level, used instead of the sum of NeedObjects.
        /// </summary>
        public int BossNeedCount { get; internal set; }
        /// <summary>
        /// Percents of the targets for one, two and three stars.
        /// </summary>
        public IList<int> Stars { get; internal set; }
        /// <summary>
        /// Must be set before IsCollectionObject is called.
        /// </summary>
        internal ICollection<int> CollectionObjects { get; set; }

        public bool IsSingleDropDown
        {
            get
            {
                // True only for exactly one target that is DropDown1, DropDown2 or DropDown3 (7 to
                // 9).
                if (NeedObjects.Count != 1)
                {
                    return false;
                }
                // The loop only fetches the single key.
                foreach (int lType in NeedObjects.Keys)
                {
                    return lType >= (int)LevelElementType.DropDown1 && lType <= (int)LevelElementType.DropDown3;
                }
                return false;
            }
        }

        public bool IsNeedObject(LevelElementType pType)
        {
            return NeedObjects.ContainsKey((int)pType);
        }

        public bool IsCollectionObject(LevelElementType pType)
        {
            return CollectionObjects.Contains((int)pType);
        }
    }
}
