using CyvoVia.Gourmania.Model.Static.Items;

namespace CyvoVia.Gourmania.Model.Static.Episodes
{
    /// <summary>
    /// A group of main levels on the map, opened by time, by friends' help or for a price.
    /// </summary>
    public sealed class Episode
    {
        /// <summary>
        /// The episode's own id. Level below is the id of its first level, not this one.
        /// </summary>
        public int Id { get; internal set; }
        /// <summary>
        /// Id of the episode's first level.
        /// </summary>
        public int Level { get; internal set; }
        /// <summary>
        /// Friends' helps that open the episode.
        /// </summary>
        public int Friends { get; internal set; }
        /// <summary>
        /// Seconds to wait until the episode opens.
        /// </summary>
        public long Time { get; internal set; }
        /// <summary>
        /// Price to open the episode at once, without friends' help.
        /// </summary>
        public ItemPrice Price { get; internal set; }
    }
}
