/*
 * Runs the map scene. It hands the view the current level, all levels and all episodes, opens the
 * top, bottom and fairs panels when play starts, and refreshes the map after episode or friend
 * changes. On the model side, OnPlay then opens a boost window for each item tied to the current
 * level after a progressing win, the daily bonus when BonusDay is not negative, and the enter
 * window of NeedEnterLevel. Map taps lead to the level enter, episode lock and exit-confirm
 * windows.
 */
using System;
using System.Linq;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.Model.User.Episodes;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.Presentation.Common;
using CyvoVia.Gourmania.Presentation.Game;
using CyvoVia.Gourmania.Presentation.Level;
using CyvoVia.Gourmania.View.Area;
using CyvoVia.Gourmania.View.Common;

namespace CyvoVia.Gourmania.Presentation.Area
{
    internal sealed class AreaPresenter : ScenePresenter<IAreaView>
    {
        #region Properties

        /// <summary>
        ///     Level whose enter window opens once the map is shown (0 - none).
        /// </summary>
        public int NeedEnterLevel { get; set; }

        /// <summary>
        ///     The map is shown after a win that moved the current level on.
        /// </summary>
        public bool IsProgress { get; set; }

        #endregion

        #region Methods

        protected override void OnCreate()
        {
            base.OnCreate();

            // Both events refresh the map through OnUpdate and are removed again in OnDestroy.
            UserData.Episodes.Change += OnUpdate;
            UserData.Friends.Change += OnUpdate;
        }

        protected override void OnDestroy()
        {
            UserData.Episodes.Change -= OnUpdate;
            UserData.Friends.Change -= OnUpdate;

            base.OnDestroy();
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Current = UserData.Levels.Current;
            View.Levels = UserData.Levels.All;
            View.Episodes = UserData.Episodes.All;
            // The map focuses on the level whose window will open; the default 0 names no level.
            View.FocusLevel = NeedEnterLevel;

            View.Level += OnLevel;
            View.Episode += OnEpisode;
            View.Quit += OnQuit;
        }

        protected override void OnPlay()
        {
            base.OnPlay();

            Create(new AreaTopPanelPresenter());
            Create(new AreaBottomPanelPresenter());
            Create(new AreaFairsPanelPresenter());

            Game.View.Run(() =>
            {
                if (!Alive)
                    return;

                View.ShowProgress(IsProgress);
            });

            OnUpdate();

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                if (IsProgress)
                {
                    // Each static item whose Level equals the current level's Id gets its own
                    // window, so two items tied to the same level open two windows.
                    foreach (Item lItem in StaticData.Items.Values.Where(i => i.Level == UserData.Levels.Current.Id))
                        Create(new BoostOpenPresenter(lItem));
                }

                // A BonusDay of 0 or more opens the daily bonus; a negative value opens nothing.
                if (UserData.Resources.BonusDay >= 0)
                    Create(new DailyBonusPresenter());

                // NeedEnterLevel is used as a key into Levels.All, so it must name an existing
                // level.
                if (NeedEnterLevel > 0)
                    OnLevel(UserData.Levels.All[NeedEnterLevel]);
            });
        }

        /// <summary>
        ///     Opens the enter window of a level.
        /// </summary>
        public void OnLevel(UserLevel pLevel)
        {
            if (!Alive)
                return;

            Create(new LevelEnterPresenter(pLevel));
        }

        /// <summary>
        ///     Refreshes the map (on resume and on changes of the episodes and friends).
        /// </summary>
        public void OnUpdate()
        {
            if (!Alive)
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                // Friend levels are read on the model side, and only the result is carried into
                // the view action.
                var lFriendLevels = UserData.Friends.GetFriendLevels();

                Game.View.Run(() =>
                {
                    if (!Alive)
                        return;

                    View.Current = UserData.Levels.Current;
                    View.UpdateLevels();
                    View.UpdateFriendLevels(lFriendLevels);
                });
            });
        }

        private void OnEpisode(UserEpisode pEpisode)
        {
            if (!Alive)
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                Create(new EpisodeLockPresenter(pEpisode));
            });
        }

        private void OnQuit()
        {
            // No exit confirmation is offered while another window is queued; the test is repeated
            // inside the action because the queue can fill in between.
            if (!Alive || !Game.WindowQueue.IsEmpty)
                return;

            Model.Run(() =>
            {
                if (!Alive || !Game.WindowQueue.IsEmpty)
                    return;

                var lPresenter = new ConfirmPresenter(ConfirmType.ExitGame);
                // Confirming the dialog calls Game.View.Quit.
                lPresenter.Apply += Game.View.Quit;
                Create(lPresenter);
            });
        }

        #endregion
    }
}
