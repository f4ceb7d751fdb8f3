using CyvoVia.Gourmania.Model.User;
using CyvoVia.Gourmania.View.Common;
using CyvoVia.Gourmania.View.Game;
using UnityEngine;
using Xunit;

namespace Gourmania.Tests.Start
{
    /// <summary>
    /// The start on the scene's root object, on the engine stand-in with the shipped data and a user folder of its own.
    /// </summary>
    [Collection("Engine")]
    public sealed class StartTests
    {
        [Fact]
        public void BootsThroughThePreloaderToTheMenu()
        {
            using (var lHost = new GameHost())
            {
                lHost.RunUntil<MenuView>();

                var lModel = lHost.Game.Model;
                // Level 235 having an episode shows the static data loaded with its links.
                Assert.NotNull(lModel.StaticData.Levels[235].Episode);
                Assert.True(lModel.UserData.IsLoaded);
                Assert.Equal(1, lModel.UserData.Levels.Current.Level.Id);
                // An untranslated key would come back as itself, so a different text proves the
                // localization loaded.
                Assert.NotEqual("exit_title", lHost.Controller.Tools.Localization.Translate("exit_title"));
            }
        }

        [Fact]
        public void ASignedInPlayerIsSignedInAgainAtTheNextStart()
        {
            using (var lFirst = new GameHost())
            {
                lFirst.RunUntil<MenuView>();
                lFirst.Press<MenuView>("OnLogin");
                // lFirst is disposed only at the end of its using, so its folder still exists for
                // the second host.
                Application.Quit();

                using (var lHost = new GameHost("en", lFirst.Folder))
                {
                    // the menu's buttons, as its prefab has them; the menu is made from it in a later frame
                    var lPrefab = lHost.Controller.Views.Game.Menu.AddComponent<MenuView>();
                    lPrefab.LoginButton = new GameObject("Login");
                    lPrefab.LogoutButton = new GameObject("Logout");
                    lPrefab.LoginButton.transform.SetParent(lPrefab.transform, false);
                    lPrefab.LogoutButton.transform.SetParent(lPrefab.transform, false);

                    var lMenu = lHost.RunUntil<MenuView>();
                    lHost.Settle();

                    var lData = (MobileUserData)lHost.Game.Model.UserData;
                    Assert.True(lData.IsLogged);
                    Assert.False(string.IsNullOrEmpty(lData.AuthKey));
                    // frames while the menu's buttons hide and show
                    for (var i = 0; i < 45; i++)
                        Engine.RunFrame();
                    Assert.False(lMenu.LoginButton.activeSelf);
                    Assert.True(lMenu.LogoutButton.activeSelf);
                }
            }
        }

        [Fact]
        public void AMissingDataFileShowsTheError()
        {
            // no texts ship for this language: the preloader's first load fails
            using (var lHost = new GameHost("xx"))
            {
                var lError = lHost.RunUntil<ErrorView>();

                // The error names the missing file.
                Assert.Contains("lang_xx.amf.z", lError.Message);
                Assert.Null(lHost.Find<MenuView>());
            }
        }
    }
}
