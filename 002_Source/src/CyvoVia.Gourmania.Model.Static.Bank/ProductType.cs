namespace CyvoVia.Gourmania.Model.Static.Bank
{
    /// <summary>
    /// Kind of a store product; each gives its item (<see cref="BankProduct.Id"/>).
    /// </summary>
    public enum ProductType
    {
        /// <summary>
        /// A pack of coins (item 3).
        /// </summary>
        Life,
        /// <summary>
        /// Days of infinite lives (item 32).
        /// </summary>
        Days
    }
}
