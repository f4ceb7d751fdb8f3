/*
 * Builds a GamePresenter on a FakeViewController with fake model and notifications, and runs one
 * frame so the views created at start, such as the preloader's, are started. Each test drives the
 * view thread with explicit Frame calls and checks presenters through the Fake records of their
 * views. One test switches scenes and checks the order of destruction; the other checks the order
 * in which windows open.
 */
using System.Collections.Generic;
using CyvoVia.Gourmania;
using CyvoVia.Gourmania.Model;
using CyvoVia.Gourmania.Presentation;
using CyvoVia.Gourmania.Presentation.Common;
using CyvoVia.Gourmania.View;
using CyvoVia.Gourmania.View.Common;
using Xunit;

namespace Gourmania.Tests.Presentation
{
    /// <summary>
    /// The presenter tree under GamePresenter, with views on a frame-by-frame view thread and a model that never runs.
    /// </summary>
    public class PresenterTests
    {
        /// <summary>
        /// Bare presenters over the scene and window view interfaces, with no behaviour of their
        /// own.
        /// </summary>
        private sealed class Scene : ScenePresenter<ISceneView> { }

        private sealed class Window : Presenter<IWindow> { }

        private readonly FakeViewController mView = new FakeViewController();
        private readonly GamePresenter mGame = new GamePresenter();

        public PresenterTests()
        {
            // Without this frame, no view created during Create would be started, and the
            // preloader would have no "Show" call.
            mGame.Create(new Game { View = mView, Model = Fake.Of<IModel>(), Notifications = Fake.Of<INotifications>() });
            mView.Frame();
        }

        private static Fake ViewOf<T>(Presenter<T> pPresenter) where T : class, IView
        {
            return Fake.Of(pPresenter.View);
        }

        [Fact]
        public void SwitchingSceneDestroysTheOldSceneChildrenFirst()
        {
            var lPreloader = mGame.Child<PreloaderPresenter>();
            Assert.Same(mGame.Drop, mGame.Child<DropPresenter>());
            Assert.Contains("Show", ViewOf(lPreloader).Calls);

            // as the menu does: a child of the preloader switches the scene
            var lMenu = new InfoPresenter(InfoType.Message);
            // The menu is a child of the preloader, so the scene switch must tear it down too.
            lPreloader.Create(lMenu);
            mView.Frame();
            var lDestroyed = new List<BasePresenter>();
            // Handlers added after the menu starts record the order of destruction.
            lMenu.Destroyed += lDestroyed.Add;
            lPreloader.Destroyed += lDestroyed.Add;

            var lScene = new Scene();
            mGame.SwitchScene(lMenu, lScene);
            mView.Frame();

            // Children go before their parent: the menu first, then the preloader.
            Assert.Equal(new BasePresenter[] { lMenu, lPreloader }, lDestroyed);
            Assert.Null(mGame.Child<PreloaderPresenter>());
            Assert.Contains("Dispose", ViewOf(lPreloader).Calls);
            Assert.Same(lScene, mGame.Child<Scene>());
            Assert.Same(mGame, lScene.Parent<GamePresenter>());
            Assert.Contains("Play", ViewOf(lScene).Calls);
        }

        [Fact]
        public void WindowsOpenInTurnAndOpenNowOnTop()
        {
            var lQueue = mGame.Game.WindowQueue;
            var lFirst = new Window();
            var lSecond = new Window();
            // Two windows created in one frame: the first opens and the second waits in the queue.
            mGame.Create(lFirst);
            mGame.Create(lSecond);
            mView.Frame();

            Assert.True(lQueue.IsTopWindow(lFirst.View));
            Assert.DoesNotContain("Open", ViewOf(lSecond).Calls);

            // An InfoPresenter goes on top at once, ahead of the waiting second window.
            var lInfo = new InfoPresenter(InfoType.NoInternet);
            mGame.Create(lInfo);
            mView.Frame();
            Assert.True(lQueue.IsTopWindow(lInfo.View));
            Assert.Equal(InfoType.NoInternet, ViewOf(lInfo).Values["Type"]);

            // the window's own close request reaches OnClose, which disposes the presenter
            ViewOf(lInfo).Raise("Close");
            mView.Frame();
            Assert.False(lInfo.Alive);
            Assert.Contains("Dispose", ViewOf(lInfo).Calls);
            // With the info window gone, the first window is on top again and the second still
            // waits.
            Assert.True(lQueue.IsTopWindow(lFirst.View));

            ViewOf(lFirst).Raise("Close");
            mView.Frame();
            // Closing the first window lets the queued second one open.
            Assert.True(lQueue.IsTopWindow(lSecond.View));
            Assert.Contains("Open", ViewOf(lSecond).Calls);

            // Disposing the presenter directly also takes its window out, leaving the queue empty.
            lSecond.Dispose();
            mView.Frame();
            Assert.True(lQueue.IsEmpty);
        }
    }
}
