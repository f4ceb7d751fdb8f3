using System;
using CyvoVia.Gourmania.View.Game;
using Xunit;

namespace Gourmania.Tests.Start
{
    /// <summary>
    /// The start on the scene's root object, on the engine stand-in with the shipped data and a user folder of its own.
    /// </summary>
    [Collection("Engine")]
    public sealed class StartTests : IDisposable
    {
        private readonly GameHost mHost = new GameHost();

        public void Dispose()
        {
            mHost.Dispose();
        }

        [Fact]
        public void BootsThroughThePreloaderToTheMenu()
        {
            mHost.RunUntil<MenuView>();

            var lModel = mHost.Game.Model;
            Assert.NotNull(lModel.StaticData.Levels[235].Episode);
            Assert.True(lModel.UserData.IsLoaded);
            Assert.Equal(1, lModel.UserData.Levels.Current.Level.Id);
            Assert.NotEqual("exit_title", mHost.Controller.Tools.Localization.Translate("exit_title"));
        }
    }
}
