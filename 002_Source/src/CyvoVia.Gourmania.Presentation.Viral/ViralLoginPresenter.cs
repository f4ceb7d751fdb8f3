/*
 * Base for views with login and logout buttons, built on the login-state display of
 * LoggedChangePresenter. Login first checks the connection. Then, on the model side, it logs in
 * through Game.Viral only if not already logged in and, on success, queues the user data login.
 * Logout ends the Game.Viral session and then the user data one.
 */
using CyvoVia.Gourmania.Model;
using CyvoVia.Gourmania.View.Viral;

namespace CyvoVia.Gourmania.Presentation.Viral
{
    // A view with the social network's login and logout buttons
    internal abstract class ViralLoginPresenter<TView> : LoggedChangePresenter<TView> where TView : class, IViralLoginView
    {
        #region Methods

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Login += OnLogin;
            View.Logout += OnLogout;
        }

        protected virtual void OnLogin()
        {
            if (!Alive)
                return;

            if (!Parent<GamePresenter>().CheckInternet())
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                if (!Game.Viral.IsLogged)
                {
                    // The model is held in a local, and the user data login is queued on it only
                    // if Login returns true.
                    IModel lModel = Model;
                    if (Game.Viral.Login())
                        lModel.Run(lModel.UserData.Login);
                }
            });
        }

        protected virtual void OnLogout()
        {
            if (!Alive)
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                Game.Viral.Logout();
                UserData.Logout();
            });
        }

        #endregion
    }
}
