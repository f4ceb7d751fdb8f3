namespace CyvoVia.Gourmania.View.Localization
{
    /// <summary>
    /// The game's texts in one language, filled from data/lang_{Language}.amf.z.
    /// </summary>
    public interface ILocalization
    {
        string Language { set; }

        /// <summary>
        /// Takes the texts from the language file's object.
        /// </summary>
        void UpdateCommon(object pData);

        string Translate(string pKey);

        string TranslateFormat(string pKey, params object[] pArgs);

        string TranslatePlural(string pKey, int pCount);
    }
}
