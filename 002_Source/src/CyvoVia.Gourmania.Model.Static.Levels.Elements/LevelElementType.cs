namespace CyvoVia.Gourmania.Model.Static.Levels.Elements
{
    /// <summary>
    /// Type of a field object. The value is the prefab and sprite id; an element of a common type has the same id.
    /// </summary>
    public enum LevelElementType
    {
        /// <summary>
        /// Numbering starts at 1 and follows declaration order. IsCommon and IsSingleDropDown
        /// compare ranges, and inserting a member shifts every later id.
        /// </summary>
        Common1 = 1,
        Common2,
        Common3,
        Common4,
        Common5,
        Common6,
        DropDown1,
        DropDown2,
        DropDown3,
        Cat,
        Wafer,
        Milk,
        Egg,
        Mixer,
        WaffleIron,
        Mouse,
        SuperFruit,
        TurboSplinter,
        Oven,
        MegaBoom,
        Ice,
        Boost
    }
}
