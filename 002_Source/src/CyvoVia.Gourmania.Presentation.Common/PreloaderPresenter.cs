/*
 * Startup loading screen: it runs localization, static data, user data and social login as
 * LoaderPresenter actions while the view loads its assets and shows itself. When the actions
 * finish, it waits for the view to be ready, hides it and creates the menu presenter.
 */
using System;
using CyvoVia.Gourmania.Model;
using CyvoVia.Gourmania.Presentation.Game;
using CyvoVia.Gourmania.View.Common;

namespace CyvoVia.Gourmania.Presentation.Common
{
    internal sealed class PreloaderPresenter : LoaderPresenter<IPreloaderView>
    {
        #region Constructors

        public PreloaderPresenter()
        {
            // LoadSocial logs in through UserData, so it comes after LoadUserData.
            Actions = new Action[]
            {
                LoadLocalization,
                LoadStaticData,
                LoadUserData,
                LoadSocial,
            };
        }

        #endregion

        #region Methods

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.IsTest = Model.IsTest;

            Game.View.Run(() => View.LoadAssets());
            Game.View.Run(() => View.Show());
        }

        protected override void OnFinish()
        {
            // WaitView blocks the model thread until the view reports Ready. On a view error or
            // shutdown, the menu is never created.
            if (!WaitView() || !Alive)
                return;

            base.OnFinish();

            Game.View.Run(() => View.Hide());

            Create(new MenuPresenter());
        }

        #region Load

        private void LoadLocalization()
        {
            Game.ViewTools.LoadLocalization(OnProgressAction);
        }

        private void LoadStaticData()
        {
            Model.LoadStaticData(OnProgressAction);
        }

        private void LoadUserData()
        {
            Model.LoadUserData(OnProgressAction);
        }

        private void LoadSocial()
        {
            // Only a session already logged in with the social service is restored here; this
            // action reports no partial progress.
            if (Game.Viral.IsLogged)
            {
                UserData.Login();
            }
        }

        #endregion

        #endregion
    }
}
