using System.Collections.Generic;

namespace CyvoVia.Gourmania.Model.Static.Fairs
{
    /// <summary>
    /// A fair: a chain of levels apart from the main map.
    /// </summary>
    public sealed class Fair
    {
        public int Id { get; internal set; }
        /// <summary>
        /// The fair's levels by place, 1 to N.
        /// </summary>
        public IDictionary<int, FairLevel> Levels { get; internal set; }

        public FairLevel LastLevel
        {
            // Place N is the last only while places run 1 to N without gaps. An empty Levels
            // throws.
            get { return Levels[Levels.Count]; }
        }
    }
}
