namespace CyvoVia.Gourmania.Model.Static.Items
{
    /// <summary>
    /// A count of an item to pay.
    /// </summary>
    public sealed class ItemPrice
    {
        /// <summary>
        /// Count is the units of Item to pay: item 3 with 100 prints "Item 3 x100".
        /// </summary>
        public ItemPrice(Item pItem, int pCount)
        {
            Item = pItem;
            Count = pCount;
        }

        public Item Item { get; private set; }
        public int Count { get; private set; }

        public override string ToString()
        {
            return Item + " x" + Count;
        }
    }
}
