/*
 * Looks up strings in one key-to-object map that UpdateCommon replaces as a whole. Translate falls
 * back to the key, TranslateFormat formats that result, and TranslatePlural picks a form by count.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Core.Serialization;

namespace CyvoVia.Gourmania.View.Localization
{
    // The texts of one language from data/lang_{Language}.amf.z: key -> text, or key -> list of plural forms
    internal sealed class LocalizationTable : ILocalization
    {
        #region Fields

        private IDictionary<string, object> mTexts = new Dictionary<string, object>();

        #endregion

        #region Properties

        public string Language { get; set; }

        #endregion

        #region Methods

        public void UpdateCommon(object pData)
        {
            // The cast throws if the data is not a string-keyed object dictionary; old texts are
            // dropped, not merged.
            mTexts = (IDictionary<string, object>)pData;
        }

        public string Translate(string pKey)
        {
            object lText;
            mTexts.TryGetValue(pKey, out lText);

            // A missing key, or a value that is not a string such as a plural list, returns the
            // key itself.
            return lText as string ?? pKey;
        }

        public string TranslateFormat(string pKey, params object[] pArgs)
        {
            return string.Format(Translate(pKey), pArgs);
        }

        public string TranslatePlural(string pKey, int pCount)
        {
            var lForms = mTexts.ToList<string>(pKey);
            if (lForms == null)
                return TranslateFormat(pKey, pCount);

            // one / other, as English has them
            var lForm = pCount == 1 ? 0 : 1;

            // Min keeps the index inside the list, so a one-form list serves every count; count 3
            // picks index 1 and count 1 picks index 0.
            return string.Format(lForms[Math.Min(lForm, lForms.Count - 1)], pCount);
        }

        #endregion
    }
}
