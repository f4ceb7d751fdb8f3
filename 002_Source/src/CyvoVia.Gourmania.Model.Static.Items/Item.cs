using System.Collections.Generic;

namespace CyvoVia.Gourmania.Model.Static.Items
{
    /// <summary>
    /// A kind of item: currency, lives, boosts.
    /// </summary>
    public sealed class Item
    {
        /// <summary>
        /// The ids in ItemConst and BankProduct.Id refer to this.
        /// </summary>
        public int Id { get; internal set; }
        /// <summary>
        /// How the item applies on use: empty, "energy_refill" (lives) or "vip" (infinite lives).
        /// </summary>
        public string Type { get; internal set; }
        /// <summary>
        /// Lives per unit for "energy_refill", moves added for the items in <see cref="ItemConst.BoostsAddMoves"/>.
        /// </summary>
        public int Value { get; internal set; }
        /// <summary>
        /// Units given per purchase.
        /// </summary>
        public int Count { get; internal set; }
        /// <summary>
        /// Level from which the item is available.
        /// </summary>
        public int Level { get; internal set; }
        /// <summary>
        /// Seconds until a used up item fills again (0 = never).
        /// </summary>
        public int RestTime { get; internal set; }
        /// <summary>
        /// Seconds of infinite lives for "vip".
        /// </summary>
        public int ActionTime { get; internal set; }
        /// <summary>
        /// Units given for watching an ad.
        /// </summary>
        public int AdvertisingCount { get; internal set; }
        public ItemPrice Price { get; internal set; }
        /// <summary>
        /// Drop id and chance in percent of a drop after a use, may be <c>null</c>.
        /// </summary>
        public IDictionary<string, float> UseDrop { get; internal set; }

        public override string ToString()
        {
            // Also the text of ItemPrice.ToString, e.g. "Item 3 x100".
            return "Item " + Id;
        }
    }
}
