using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CyvoVia.Gourmania.Model;
using CyvoVia.Gourmania.Model.User;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.Presentation.Area;
using CyvoVia.Gourmania.Presentation.Level;
using CyvoVia.Gourmania.Stubs;
using CyvoVia.Gourmania.View;
using CyvoVia.Gourmania.View.Area;
using CyvoVia.Gourmania.View.Core;
using CyvoVia.Gourmania.View.Game;
using CyvoVia.Gourmania.View.Level;
using CyvoVia.Gourmania.View.Level.Panels;
using CyvoVia.Gourmania.View.Level.Ribbons;
using CyvoVia.Gourmania.View.Viral;
using Gourmania.Tests.Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Gourmania.Tests.Jobs
{
    /// <summary>
    /// The level's jobs, from its enter window on the map to its end. The level's scene is not written: the level is
    /// the presenter its enter window makes, with the real views; where a result waits for the field's animation on the
    /// scene, the test does what the animation's end does (the field's own rules are the play field tests').
    /// </summary>
    [Collection("Engine")]
    public sealed class LevelJobTests : IDisposable
    {
        /// <summary>
        /// A fresh host per test, disposed in Dispose, so no test sees another's user data or
        /// server.
        /// </summary>
        private readonly GameHost mHost = new GameHost();

        public LevelJobTests()
        {
            // the level's panels are canvases: their lock turns the raycaster off
            var lLevel = mHost.Controller.Views.Level;
            foreach (var i in new[] { lLevel.PausePanel, lLevel.TargetsPanel, lLevel.BoostsPanel })
                i.AddComponent<GraphicRaycaster>();
            // the ribbons' prefabs as the editor wires them: a container for a normal level, one for the boss, a title
            var lTargets = lLevel.TargetsRibbon.AddComponent<LevelTargetsRibbon>();
            lTargets.ContainerNormal = Child(lLevel.TargetsRibbon, "Normal");
            lTargets.ContainerFox = Child(lLevel.TargetsRibbon, "Fox");
            lTargets.BossFox = Child(lTargets.ContainerFox, "Boss").transform;
            lTargets.BossTitleText = Child(lTargets.ContainerFox, "Title").AddComponent<Text>();
            var lWin = lLevel.WinRibbon.AddComponent<LevelWinRibbon>();
            lWin.ContainerNormal = Child(lLevel.WinRibbon, "Normal");
            lWin.ContainerFox = Child(lLevel.WinRibbon, "Fox");
            // the share windows' labels
            var lViral = mHost.Controller.Views.Viral;
            lViral.FriendBeat.AddComponent<ViralFriendBeatWindow>().Label = Child(lViral.FriendBeat, "Label").AddComponent<Text>();
            lViral.EpisodeComplete.AddComponent<ViralEpisodeCompleteWindow>().Label = Child(lViral.EpisodeComplete, "Label").AddComponent<Text>();
            // Each test starts with the menu shown.
            mHost.RunUntil<MenuView>();
        }

        public void Dispose()
        {
            mHost.Dispose();
        }

        private MobileUserData Data
        {
            get { return (MobileUserData)mHost.Game.Model.UserData; }
        }

        private UserLevel Level(int pId)
        {
            return Data.Levels.All[pId];
        }

        // With pLevel the current one and one of each of pBoosts, the map's tap on pLevel opens its enter window.
        private void Enter(int pLevel, params int[] pBoosts)
        {
            mHost.Run(() =>
            {
                // Gaining pLevel - 1 makes pLevel the current level: Enter(5) gains level 4.
                Data.GainLevel(pLevel - 1);
                foreach (var i in pBoosts)
                    Data.GainItem(Data.Items.All[i], 1);
            });
            mHost.Press<MenuView>("OnPlay");
            // No scene loads in the tests; this reports the load that the button asked for.
            mHost.SceneLoaded();
            // not settled: the window may hold the model thread for its tutorial
            Call(mHost.Find<AreaView>(), "OnPathEntryClick", Level(pLevel));
            mHost.RunUntil<LevelEnterWindow>();
        }

        // Play on the enter window; the targets ribbon closes itself and the game starts.
        private LevelPresenter Play()
        {
            mHost.Press<LevelEnterWindow>("OnEnter");
            mHost.SceneLoaded();
            // The targets ribbon shows first and closes on its own timer.
            RunWhileShown<LevelTargetsRibbon>();
            return mHost.Presenter.Child<LevelPresenter>();
        }

        // Frames while the view T is shown (a ribbon's timer runs a few seconds).
        private void RunWhileShown<T>() where T : Component
        {
            Assert.NotNull(mHost.Find<T>());
            // The test fails after 300 frames instead of hanging when the view never goes.
            for (var i = 0; mHost.Find<T>() != null; i++)
            {
                Assert.True(i < 300, typeof(T).Name + " stays");
                Engine.RunFrame();
            }
            mHost.Settle();
        }

        // What the moves' animation ends in: the moves are spent and the finish checked.
        private void SpendMoves(LevelPresenter pLevel)
        {
            // This leaves MovesLeft at 0, so CheckFinish sees the moves run out.
            while (pLevel.Field.Statistics.MovesLeft > 0)
                pLevel.Field.Statistics.OnMove();
            pLevel.CheckFinish();
            mHost.Settle();
        }

        // The test mode's collect of each target as often as the level needs it and pExtra times more (a better score), the
        // win ribbon, and the finish that the mega booms' and the collect's animation end in. The moves left are spent
        // first: no mega booms, the score is the targets'.
        private void Win(LevelPresenter pLevel, int pExtra)
        {
            foreach (var i in pLevel.Field.Level.Targets.NeedObjects)
                for (var j = -pExtra; j < i.Value; j++)
                    mHost.Press<LevelTargetsPanelView>("OnTargetCheat", i.Key);
            while (pLevel.Field.Statistics.MovesLeft > 0)
                pLevel.Field.Statistics.OnMove();
            // With the targets met and the moves gone, the win ribbon shows; frames run until its
            // timer closes it.
            RunWhileShown<LevelWinRibbon>();
            // Call finds public and non-public handlers alike; this stands in for the end of the
            // animation.
            Call(pLevel, "OnFinish", true);
            mHost.Settle();
        }

        // The level won again, started as its presenter starts it, with pMore targets collected on top of the last win.
        private void Replay(LevelPresenter pLevel, int pMore)
        {
            // The level is started again, as its presenter does, before the extra collects.
            mHost.Run(() => Data.StartLevel(pLevel.Level, null));
            for (var i = 0; i < pMore; i++)
                mHost.Press<LevelTargetsPanelView>("OnTargetCheat", pLevel.Field.Level.Targets.NeedObjects.First().Key);
            Call(pLevel, "OnFinish", true);
            mHost.Settle();
        }

        // The share windows shown, closed then.
        private string[] Shared()
        {
            // Only windows still alive are taken. The names are sorted so the result does not
            // depend on the order the windows opened in.
            var lWindows = mHost.Root.GetComponentsInChildren<ViralShareWindow>().Where(i => i.Alive).ToList();
            foreach (var i in lWindows)
                i.OnClose();
            mHost.Settle();
            return lWindows.Select(i => i.GetType().Name).OrderBy(i => i).ToArray();
        }

        // A friend's phone: pId has played up to pLevel, one star each, and signs in, which syncs the levels to the server.
        private void Friend(string pId, int pLevel)
        {
            // The friend gets its own model, storage and folder under the host's, but uses the
            // host's server, so its levels reach the player.
            var lModel = new MobileModel { DataStorage = new DataStorage(), NetworkStorage = new NetworkStorage(), ServerAddress = mHost.Server.Address, Language = "en", IsTest = true };
            lModel.DocumentsPath = Directory.CreateDirectory(Path.Combine(mHost.Folder, pId)).FullName;
            // Each friend id gets a token of its own.
            lModel.UserData.Viral = new SocialNetwork("token-" + pId, new SocialProfile { Id = pId });
            using (lModel)
            {
                GameHost.Run(lModel, () =>
                {
                    lModel.LoadStaticData(null);
                    lModel.LoadUserData(null);
                    lModel.UserData.GainLevel(pLevel);
                    lModel.UserData.Viral.Login();
                    lModel.UserData.Login();
                });
                // the sync that the sign-in queued
                GameHost.Run(lModel, () => { });
            }
        }

        private static GameObject Child(GameObject pParent, string pName)
        {
            var lChild = new GameObject(pName);
            lChild.transform.SetParent(pParent.transform, false);
            return lChild;
        }

        private static void Call(object pTarget, string pMethod, params object[] pArguments)
        {
            // An exception thrown inside the handler comes out wrapped in
            // TargetInvocationException.
            pTarget.GetType().GetMethod(pMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(pTarget, pArguments);
        }

        [Fact]
        public void AStartBoostBoughtOnTheEnterWindowIsUsedWhenTheLevelStarts()
        {
            Enter(5);
            var lBoost = Data.Items.All[43];
            var lCoins = Data.Currency;

            // the boost's entry raises the window's boost handler
            mHost.Press<LevelEnterWindow>("OnBoost", lBoost);
            mHost.Press<BoostAddWindow>("OnBuy");
            Assert.Equal(1, lBoost.Count);
            // Buying item 43 costs 6 coins and gives one; starting the level uses it for 3 more
            // moves.
            Assert.Equal(lCoins - 6, Data.Currency);

            var lLevel = Play();
            Assert.Equal(5, lLevel.Level.Id);
            Assert.Equal(Level(5).Level.Moves + 3, lLevel.Field.Statistics.MovesLeft);
            Assert.Equal(0, lBoost.Count);
        }

        [Fact]
        public void TheEnterWindowsTutorialHoldsTheGameAndWithoutLivesPlayOffersLives()
        {
            Enter(23, 42);

            // the boost tutorial holds the model thread until it is dismissed
            mHost.RunUntil<TutorialView>();
            mHost.Press<TutorialView>("OnContinue");
            Assert.Null(mHost.Find<TutorialView>());
            mHost.Run(() =>
            {
                // Level 1 is started and stopped without a win until the lives are not enough to
                // play.
                while (Data.IsEnoughLives())
                {
                    Data.StartLevel(Level(1), null);
                    Data.StopLevel(Level(1), null, false);
                }
            });

            mHost.Press<LevelEnterWindow>("OnEnter");
            Assert.NotNull(mHost.Find<LivesAddWindow>());
            // No level presenter exists, so the game did not start.
            Assert.Null(mHost.Presenter.Child<LevelPresenter>());
        }

        [Fact]
        public void ABossLevelStartsWithTheHelpBought()
        {
            Enter(15);
            var lCoins = Data.Currency;

            mHost.Press<LevelEnterWindow>("OnEnter");
            // For level 15, Enter opens the boss help window; buying the help starts the level for
            // 20 coins.
            mHost.Press<BossHelpWindow>("OnBuy");
            mHost.SceneLoaded();

            Assert.Equal(lCoins - 20, Data.Currency);
            Assert.NotNull(mHost.Find<LevelTargetsRibbon>());
            Assert.Equal(15, mHost.Presenter.Child<LevelPresenter>().Level.Id);
        }

        [Fact]
        public void AfterTheTargetsRibbonASwapMakesAMove()
        {
            Enter(4);
            var lLevel = Play();
            var lStatistics = lLevel.Field.Statistics;
            var lMoves = lStatistics.MovesLeft;

            // GameStarted is non-public and read by reflection; it is true once the ribbon has
            // closed.
            Assert.True((bool)typeof(LevelView).GetProperty("GameStarted", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mHost.Find<LevelView>()));
            // the idle hint's candidate (the hint's timer starts on the scene)
            Assert.NotNull(lLevel.Field.GetCandidate());
            // the view's Swap, as a piece's drag onto its neighbour raises it, until one makes a move
            foreach (var i in lLevel.Field.Matrix.Objects.ToList())
                foreach (var j in lLevel.Field.Matrix.GetNearObjects(i).ToList())
                    if (lStatistics.MovesLeft == lMoves)
                        Call(lLevel, "OnSwap", i, j);

            Assert.Equal(lMoves - 1, lStatistics.MovesLeft);
        }

        [Fact]
        public void ThePanelsApplyAnOwnedBoostAndInTestModeGiveAMove()
        {
            Enter(7, 40);
            var lLevel = Play();
            var lBoost = Data.Items.All[40];

            // the boost's preview on the field needs the scene's pieces: as the event system does, the error is logged
            try { mHost.Press<LevelBoostsPanelView>("OnBoost", lBoost); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            Assert.Equal(40, lLevel.Boost.Item.Id);
            Assert.NotNull(lLevel.Boost.Affected);
            mHost.Press<LevelBoostsPanelView>("OnBoostApply");
            Assert.Equal(0, lBoost.Count);

            var lMoves = lLevel.Field.Statistics.MovesLeft;
            mHost.Press<LevelTargetsPanelView>("OnMoveCheat");
            // The test mode's move cheat adds 5 moves.
            Assert.Equal(lMoves + 5, lLevel.Field.Statistics.MovesLeft);
        }

        [Fact]
        public void ThePauseTurnsMusicAndSoundOffAndOnAndLeavingLosesALifeAndRetryReopensTheEnterWindow()
        {
            Enter(4);
            var lLives = Data.Resources.Lives;
            Play();

            // the music and sound toggles raise the panel's handlers with their state
            mHost.Press<LevelPausePanelView>("OnMusic", false);
            mHost.Press<LevelPausePanelView>("OnSound", false);
            Assert.Equal(0f, AudioManager.Instance.musicVolume);
            Assert.Equal(0f, AudioManager.Instance.soundVolume);
            mHost.Press<LevelPausePanelView>("OnMusic", true);
            mHost.Press<LevelPausePanelView>("OnSound", true);
            Assert.Equal(1f, AudioManager.Instance.musicVolume);
            Assert.Equal(1f, AudioManager.Instance.soundVolume);

            mHost.Press<LevelPausePanelView>("OnLeave");
            mHost.Press<LevelExitWindow>("OnExit");
            Assert.NotNull(mHost.Find<LevelLoseWindow>());
            // Leaving mid-level costs a life.
            Assert.Equal(lLives - 1, Data.Resources.Lives);

            mHost.Press<LevelLoseWindow>("OnRetry");
            mHost.SceneLoaded();
            Assert.Equal(4, mHost.Find<LevelEnterWindow>().Level.Id);
        }

        [Fact]
        public void OutOfMovesSellsMovesAndClosedLosesTheLevel()
        {
            Enter(4);
            var lLevel = Play();
            var lCoins = Data.Currency;

            SpendMoves(lLevel);
            // the product's entry raises the window's buy handler
            mHost.Press<LevelTargetsFailWindow>("OnBuy", mHost.Game.Model.StaticData.Items[13]);
            Assert.Null(mHost.Find<LevelTargetsFailWindow>());
            Assert.Equal(5, lLevel.Field.Statistics.MovesLeft);
            Assert.Equal(lCoins - 9, Data.Currency);

            SpendMoves(lLevel);
            mHost.Press<LevelTargetsFailWindow>("OnClose");
            Assert.NotNull(mHost.Find<LevelLoseWindow>());
            // Closing the offer with no moves left loses the level, which stays unfinished.
            Assert.False(Level(4).IsFinished);
        }

        [Fact]
        public void MetTargetsShowTheWinRibbonThenTheWinWindowThenTheMapsProgress()
        {
            Enter(4);
            var lLevel = Play();

            Win(lLevel, 0);

            Assert.True(Level(4).IsFinished);
            // The win made level 5 current.
            Assert.Equal(5, Data.Levels.Current.Id);
            mHost.Press<LevelWinWindow>("OnClose");
            mHost.SceneLoaded();
            Assert.True(mHost.Presenter.Child<AreaPresenter>().IsProgress);
        }

        [Fact]
        public void AWinPastFriendsOpensTheirShareWindowsAndShareShares()
        {
            // boris has played this level, anna got as far as it; the player signs in
            Friend("boris", 4);
            Friend("anna", 3);
            // The player signs in after the friends, so their synced levels are there to compare
            // against.
            mHost.Run(() => { mHost.Game.Viral.Login(); Data.Login(); });
            Enter(4);

            // a target more than the level needs is a better score than boris's one star
            Win(Play(), 1);

            Assert.Equal("boris", mHost.Find<ViralFriendBeatWindow>().Friend.Profile.Id);
            Assert.Equal("anna", mHost.Find<ViralFriendPassWindow>().Friend.Id);
            mHost.Press<ViralFriendPassWindow>("OnShare");
            mHost.Press<ViralFriendBeatWindow>("OnShare");
            // Posts are published in the order of the presses, not the order the windows opened.
            Assert.Equal(new[] { "FriendPass 4 anna", "FriendBeat 4 boris" }, ((SocialNetwork)mHost.Game.Viral).Published);
            Assert.Null(mHost.Find<ViralFriendPassWindow>());
            Assert.Null(mHost.Find<ViralFriendBeatWindow>());
        }

        [Fact]
        public void TheWinsChecksOpenTheRecordMedalAndEpisodeWindows()
        {
            Enter(10);
            var lLevel = Play();

            // the collection level's first win: its first medal, no record, the episode goes on
            Win(lLevel, 0);
            Assert.Equal(new[] { "ViralNewCollectionWindow" }, Shared());
            // won again: three stars instead of one, then a better score for the same three
            Replay(lLevel, 2);
            Assert.Equal(new[] { "ViralNewCollectionWindow", "ViralNewRecordWindow" }, Shared());
            Replay(lLevel, 1);
            Assert.Equal(new[] { "ViralNewRecordWindow" }, Shared());
            // the checks of a win that moved the current level from 15 into the next episode
            mHost.Run(() =>
            {
                // The rating is read before GainLevel(15) changes the data.
                var lRating = Data.Friends.GetLevelRating(10);
                Data.GainLevel(15);
                // A win presenter made directly runs a win's checks for level 15 without playing
                // it.
                lLevel.Create(new LevelWinPresenter(Level(15), lRating));
            });
            mHost.Settle();
            // Gaining level 15 completes episode 1.
            Assert.Equal(1, mHost.Find<ViralEpisodeCompleteWindow>().Episode);
            mHost.Press<ViralEpisodeCompleteWindow>("OnShare");
            Assert.Equal(new[] { "EpisodeComplete 1" }, ((SocialNetwork)mHost.Game.Viral).Published);
        }
    }
}
