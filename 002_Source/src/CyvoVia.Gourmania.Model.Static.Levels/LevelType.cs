namespace CyvoVia.Gourmania.Model.Static.Levels
{
    public enum LevelType
    {
        /// <summary>
        /// Value 0, the default of an unset LevelType.
        /// </summary>
        Normal,
        /// <summary>
        /// The fox boss: objects of the target types hurt it, <see cref="LevelTargets.BossNeedCount"/> of them win.
        /// </summary>
        Boss,
        /// <summary>
        /// The level's collection objects are drawn as its recipe.
        /// </summary>
        Collection
    }
}
