using System.Collections.Generic;

namespace CyvoVia.Gourmania.Model.Static.Levels.Elements
{
    /// <summary>
    /// The elements of the static data, by id. Filled by <see cref="StaticData.Load"/>.
    /// </summary>
    public static class LevelElements
    {
        /// <summary>
        /// Empty until Set: GetElement then returns null and GetBoostType throws.
        /// </summary>
        private static IDictionary<int, LevelElement> mAll = new Dictionary<int, LevelElement>();

        internal static void Set(IDictionary<int, LevelElement> pAll)
        {
            // Replaces the whole table at once.
            mAll = pAll;
        }

        /// <returns>The element or <c>null</c> when there is none with that id.</returns>
        public static LevelElement GetElement(int pId)
        {
            LevelElement lElement;
            return mAll.TryGetValue(pId, out lElement) ? lElement : null;
        }

        /// <summary>
        /// Type of the field object that a start boost item puts on the field.
        /// </summary>
        public static LevelElementType GetBoostType(int pItem)
        {
            // Returns the first match in dictionary order. Boost 0 marks no boost, so passing 0
            // matches an element without one.
            foreach (LevelElement lElement in mAll.Values)
            {
                if (lElement.Boost == pItem)
                {
                    return lElement.Type;
                }
            }
            throw new KeyNotFoundException("No element for boost " + pItem);
        }
    }
}
