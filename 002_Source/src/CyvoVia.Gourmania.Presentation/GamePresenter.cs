/*
 * Acts as the root presenter container: it connects user data to achievements and analytics,
 * forwards window open and close events to analytics, and creates the preloader, drop and
 * notification presenters. Other presenters reach it through Parent<GamePresenter>() to switch
 * scenes, check internet access and hand over drops. Scene switching always creates and starts the
 * new scene before destroying the old one, so a scene is always present. Window handlers skip
 * analytics once the container is no longer alive.
 */
using System;
using CyvoVia.Gourmania.Presentation.Area;
using CyvoVia.Gourmania.Presentation.Common;
using CyvoVia.Gourmania.View;
using CyvoVia.Gourmania.View.Common;

namespace CyvoVia.Gourmania.Presentation
{
    internal sealed class GamePresenter : PresenterContainer
    {
        public GamePresenter()
        {
        }

        /// <summary>
        /// Set once in OnCreate; child windows use it to add drops after they close.
        /// </summary>
        public DropPresenter Drop { get; private set; }
        public NotificationsPresenter Notifications { get; private set; }

        protected override void OnCreate()
        {
            base.OnCreate();

            if (Game.Achievements != null)
                Game.Achievements.UserData = UserData;
            if (Game.Analytics != null)
                Game.Analytics.UserData = UserData;

            Game.WindowQueue.WindowOpened += OnWindowOpen;
            Game.WindowQueue.WindowClosed += OnWindowClose;

            // The preloader is created first, then Drop and Notifications, which stay for the
            // container's lifetime.
            Create(new PreloaderPresenter());

            Create(Drop = new DropPresenter());
            Create(Notifications = new NotificationsPresenter());
        }

        protected override void OnDestroy()
        {
            Game.WindowQueue.WindowOpened -= OnWindowOpen;
            Game.WindowQueue.WindowClosed -= OnWindowClose;

            base.OnDestroy();
        }

        public void Pause(bool pPause)
        {
            // Resuming refreshes user data on the model side and updates the area presenter if one
            // exists; pausing only pauses notifications.
            if (!pPause)
            {
                Model.Run(() =>
                {
                    Model.UserData.OnUpdate();
                });

                AreaPresenter areaPresenter = Child<AreaPresenter>();
                if (areaPresenter != null)
                    areaPresenter.OnUpdate();
            }

            Notifications.Pause(pPause);
        }

        public void SwitchSceneAfterClose(PresenterContainer pCurrent, IScenePresenter pPresenter)
        {
            Create(pPresenter);
            // The current presenter's Base is read before disposing it, because it is the scene
            // that must go after the new scene starts.
            PresenterContainer lBase = pCurrent.Base;
            pCurrent.Dispose();
            // Playing the new scene and destroying the old base are deferred together to the view
            // side, so they run in that order after the dispose.
            Game.View.Run(delegate
            {
                pPresenter.Play();
                Destroy(lBase);
            });
        }

        public void SwitchScene(PresenterContainer pCurrent, IScenePresenter pPresenter)
        {
            Create(pPresenter);
            pPresenter.Play();
            // A null current presenter is allowed, for example when there is no scene yet to
            // replace.
            if (pCurrent != null)
                Destroy(pCurrent);
        }

        public bool CheckInternet()
        {
            if (!Alive)
                return false;

            bool lIsReachable = Model.IsInternetReachable;
            // The result is returned at once; the warning window is only queued.
            if (!lIsReachable)
            {
                Model.Run(delegate
                {
                    if (!Alive) return;

                    InfoPresenter lPresenter = Child<InfoPresenter>();
                    // A second warning is not created while a NoInternet info window is the
                    // InfoPresenter child; an info window of another type does not block it.
                    if (lPresenter == null || lPresenter.Type != InfoType.NoInternet)
                        Create(new InfoPresenter(InfoType.NoInternet));
                });
            }

            return lIsReachable;
        }

        private void OnWindowOpen(IWindow pWindow)
        {
            if (!Alive)
                return;

            if (Game.Analytics != null)
                Game.Analytics.OnWindowOpen(pWindow);
        }

        private void OnWindowClose(IWindow pWindow)
        {
            if (!Alive)
                return;

            if (Game.Analytics != null)
                Game.Analytics.OnWindowClose(pWindow);
        }
    }
}
