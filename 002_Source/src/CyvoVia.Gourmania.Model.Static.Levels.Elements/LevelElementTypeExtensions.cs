namespace CyvoVia.Gourmania.Model.Static.Levels.Elements
{
    public static class LevelElementTypeExtensions
    {
        /// <summary>
        /// Tells whether the type is one of the colour objects.
        /// </summary>
        public static bool IsCommon(this LevelElementType pType)
        {
            // Relies on Common1 to Common6 being consecutive, values 1 to 6.
            return pType >= LevelElementType.Common1 && pType <= LevelElementType.Common6;
        }
    }
}
