namespace CyvoVia.Gourmania.Model.Static.Levels.Elements
{
    /// <summary>
    /// A kind of field object with its start values.
    /// </summary>
    public sealed class LevelElement
    {
        /// <summary>
        /// Id equals (int)Type for the common types. LevelElements.GetBoostType matches Boost
        /// against item ids.
        /// </summary>
        public int Id { get; internal set; }
        public LevelElementType Type { get; internal set; }
        public bool IsDirty { get; internal set; }
        public int State { get; internal set; }
        public int MaxState { get; internal set; }
        /// <summary>
        /// Start boost item that puts this element on the field (0 = none).
        /// </summary>
        internal int Boost { get; set; }
    }
}
