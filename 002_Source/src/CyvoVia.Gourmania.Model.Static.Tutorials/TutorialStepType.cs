namespace CyvoVia.Gourmania.Model.Static.Tutorials
{
    /// <summary>
    /// The kind of a tutorial step. Each value names what the step shows or has the player do.
    /// </summary>
    public enum TutorialStepType
    {
        /// <summary>
        /// Shows a move on the field.
        /// </summary>
        Field,
        /// <summary>
        /// Shows the level's targets.
        /// </summary>
        Targets,
        Bank,
        /// <summary>
        /// Shows a boost of the boosts panel.
        /// </summary>
        Boost,
        /// <summary>
        /// Has a boost used at a position.
        /// </summary>
        BoostUse,
        /// <summary>
        /// Shows a start boost in the level enter window.
        /// </summary>
        BoostEnter,
        /// <summary>
        /// Shows the object a start boost put on the field.
        /// </summary>
        BoostObject
    }
}
