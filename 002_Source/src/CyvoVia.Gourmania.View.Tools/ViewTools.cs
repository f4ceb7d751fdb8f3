/*
 * Owns the single LocalizationTable for the view side and reads time from Game.Model, so Game must
 * be set before Time or LoadLocalization is used.
 */
using System;
using CyvoVia.Gourmania.View.Localization;

namespace CyvoVia.Gourmania.View.Tools
{
    internal sealed class ViewTools : IViewTools
    {
        #region Fields

        /// <summary>
        /// Readonly, so Localization always hands out the same table that LoadLocalization fills.
        /// </summary>
        private readonly LocalizationTable mLocalization = new LocalizationTable();

        #endregion

        #region Properties

        public CyvoVia.Gourmania.Game Game { get; set; }

        public ILocalization Localization
        {
            get { return mLocalization; }
        }

        public long Time
        {
            get { return Game.Model.Time; }
        }

        #endregion

        #region Methods

        // Model thread: the model reads the language file into the table
        public void LoadLocalization(Action<float> pProgress)
        {
            Game.Model.LoadLocalization(mLocalization, pProgress);
        }

        #endregion
    }
}
