using System;
using System.Linq;
using System.Reflection;
using CyvoVia.Gourmania.Model.Play.Objects;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.Presentation.Area;
using CyvoVia.Gourmania.Presentation.Level;
using CyvoVia.Gourmania.View.Game;
using CyvoVia.Gourmania.View.Level;
using CyvoVia.Gourmania.View.Level.Panels;
using CyvoVia.Gourmania.View.Level.Ribbons;
using Gourmania.Tests.Start;
using Xunit;

namespace Gourmania.Tests.Jobs
{
    /// <summary>
    /// The level's jobs, from its enter window on, through the start, the real views and the shipped data. The map and
    /// the level are scenes that are not written: the map is left at its presenter (a tap on a level is
    /// AreaPresenter.OnLevel), and where the level's result waits for the field's animation, the test does what its end
    /// does.
    /// </summary>
    [Collection("Engine")]
    public sealed class LevelJobsTests : IDisposable
    {
        private readonly GameHost mHost = new GameHost();

        public void Dispose()
        {
            mHost.Dispose();
        }

        private UserLevel Level(int pId)
        {
            return mHost.UserData.Levels.All[pId];
        }

        private int Coins
        {
            get { return mHost.UserData.Currency; }
        }

        // With pLevel the current one and one of each of pBoosts, the menu's Play opens the map; a tap on pLevel opens
        // its enter window.
        private LevelEnterWindow Enter(int pLevel, params int[] pBoosts)
        {
            var lMenu = mHost.Boot<MenuView>();
            mHost.Model(() =>
            {
                mHost.UserData.GainLevel(pLevel - 1);
                foreach (var i in pBoosts)
                    mHost.UserData.GainItem(mHost.UserData.Items.All[i], 1);
            });
            lMenu.OnPlay();
            mHost.SceneLoaded();
            var lArea = mHost.Presenter.Child<AreaPresenter>();
            mHost.Model(() => lArea.OnLevel(Level(pLevel)));
            return mHost.RunUntil<LevelEnterWindow>();
        }

        // Play on the enter window, then the targets ribbon's close (its timer's call) starts the game.
        private LevelPresenter Play(LevelEnterWindow pEnter)
        {
            pEnter.OnEnter();
            mHost.SceneLoaded();
            var lRibbon = mHost.RunUntil<LevelTargetsRibbon>();
            lRibbon.OnClose();
            mHost.RunUntil(() => !lRibbon.Alive, "targets ribbon");
            return mHost.Presenter.Child<LevelPresenter>();
        }

        // The handler that a button of the view reaches through one of its entries.
        private static void Press(object pView, string pHandler, params object[] pArguments)
        {
            pView.GetType().GetMethod(pHandler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pView, pArguments);
        }

        // A tap as the event system delivers it: what the handler throws is logged and the frame goes on.
        private static void Tap(Action pHandler)
        {
            try { pHandler(); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }

        private void LoseAllLives()
        {
            mHost.Model(() =>
            {
                while (mHost.UserData.IsEnoughLives())
                {
                    mHost.UserData.StartLevel(Level(1), null);
                    mHost.UserData.StopLevel(Level(1), null, false);
                }
            });
        }

        [Fact]
        public void EnterWindowSellsAMissingStartBoostThatTheLevelThenStartsWith()
        {
            var lEnter = Enter(5);
            var lBoost = mHost.UserData.Items.All[43];
            var lCoins = Coins;

            Press(lEnter, "OnBoost", lBoost);
            mHost.RunUntil<BoostAddWindow>().OnBuy();
            mHost.RunUntil(() => mHost.View<BoostAddWindow>() == null, "boost bought");
            Assert.Equal(1, lBoost.Count);
            Assert.Equal(lCoins - 6, Coins);

            var lLevel = Play(lEnter);
            Assert.Equal(5, lLevel.Level.Id);
            Assert.Equal(Level(5).Level.Moves + 3, lLevel.Field.Statistics.MovesLeft);
            mHost.RunUntil(() => lBoost.Count == 0, "start boost used");
        }

        [Fact]
        public void EnterWindowShowsItsTutorialAndWithoutLivesOffersLives()
        {
            var lEnter = Enter(23, 42);

            // the boost tutorial holds the model thread until it is dismissed
            mHost.RunUntil<TutorialView>().OnContinue();
            mHost.RunUntil(() => mHost.View<TutorialView>() == null, "tutorial");
            LoseAllLives();

            lEnter.OnEnter();
            mHost.RunUntil<LivesAddWindow>();
            Assert.Null(mHost.Presenter.Child<LevelPresenter>());
        }

        [Fact]
        public void BossLevelStartsWithBoughtHelp()
        {
            var lEnter = Enter(15);
            var lCoins = Coins;

            lEnter.OnEnter();
            mHost.RunUntil<BossHelpWindow>().OnBuy();
            mHost.SceneLoaded();

            Assert.Equal(lCoins - 20, Coins);
            mHost.RunUntil<LevelTargetsRibbon>();
            Assert.Equal(15, mHost.Presenter.Child<LevelPresenter>().Level.Id);
        }

        // What the moves' animation ends in: the moves are spent and the finish checked.
        private static void SpendMoves(LevelPresenter pLevel)
        {
            while (pLevel.Field.Statistics.MovesLeft > 0)
                pLevel.Field.Statistics.OnMove();
            pLevel.CheckFinish();
        }

        [Fact]
        public void TargetsRibbonStartsTheGameWhereASwapMakesAMove()
        {
            var lLevel = Play(Enter(4));
            var lStatistics = lLevel.Field.Statistics;
            var lMoves = lStatistics.MovesLeft;

            Assert.True((bool)typeof(LevelView).GetProperty("GameStarted", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mHost.View<LevelView>()));
            // the idle hint's candidate; the hint's timer starts with the scene
            Assert.NotNull(lLevel.Field.GetCandidate());
            // the view's Swap, as a drag of a piece onto its neighbour raises it, until one makes a move
            foreach (var i in lLevel.Field.Matrix.Objects.ToList())
                foreach (var j in lLevel.Field.Matrix.GetNearObjects(i).ToList())
                    if (lStatistics.MovesLeft == lMoves)
                        Press(lLevel, "OnSwap", i, j);

            Assert.Equal(lMoves - 1, lStatistics.MovesLeft);
        }

        [Fact]
        public void PanelsApplyAnOwnedBoostAndInTestModeGiveAMove()
        {
            var lLevel = Play(Enter(7, 40));
            var lBoost = mHost.UserData.Items.All[40];
            var lBoosts = mHost.View<LevelBoostsPanelView>();

            // the boost's preview on the field needs the scene's pieces
            Tap(() => lBoosts.OnBoost(lBoost));
            Assert.Equal(40, lLevel.Boost.Item.Id);
            Assert.NotNull(lLevel.Boost.Affected);
            lBoosts.OnBoostApply();
            mHost.RunUntil(() => lBoost.Count == 0, "boost applied");

            var lMoves = lLevel.Field.Statistics.MovesLeft;
            mHost.View<LevelTargetsPanelView>().OnMoveCheat();
            Assert.Equal(lMoves + 5, lLevel.Field.Statistics.MovesLeft);
        }

        [Fact]
        public void LeavingFromThePauseLosesALifeAndRetryReopensTheEnterWindow()
        {
            var lEnter = Enter(4);
            var lLives = mHost.UserData.Resources.Lives;
            Play(lEnter);

            mHost.View<LevelPausePanelView>().OnLeave();
            mHost.RunUntil<LevelExitWindow>().OnExit();
            var lLose = mHost.RunUntil<LevelLoseWindow>();
            Assert.Equal(lLives - 1, mHost.UserData.Resources.Lives);

            lLose.OnRetry();
            mHost.SceneLoaded();
            Assert.Equal(4, mHost.RunUntil<LevelEnterWindow>().Level.Id);
        }

        [Fact]
        public void OutOfMovesSellsMovesAndClosedLosesTheLevel()
        {
            var lLevel = Play(Enter(4));
            var lCoins = Coins;

            SpendMoves(lLevel);
            Press(mHost.RunUntil<LevelTargetsFailWindow>(), "OnBuy", mHost.Game.Model.StaticData.Items[13]);
            mHost.RunUntil(() => mHost.View<LevelTargetsFailWindow>() == null, "moves bought");
            Assert.Equal(5, lLevel.Field.Statistics.MovesLeft);
            Assert.Equal(lCoins - 9, Coins);

            SpendMoves(lLevel);
            mHost.RunUntil<LevelTargetsFailWindow>().OnClose();
            mHost.RunUntil<LevelLoseWindow>();
            Assert.False(Level(4).IsFinished);
        }

        [Fact]
        public void MetTargetsShowTheWinRibbonThenTheWinWindowThenTheMapsProgress()
        {
            var lLevel = Play(Enter(4));
            var lTargets = mHost.View<LevelTargetsPanelView>();

            // the test mode's collect of a target, as often as it is needed
            foreach (var i in lLevel.Field.Level.Targets.NeedObjects)
                for (var j = 0; j < i.Value; j++)
                    lTargets.OnTargetCheat(i.Key);
            var lRibbon = mHost.RunUntil<LevelWinRibbon>();
            lRibbon.OnClose();
            mHost.RunUntil(() => !lRibbon.Alive, "win ribbon");
            // the mega booms' and the collect's animation end in the finish
            Press(lLevel, "OnFinish", true);

            var lWin = mHost.RunUntil<LevelWinWindow>();
            Assert.True(Level(4).IsFinished);
            Assert.Equal(5, mHost.UserData.Levels.Current.Id);
            lWin.OnClose();
            mHost.SceneLoaded();
            Assert.True(mHost.Presenter.Child<AreaPresenter>().IsProgress);
        }
    }
}
