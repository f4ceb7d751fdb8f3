namespace CyvoVia.Gourmania.Model.Play.Combinations
{
    public static class CombinationTypeExtensions
    {
        /// <summary>
        /// Tells whether the combination is a boss bonus.
        /// </summary>
        /// <param name="pType">Type of combination</param>
        /// <returns><c>true</c> if <c>pType</c> is a boss bonus type</returns>
        public static bool IsBossBonus(this CombinationType pType)
        {
            // Any combination type not listed here returns false, so a new type only counts as a
            // boss bonus once added.
            return pType == CombinationType.Match3 || pType == CombinationType.Match4 || pType == CombinationType.Match5 ||
                   pType == CombinationType.Cross || pType == CombinationType.LType || pType == CombinationType.TType;
        }
    }
}
