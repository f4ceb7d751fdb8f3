/*
 * Base for level panels. It finds the level presenter through Base and copies that presenter's
 * Lock event onto the panel view, on the view side.
 */
using CyvoVia.Gourmania.View.Level.Panels;

namespace CyvoVia.Gourmania.Presentation.Level.Panels
{
    /// <summary>
    ///     A panel of the level: locked while the level is.
    /// </summary>
    internal abstract class LevelPanelPresenter<TView> : Presenter<TView> where TView : class, ILevelPanelView
    {
        #region Properties

        protected LevelPresenter Level
        {
            // This is null when Base is not a LevelPresenter, so OnCreate throws unless the panel
            // sits under a level presenter.
            get { return Base as LevelPresenter; }
        }

        #endregion

        #region Methods

        protected override void OnCreate()
        {
            base.OnCreate();

            Level.Lock += OnLock;
        }

        protected override void OnDestroy()
        {
            Level.Lock -= OnLock;

            base.OnDestroy();
        }

        private void OnLock(bool pLock)
        {
            Game.View.Run(() =>
            {
                if (!Alive)
                    return;

                View.SetLock(pLock);
            });
        }

        #endregion
    }
}
