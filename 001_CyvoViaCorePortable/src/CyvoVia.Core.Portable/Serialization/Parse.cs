using System.Globalization;

namespace CyvoVia.Core.Serialization
{
    /// <summary>
    /// Reads values out of names.
    /// </summary>
    public static class Parse
    {
        /// <summary>
        /// Gets the number after the prefix in the text ("level_12", "level_" gives 12), or 0 when the text doesn't match.
        /// </summary>
        public static int Int(string pText, string pPrefix)
        {
            int vValue;
            if (pText == null || !pText.StartsWith(pPrefix, System.StringComparison.Ordinal)
                || !int.TryParse(pText.Substring(pPrefix.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out vValue))
                return 0;
            return vValue;
        }
    }
}
