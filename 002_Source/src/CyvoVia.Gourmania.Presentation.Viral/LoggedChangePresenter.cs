/*
 * Base for views that show the social login state. It sets the state when the view is created and,
 * on every Logged event from Game.Viral, sets it again from IsLogged on the view side.
 */
using CyvoVia.Gourmania.View.Viral;

namespace CyvoVia.Gourmania.Presentation.Viral
{
    // A view that shows whether the player is logged in to the social network, kept up to date
    internal abstract class LoggedChangePresenter<TView> : Presenter<TView> where TView : class, ILoggedChangeView
    {
        #region Methods

        protected override void OnCreate()
        {
            base.OnCreate();

            // Removed in OnDestroy, so later Logged events no longer reach this presenter.
            Game.Viral.Logged += OnLogged;
        }

        protected override void OnDestroy()
        {
            Game.Viral.Logged -= OnLogged;

            base.OnDestroy();
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.UpdateLogged(Game.Viral.IsLogged);
        }

        private void OnLogged()
        {
            if (!Alive)
                return;

            Game.View.Run(() =>
            {
                if (!Alive)
                    return;

                View.UpdateLogged(Game.Viral.IsLogged);
            });
        }

        #endregion
    }
}
