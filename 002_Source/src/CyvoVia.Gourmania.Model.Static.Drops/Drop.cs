using System.Collections.Generic;
using CyvoVia.Gourmania.Model.Static.Items;

namespace CyvoVia.Gourmania.Model.Static.Drops
{
    /// <summary>
    /// A set of items given at once (daily bonus, level reward, use reward).
    /// </summary>
    public sealed class Drop
    {
        private readonly IDictionary<Item, int> mItems;

        internal Drop(string pId, IDictionary<Item, int> pItems)
        {
            Id = pId;
            mItems = pItems;
        }

        public string Id { get; private set; }

        /// <summary>
        /// The items and counts given; always the same, as it is shown after being given.
        /// </summary>
        public IDictionary<Item, int> GetDrop()
        {
            // A new dictionary each call, so a caller can change it without changing this drop.
            // The Item objects themselves are shared.
            return new Dictionary<Item, int>(mItems);
        }
    }
}
