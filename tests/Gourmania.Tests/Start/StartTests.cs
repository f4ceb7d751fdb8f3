using CyvoVia.Gourmania.View.Common;
using CyvoVia.Gourmania.View.Game;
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
                Assert.NotNull(lModel.StaticData.Levels[235].Episode);
                Assert.True(lModel.UserData.IsLoaded);
                Assert.Equal(1, lModel.UserData.Levels.Current.Level.Id);
                Assert.NotEqual("exit_title", lHost.Controller.Tools.Localization.Translate("exit_title"));
            }
        }

        [Fact]
        public void AMissingDataFileShowsTheError()
        {
            // no texts ship for this language: the preloader's first load fails
            using (var lHost = new GameHost("xx"))
            {
                var lError = lHost.RunUntil<ErrorView>();

                Assert.Contains("lang_xx.amf.z", lError.Message);
                Assert.Null(lHost.Find<MenuView>());
            }
        }
    }
}
