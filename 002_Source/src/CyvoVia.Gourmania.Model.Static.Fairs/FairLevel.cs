using CyvoVia.Gourmania.Model.Static.Levels;

namespace CyvoVia.Gourmania.Model.Static.Fairs
{
    /// <summary>
    /// A level at its place in a fair.
    /// </summary>
    public sealed class FairLevel
    {
        /// <summary>
        /// Place in the fair, 1 to N.
        /// </summary>
        public int Id { get; internal set; }
        /// <summary>
        /// The level itself. Its Id differs from this place, which Level.ViewId shows inside a
        /// fair.
        /// </summary>
        public Level Level { get; internal set; }
        public Fair Fair { get; internal set; }
        /// <summary>
        /// On losing a later level: 0 keeps this one, 1 resets it and goes on back, 2 resets it and stops.
        /// </summary>
        public int Reset { get; internal set; }
    }
}
