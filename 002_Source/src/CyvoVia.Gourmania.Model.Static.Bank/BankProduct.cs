using System;

namespace CyvoVia.Gourmania.Model.Static.Bank
{
    /// <summary>
    /// A store product. The store's product id names what it gives: "{type}_{item id}_{count}", e.g. "life_3_100".
    /// </summary>
    public sealed class BankProduct
    {
        public BankProduct(string pProduct)
        {
            Product = pProduct;
            // "life_3_100" gives Type Life, Id 3, Count 100. The type part ignores case. Fewer
            // than three parts, an unknown type or a non-number throws, and extra parts are
            // ignored.
            string[] lParts = pProduct.Split('_');
            Type = (ProductType)Enum.Parse(typeof(ProductType), lParts[0], true);
            Id = int.Parse(lParts[1]);
            Count = int.Parse(lParts[2]);
        }

        /// <summary>
        /// The store's product id.
        /// </summary>
        public string Product { get; private set; }
        public ProductType Type { get; private set; }
        /// <summary>
        /// Id of the item given.
        /// </summary>
        public int Id { get; private set; }
        public int Count { get; private set; }
        /// <summary>
        /// Price text from the store.
        /// </summary>
        public string Price { get; set; }

        public override string ToString()
        {
            return Product;
        }
    }
}
