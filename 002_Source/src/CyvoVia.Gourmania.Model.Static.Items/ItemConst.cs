namespace CyvoVia.Gourmania.Model.Static.Items
{
    /// <summary>
    /// BoostsAddMoves is checked with Array.IndexOf, so the order of its ids does not matter.
    /// </summary>
    public static class ItemConst
    {
        /// <summary>
        /// Boosts chosen before a level (PlayField.ApplyStartBoosts).
        /// </summary>
        public static readonly int[] BoostsOnStart = { 42, 43, 44, 45 };

        /// <summary>
        /// Items that add <see cref="Item.Value"/> moves.
        /// </summary>
        public static readonly int[] BoostsAddMoves = { 13, 24, 43, 49, 106 };
    }
}
