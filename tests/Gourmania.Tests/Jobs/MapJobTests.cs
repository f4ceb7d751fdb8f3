/*
 * Drives the map screen's flows end to end through a GameHost, pressing view handlers by name the
 * way the scene's buttons would. Each test gets its own host: the constructor boots it to the menu
 * and gives level 1, and Dispose tears it down. Map() must run before any press on an AreaView or
 * map panel, because it presses Play and completes the scene load. Results are read from the user
 * data, from the top of the window queue, and from the stubs behind the game's Viral and Billing.
 * Some popups are created by hand, under the presenter that would create them.
 */
using System;
using System.IO;
using System.Linq;
using CyvoVia.Gourmania.Model;
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.Model.Static.Bank;
using CyvoVia.Gourmania.Model.Static.Levels;
using CyvoVia.Gourmania.Model.Static.Levels.Elements;
using CyvoVia.Gourmania.Model.User;
using CyvoVia.Gourmania.Model.User.Requests;
using CyvoVia.Gourmania.Presentation.Area;
using CyvoVia.Gourmania.Presentation.Game;
using CyvoVia.Gourmania.Stubs;
using CyvoVia.Gourmania.View;
using CyvoVia.Gourmania.View.Area;
using CyvoVia.Gourmania.View.Common;
using CyvoVia.Gourmania.View.Game;
using CyvoVia.Gourmania.View.Level;
using CyvoVia.Gourmania.View.Viral;
using Gourmania.Tests.Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Gourmania.Tests.Jobs
{
    /// <summary>
    /// The map's jobs and the shared popups. The map's scene is not written: the map is entered from the menu as a player
    /// does, and its level and episode taps call the map view's handlers that the scene's entries call. Popups whose
    /// creator is not on the map here are created where their creator creates them.
    /// </summary>
    [Collection("Engine")]
    public sealed class MapJobTests : IDisposable
    {
        private readonly GameHost mHost = new GameHost();

        public MapJobTests()
        {
            // Level 1 is gained only after the menu is up, so that Play leads to the map rather
            // than into the first level, as the menu tests show.
            mHost.RunUntil<MenuView>();
            mHost.Run(() => Data.GainLevel(1));
        }

        public void Dispose()
        {
            mHost.Dispose();
        }

        /// <summary>
        /// The cast fails if the model's user data is not a MobileUserData, and the test stops
        /// there.
        /// </summary>
        private MobileUserData Data
        {
            get { return (MobileUserData)mHost.Game.Model.UserData; }
        }

        /// <summary>
        /// The cast fails if the game's Viral is not the SocialNetwork stub, whose Published list
        /// the sharing tests read.
        /// </summary>
        private SocialNetwork Viral
        {
            get { return (SocialNetwork)mHost.Game.Viral; }
        }

        /// <summary>
        /// The order matters: the press starts the scene change, SceneLoaded finishes it, and only
        /// then does the area presenter exist as a child. The presenter is returned so a test can
        /// create popups under it.
        /// </summary>
        private AreaPresenter Map()
        {
            mHost.Press<MenuView>("OnPlay");
            mHost.SceneLoaded();
            return mHost.Presenter.Child<AreaPresenter>();
        }

        private void AssertOnTop(Window pWindow)
        {
            // The null check comes first, so a window that never opened fails the assertion
            // instead of being passed to IsTopWindow.
            Assert.True(pWindow != null && mHost.Game.WindowQueue.IsTopWindow(pWindow));
        }

        [Fact]
        public void TappingALevelOpensItsEnterWindow()
        {
            Map();

            // Levels.All is looked up by key 2.
            mHost.Press<AreaView>("OnPathEntryClick", Data.Levels.All[2]);

            AssertOnTop(mHost.Find<LevelEnterWindow>());
        }

        [Fact]
        public void ALockedEpisodeIsAskedForWatchedForAndBought()
        {
            // the select-friends prefab as the editor wires it: a list and a friend entry with its toggle
            var lPrefab = mHost.Controller.Views.Viral.SelectFriends;
            // The window's layout and entry prefab are wired before Map(), so the select-friends
            // window later built from this prefab can list friends.
            var lFriends = lPrefab.AddComponent<SelectFriendsWindow>();
            lFriends.FriendsLayout = new GameObject("Friends").transform;
            lFriends.FriendsLayout.SetParent(lPrefab.transform, false);
            // The entry carries a Toggle because the entry found below is chosen through its
            // toggle field.
            lFriends.FriendEntryPrefab = new GameObject("Friend", typeof(Toggle), typeof(SelectFriendEntry));
            lFriends.FriendEntryPrefab.transform.SetParent(lPrefab.transform, false);
            Map();
            var lEpisode = Data.Episodes.All[2];

            mHost.Press<AreaView>("OnEpisodeEntryClick", lEpisode);
            AssertOnTop(mHost.Find<EpisodeLockWindow>());

            mHost.Press<EpisodeLockWindow>("OnAdvertising");
            // Watching the ad adds one "ad" helper to the episode.
            Assert.Equal(new[] { "ad" }, lEpisode.FriendsHelp);

            // asking signs in and lets the player choose the friends
            mHost.Press<EpisodeLockWindow>("OnAsk");
            Assert.True(Data.IsLogged);
            // Single throws unless exactly one listed entry has the id "anna".
            mHost.Find<SelectFriendsWindow>().FriendsLayout.GetComponentsInChildren<SelectFriendEntry>().Single(i => i.Entry.Id == "anna").toggle.isOn = true;
            mHost.Press<SelectFriendsWindow>("OnSend");
            Assert.Contains(Data.Requests.Requests, i => i.Status == UserRequestStatus.Out && i.FriendId == "anna");
            Assert.Null(mHost.Find<SelectFriendsWindow>());

            // The price is read before buying because the balance is checked against it. For
            // example, a price of 10 takes the starting 38 coins down to 28.
            var lPrice = lEpisode.Price.Count;
            mHost.Press<EpisodeLockWindow>("OnBuy");
            Assert.True(lEpisode.IsAvalible);
            Assert.Equal(38 - lPrice, Data.Currency);
            Assert.Null(mHost.Find<EpisodeLockWindow>());
            // Once the episode is unlocked, its level's enter window takes the top of the queue.
            AssertOnTop(mHost.Find<LevelEnterWindow>());
        }

        [Fact]
        public void ARecipeInTheCollectionsOpensItsLevel()
        {
            Map();

            mHost.Press<AreaBottomPanelView>("OnCollections");
            AssertOnTop(mHost.Find<CollectionsWindow>());
            // The first level of the Collection type stands in for a recipe picked in the window.
            mHost.Press<CollectionsWindow>("OnLevel", Data.Levels.All.Values.First(i => i.Level.Type == LevelType.Collection));

            Assert.Null(mHost.Find<CollectionsWindow>());
            AssertOnTop(mHost.Find<LevelEnterWindow>());
        }

        [Fact]
        public void TheDailyBonusIsSharedAndTakenOnClose()
        {
            // The model's clock is moved forward before the map opens, so that entering the map
            // brings up the daily bonus window.
            mHost.Run(() => ((MobileModel)mHost.Game.Model).Time += 86400);
            Map();

            AssertOnTop(mHost.Find<DailyBonusWindow>());
            mHost.Press<DailyBonusWindow>("OnShare");

            Assert.Equal(new[] { "DailyAward 1" }, Viral.Published);
            Assert.Null(mHost.Find<DailyBonusWindow>());
            // Sharing closes the window and takes the bonus: 38 coins become 48.
            Assert.Equal(48, Data.Currency);
            // The bonus also drops an entry on screen to be collected.
            Assert.NotNull(mHost.Find<DropEntry>());
        }

        [Fact]
        public void ANotificationGiftIsTakenOnClose()
        {
            Map();
            // nothing creates it here: it goes where it takes the gift, under the game
            mHost.Run(() => mHost.Presenter.Create(new NotificationGiftPresenter(mHost.Game.Model.StaticData.Items[13], 2)));
            // Settle lets the created presenter open its window before the press looks for it.
            mHost.Settle();

            mHost.Press<NotificationGiftWindow>("OnClose");

            // The count matches the 2 passed to the presenter.
            Assert.Equal(2, Data.Items.All[13].Count);
            Assert.Null(mHost.Find<NotificationGiftWindow>());
        }

        [Fact]
        public void ANewBoostIsShared()
        {
            var lMap = Map();
            // as the map does after a win that reaches the boost's level
            mHost.Run(() => lMap.Create(new BoostOpenPresenter(mHost.Game.Model.StaticData.Items[13])));
            mHost.Settle();
            AssertOnTop(mHost.Find<BoostOpenWindow>());

            mHost.Press<BoostOpenWindow>("OnShare");

            Assert.Equal(new[] { "OpenBoost 13" }, Viral.Published);
            Assert.Null(mHost.Find<BoostOpenWindow>());
        }

        [Fact]
        public void AFairIsEnteredPlayedAndRecordedWhenFinished()
        {
            // a fair comes on display past level 10, as the user data's load brings it on
            mHost.Run(() => { Data.GainLevel(10); Data.Fairs.UpdateFairs(); });
            // Single requires that exactly one fair is on display after the update.
            var lFair = Data.Fairs.All.Values.Single(i => i.IsDisplay);
            Map();

            mHost.Press<AreaFairsPanelView>("OnFair", lFair);
            AssertOnTop(mHost.Find<FairEnterWindow>());
            mHost.Press<FairEnterWindow>("OnEnter");
            mHost.SceneLoaded();
            // The fair's own scene replaces the area view: it is active and the AreaView is gone.
            Assert.True(mHost.Find<AreaFairView>().IsSceneActiveted);
            Assert.Null(mHost.Find<AreaView>());
            // Fair levels are tapped through the fair view, keyed here by 1.
            mHost.Press<AreaFairView>("OnPathEntryClick", lFair.Levels[1]);
            AssertOnTop(mHost.Find<LevelEnterWindow>());
            mHost.Press<LevelEnterWindow>("OnClose");
            mHost.Press<AreaFairView>("OnQuit");
            mHost.SceneLoaded();
            Assert.Null(mHost.Find<AreaFairView>());
            Assert.NotNull(mHost.Find<AreaView>());

            // its levels won, as the level records a win
            mHost.Run(() =>
            {
                foreach (var lLevel in lFair.Levels.Values)
                {
                    // Collecting NeededObjects of colour 1 meets the targets, so the stop with
                    // true below records a win. Each level is started before it is stopped.
                    var lStatistics = new PlayFieldStatistics(lLevel.Level);
                    lStatistics.OnCollect(LevelElementType.Common1, lStatistics.NeededObjects);
                    Data.StartLevel(lLevel, null);
                    Data.StopLevel(lLevel, lStatistics, true);
                }
            });
            mHost.Press<AreaFairsPanelView>("OnFair", lFair);
            mHost.Press<FairEnterWindow>("OnEnter");
            mHost.SceneLoaded();
            // Entering a fair whose levels are all won shows the finish window instead of the fair
            // scene.
            AssertOnTop(mHost.Find<FairFinishWindow>());
            mHost.Press<FairFinishWindow>("OnClose");

            Assert.Null(mHost.Find<FairFinishWindow>());
            // Closing the finish window takes the fair off display.
            Assert.False(lFair.IsDisplay);
            // the next start's user data, from the same folder
            var lNext = new MobileModel { DataStorage = new DataStorage(), NetworkStorage = new NetworkStorage(), Language = "en", DocumentsPath = mHost.Folder };
            using (lNext)
            {
                // Static data is loaded before user data, as the first model does.
                GameHost.Run(lNext, () => { lNext.LoadStaticData(null); lNext.LoadUserData(null); });
                Assert.False(lNext.UserData.Fairs.All[lFair.Id].IsDisplay);
            }
        }

        [Fact]
        public void AFriendsRequestIsAnswered()
        {
            // anna's phone: she has lost a life and asks the player for one
            var lAnna = new MobileModel { DataStorage = new DataStorage(), NetworkStorage = new NetworkStorage(), ServerAddress = mHost.Server.Address, Language = "en" };
            lAnna.DocumentsPath = Directory.CreateDirectory(Path.Combine(mHost.Folder, "anna")).FullName;
            // Anna's profile lists "player" as her friend, the id her request is sent to.
            lAnna.UserData.Viral = new SocialNetwork("token-anna", new SocialProfile { Id = "anna" }, new SocialProfile { Id = "player" });
            using (lAnna)
            {
                var lData = lAnna.UserData;
                // The first run loads her data and signs her in to both the network and the
                // server. The second loses a level and asks "player" for a life.
                GameHost.Run(lAnna, () =>
                {
                    lAnna.LoadStaticData(null);
                    lAnna.LoadUserData(null);
                    lData.Viral.Login();
                    lData.Login();
                });
                GameHost.Run(lAnna, () =>
                {
                    lData.StartLevel(lData.Levels.Current, null);
                    lData.StopLevel(lData.Levels.Current, null, false);
                    lData.Requests.Request(UserRequest.CreateLife(), "player");
                });
            }
            // The player must be signed in before the map opens, for the request to arrive.
            mHost.Run(() => { Viral.Login(); Data.Login(); });
            Map();
            Assert.Equal(1, Data.Requests.InRequestsCount);

            mHost.Press<AreaBottomPanelView>("OnRequests");
            AssertOnTop(mHost.Find<RequestsWindow>());
            // Answering the single incoming request removes it from the count.
            mHost.Press<RequestsWindow>("OnSend", Data.Requests.InRequests.Single());

            Assert.Equal(0, Data.Requests.InRequestsCount);
        }

        [Fact]
        public void EscapeOnTheMapAsksAndQuits()
        {
            Map();
            var lQuit = false;
            Action lQuitting = () => lQuit = true;
            // Application.quitting is static, so the handler is removed in finally; otherwise it
            // would outlive this test.
            Application.quitting += lQuitting;
            try
            {
                // One frame is run with Escape pressed, and Settle lets the confirm window open.
                Engine.RunFrame(KeyCode.Escape);
                mHost.Settle();
                AssertOnTop(mHost.Find<ConfirmWindow>());

                mHost.Press<ConfirmWindow>("OnApply");

                Assert.True(lQuit);
                // Applying the confirmation both raises quitting and ends the game.
                Assert.False(mHost.Game.IsAlive);
            }
            finally
            {
                Application.quitting -= lQuitting;
            }
        }

        [Fact]
        public void TheBankSellsOnlyWhatIsPaidAndGivesACoinForAnAd()
        {
            // The Store stub refuses a purchase until Pay marks the product as paid.
            var lStore = (Store)mHost.Game.Billing;
            Map();
            mHost.Press<AreaTopPanelView>("OnBank");
            AssertOnTop(mHost.Find<BankWindow>());

            mHost.Press<BankWindow>("OnBuy", new BankProduct("life_3_10"));
            // The unpaid purchase leaves the balance at 38.
            Assert.Equal(38, Data.Currency);
            lStore.Pay("life_3_10");
            mHost.Press<BankWindow>("OnBuy", new BankProduct("life_3_10"));
            // The paid purchase adds 10 coins and closes the bank.
            Assert.Equal(48, Data.Currency);
            Assert.Null(mHost.Find<BankWindow>());

            mHost.Press<AreaTopPanelView>("OnBank");
            mHost.Press<BankWindow>("OnAdvertising");
            // The ad adds one coin, 48 to 49, and closes the bank.
            Assert.Equal(49, Data.Currency);
            Assert.Null(mHost.Find<BankWindow>());
        }

        [Fact]
        public void DroppedCoinsCountOnceCollected()
        {
            Map();
            mHost.Press<AreaTopPanelView>("OnBank");
            mHost.Press<BankWindow>("OnAdvertising");
            var lPanel = mHost.Find<AreaTopPanelView>();
            // The coin is already counted in the data, but the top panel still shows 38 until the
            // dropped coin is collected.
            Assert.Equal(39, Data.Currency);
            Assert.Equal(38, lPanel.Currency);

            mHost.Press<DropEntry>("OnCollect");
            // The 30 frames let the collect animation finish before Settle.
            for (var i = 0; i < 30; i++)
                Engine.RunFrame();
            mHost.Settle();

            Assert.Null(mHost.Find<DropEntry>());
            Assert.Equal(39, lPanel.Currency);
        }

        [Fact]
        public void LivesComeForAnAdAndForCoins()
        {
            mHost.Run(() =>
            {
                // Two lost levels cost lives, so the add-lives window has lives to refill.
                for (var i = 0; i < 2; i++)
                {
                    Data.StartLevel(Data.Levels.Current, null);
                    Data.StopLevel(Data.Levels.Current, null, false);
                }
            });
            Map();

            mHost.Press<AreaTopPanelView>("OnLivesAdd");
            AssertOnTop(mHost.Find<LivesAddWindow>());
            mHost.Press<LivesAddWindow>("OnAdvertising");
            // The ad restores one life, and buying with coins restores another.
            Assert.Equal(4, Data.Resources.Lives);
            Assert.Null(mHost.Find<LivesAddWindow>());

            mHost.Press<AreaTopPanelView>("OnLivesAdd");
            mHost.Press<LivesAddWindow>("OnBuyItem");
            Assert.Equal(5, Data.Resources.Lives);
            Assert.True(Data.Currency < 38);
            Assert.Null(mHost.Find<LivesAddWindow>());
        }
    }
}
