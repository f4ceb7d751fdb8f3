/*
 * Runs the main menu: it prepares achievements and billing, shows an optional more-games button,
 * and moves to the first scene on Play or after a social login. The scene choice lives in ToScene,
 * which starts level 1 directly for a fresh player with lives left and otherwise opens the area
 * map. The switch goes through the parent GamePresenter, which creates the new scene and destroys
 * this menu.
 */
using System.Threading;
using CyvoVia.Gourmania.Presentation.Common;
using CyvoVia.Gourmania.Presentation.Level;
using CyvoVia.Gourmania.Presentation.Viral;
using CyvoVia.Gourmania.View.Common;
using CyvoVia.Gourmania.View.Game;
using CyvoVia.Core;

namespace CyvoVia.Gourmania.Presentation.Game
{
    internal sealed class MenuPresenter : ViralLoginPresenter<IMenuView>
    {
        public MenuPresenter()
        {
        }

        protected override void OnCreate()
        {
            base.OnCreate();

            if (Game.Achievements != null)
                Game.Achievements.Initialize();

            // Billing is initialized in the background only if it has not loaded yet, without
            // waiting for the result.
            if (!Game.Billing.IsLoaded)
            {
                Utils.RunAsync(() =>
                {
                    Game.Billing.Initialize();
                });
            }
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.NeedMoreGames = Game.Advertising != null && Game.Advertising.IsNeedMoreGames();

            View.Play += OnPlay;
            View.Cheats += OnCheats;
            View.MoreGames += OnMoreGames;
        }

        private void OnPlay()
        {
            if (!Alive)
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                if (Game.Analytics != null)
                    Game.Analytics.OnGameLoaded();

                // Blocks the thread running this delegate for 300 milliseconds before the scene
                // switch.
                Thread.Sleep(300);

                ToScene();
            });
        }

        private void OnCheats()
        {
            if (!Alive)
                return;
            // Cheats open only when the model reports a test build; otherwise the event is
            // ignored.
            if (!Model.IsTest)
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                Create(new CheatsPresenter());
            });
        }

        private void OnMoreGames()
        {
            if (!Alive)
                return;

            if (Game.Advertising != null)
            {
                Game.Advertising.ShowMoreGames();
            }
        }

        protected override void OnLogin()
        {
            base.OnLogin();

            if (!Alive)
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                // Moves on to the scene only when the login actually succeeded; a failed login
                // leaves the menu shown.
                if (Game.Viral.IsLogged)
                {
                    // Two more nested Model.Run hops come before the switch, each with its own
                    // Alive check.
                    Model.Run(() =>
                    {
                        if (!Alive)
                            return;

                        Model.Run(() =>
                        {
                            if (!Alive)
                                return;

                            if (Game.Analytics != null)
                                Game.Analytics.OnGameLoaded();

                            ToScene();
                        });
                    });
                }
            });
        }

        private void ToScene()
        {
            IScenePresenter lPresenter;
            // A player still on level 1 with enough lives goes straight into level 1 with second
            // argument 0; every other case opens the area presenter.
            if (UserData.Levels.Current.Id == 1 && UserData.IsEnoughLives())
                lPresenter = new LevelPresenter(UserData.Levels.All[1], 0);
            else
                lPresenter = new Area.AreaPresenter();

            // The menu is passed as the current scene, so SwitchScene destroys it after the new
            // scene has been created and started.
            Parent<GamePresenter>().SwitchScene(this, lPresenter);
        }
    }
}
