/*
 * Exercises the main menu's buttons on a host booted to the menu and settled. Each test presses
 * one MenuView handler, then checks the user data, the game's network and ad stubs, or whether the
 * area presenter now exists.
 */
using System;
using System.Threading;
using CyvoVia.Gourmania.Model.User;
using CyvoVia.Gourmania.Presentation.Area;
using CyvoVia.Gourmania.Stubs;
using CyvoVia.Gourmania.View.Common;
using CyvoVia.Gourmania.View.Game;
using Gourmania.Tests.Start;
using UnityEngine;
using Xunit;

namespace Gourmania.Tests.Jobs
{
    /// <summary>
    /// The main menu's jobs, on the game booted to the menu as the start joins it.
    /// </summary>
    [Collection("Engine")]
    public sealed class MenuJobTests : IDisposable
    {
        private readonly GameHost mHost = new GameHost();

        public MenuJobTests()
        {
            mHost.RunUntil<MenuView>();
            // Settle lets the menu finish opening, so presses find a settled view.
            mHost.Settle();
        }

        public void Dispose()
        {
            mHost.Dispose();
        }

        private MobileUserData Data
        {
            get { return (MobileUserData)mHost.Game.Model.UserData; }
        }

        // Frames while the menu's buttons hide and show
        private static void Animate()
        {
            // 45 frames cover the show and hide of the login and logout buttons.
            for (var i = 0; i < 45; i++)
                Engine.RunFrame();
        }

        [Fact]
        public void PlayPastTheFirstLevelGoesToTheMap()
        {
            // Past level 1, Play leads to the map instead of into a level.
            mHost.Run(() => Data.GainLevel(1));

            mHost.Press<MenuView>("OnPlay");
            mHost.SceneLoaded();

            Assert.NotNull(mHost.Presenter.Child<AreaPresenter>());
            Assert.Null(mHost.Find<MenuView>());
        }

        [Fact]
        public void LogoutAndLoginThroughTheServer()
        {
            // a session the network kept, past the first level
            mHost.Run(() => { mHost.Game.Viral.Login(); Data.Login(); Data.GainLevel(1); });
            Assert.True(Data.IsLogged);
            // the menu's buttons, as its prefab has them
            var lMenu = mHost.Find<MenuView>();
            lMenu.LoginButton = new GameObject("Login");
            lMenu.LogoutButton = new GameObject("Logout");
            lMenu.LoginButton.transform.SetParent(lMenu.transform, false);
            lMenu.LogoutButton.transform.SetParent(lMenu.transform, false);

            // Logging out signs out both the social network and the user data, and the buttons
            // swap once animated.
            mHost.Press<MenuView>("OnLogout");
            Assert.False(mHost.Game.Viral.IsLogged);
            Assert.False(Data.IsLogged);
            Animate();
            Assert.True(lMenu.LoginButton.activeSelf);
            Assert.False(lMenu.LogoutButton.activeSelf);

            // on a device the frames go on while the sign-in reaches the server, so the menu shows it before the map takes
            // over; here the loopback server may answer before the next frame
            mHost.Game.Viral.Logged += () =>
            {
                // The handler blocks until the view has run a queued action, which happens on a
                // frame. The wait gives up after 5000 ms and the test then goes on.
                var lFrame = new ManualResetEventSlim();
                mHost.Game.View.Run(lFrame.Set);
                lFrame.Wait(5000);
            };
            mHost.Press<MenuView>("OnLogin");
            Animate();
            Assert.False(lMenu.LoginButton.activeSelf);
            Assert.True(lMenu.LogoutButton.activeSelf);
            Assert.True(Data.IsLogged);
            // A non-empty AuthKey shows the sign-in reached the server.
            Assert.False(string.IsNullOrEmpty(Data.AuthKey));
            Assert.NotNull(mHost.Presenter.Child<AreaPresenter>());
        }

        [Fact]
        public void LoginOfflineTellsThereIsNoInternet()
        {
            // With the network stub unreachable, the login never starts and an info window reports
            // it.
            mHost.Internet.IsReachable = false;

            mHost.Press<MenuView>("OnLogin");

            var lInfo = mHost.Find<InfoWindow>();
            Assert.Equal(InfoType.NoInternet, lInfo.Type);
            Assert.True(mHost.Game.WindowQueue.IsTopWindow(lInfo));
            Assert.False(mHost.Game.Viral.IsLogged);
            Assert.NotNull(mHost.Find<MenuView>());
        }

        [Fact]
        public void MoreGamesShowsTheAdNetworksPage()
        {
            Assert.True(mHost.Find<MenuView>().NeedMoreGames);

            mHost.Press<MenuView>("OnMoreGames");

            // The AdNetwork stub counts each time the more-games page is shown.
            Assert.Equal(1, ((AdNetwork)mHost.Game.Advertising).MoreGamesShown);
        }

        [Fact]
        public void CheatsGiveCoinsAndLevelsAndReset()
        {
            mHost.Press<MenuView>("OnCheats");
            mHost.Press<CheatsView>("OnApply", "money 100");
            // The money cheat adds to the starting 38: 38 + 100 = 138.
            Assert.Equal(138, Data.Currency);
            Assert.Null(mHost.Find<CheatsView>());

            mHost.Press<MenuView>("OnCheats");
            mHost.Press<CheatsView>("OnApply", "levels 3");
            // The levels cheat advances the current level from 1 to 4.
            Assert.Equal(4, Data.Levels.Current.Id);

            mHost.Press<MenuView>("OnCheats");
            mHost.Press<CheatsView>("OnApply", "reset");
            // Reset restores both the starting 38 coins and level 1.
            Assert.Equal(38, Data.Currency);
            Assert.Equal(1, Data.Levels.Current.Id);
        }
    }
}
