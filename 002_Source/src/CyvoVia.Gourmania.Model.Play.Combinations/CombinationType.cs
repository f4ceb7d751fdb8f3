namespace CyvoVia.Gourmania.Model.Play.Combinations
{
    /// <summary>
    /// What destroyed or changed objects.
    /// </summary>
    public enum CombinationType
    {
        /// <summary>
        /// Used by the finder for leftover line objects, destroyed objects and drop-downs.
        /// </summary>
        Unknown,
        Match3,
        Match4,
        Match5,
        /// <summary>
        /// These three come from two crossing lines, told apart by the neighbours of the shared
        /// object.
        /// </summary>
        Cross,
        TType,
        LType,
        /// <summary>
        /// A special object went off.
        /// </summary>
        Object,
        /// <summary>
        /// A boost of the boosts panel was used.
        /// </summary>
        Boost,
        /// <summary>
        /// An object was replaced by another.
        /// </summary>
        Changed,
        /// <summary>
        /// The mouse took the object.
        /// </summary>
        Mouse
    }
}
