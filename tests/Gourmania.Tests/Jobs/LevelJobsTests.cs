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
    }
}
