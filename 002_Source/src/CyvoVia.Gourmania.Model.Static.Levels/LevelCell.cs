using CyvoVia.Gourmania.Model.Static.Levels.Elements;

namespace CyvoVia.Gourmania.Model.Static.Levels
{
    /// <summary>
    /// A cell of the level's field as the design sets it.
    /// </summary>
    public sealed class LevelCell
    {
        public bool IsEmpty { get; internal set; }
        /// <summary>
        /// The start object is chosen by <see cref="Level.GetElement"/>.
        /// </summary>
        public bool IsRandomGenerate
        {
            // Object, not Element, decides this: a null Object means a random start object.
            get { return Object == null; }
        }
        /// <summary>
        /// The element id given by the data for the start object, <c>null</c> for a random one.
        /// </summary>
        public object Object { get; internal set; }
        public LevelElement Element { get; internal set; }
        public bool IsFrozen { get; internal set; }
        public int Increment { get; internal set; }
        public bool IsObjectGenerator { get; internal set; }
        public bool IsDirtGenerator { get; internal set; }
    }
}
