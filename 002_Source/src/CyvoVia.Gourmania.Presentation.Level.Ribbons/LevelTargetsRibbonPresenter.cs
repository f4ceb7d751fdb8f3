/*
 * Gives the ribbon view the Level reached through the level presenter's own Level, read once when
 * the view is created.
 */
using CyvoVia.Gourmania.View.Level.Ribbons;

namespace CyvoVia.Gourmania.Presentation.Level.Ribbons
{
    internal sealed class LevelTargetsRibbonPresenter : Presenter<ILevelTargetsRibbon>
    {
        #region Properties

        /// <summary>
        /// This is null unless Base is a LevelPresenter.
        /// </summary>
        private LevelPresenter Level
        {
            get { return Base as LevelPresenter; }
        }

        #endregion

        #region Methods

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Level = Level.Level.Level;
        }

        #endregion
    }
}
