using System;
using System.IO;
using System.Threading.Tasks;
using CyvoVia.Gourmania.Model;
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.Model.Static.Levels.Elements;
using CyvoVia.Gourmania.Model.User;
using CyvoVia.Gourmania.Stubs;
using CyvoVia.Gourmania.View;
using Xunit;

namespace Gourmania.Tests.User
{
    /// <summary>
    /// The user model through MobileModel, on the shipped data and a database in a temporary folder.
    /// </summary>
    public sealed class UserModelTests : IDisposable
    {
        /// <summary>
        /// a fresh folder per test instance, so tests never share a database file
        /// </summary>
        private readonly string mFolder = Path.Combine(Path.GetTempPath(), "gourmania-user-" + Guid.NewGuid().ToString("N"));
        private MobileModel mModel;

        public UserModelTests()
        {
            Directory.CreateDirectory(mFolder);
            Open();
        }

        public void Dispose()
        {
            // the model goes first, while its database folder still exists
            mModel.Dispose();
            Directory.Delete(mFolder, true);
        }

        private UserData Data
        {
            get { return mModel.UserData; }
        }

        // As the start object and the preloader do: create, hand the services, load on the model thread.
        private void Open()
        {
            mModel = new MobileModel { DataStorage = new DataStorage(), NetworkStorage = new NetworkStorage(), DocumentsPath = mFolder, Language = "en" };
            mModel.UserData.Viral = new SocialNetwork("token-me", new SocialProfile { Id = "me" });
            // loading happens on the model thread, as the model's calls all do here
            Run(() => { mModel.LoadStaticData(null); mModel.LoadUserData(null); });
        }

        private void Run(Action pAction)
        {
            Run(() => { pAction(); return 0; });
        }

        // Runs on the model thread and waits for it; what the action throws is thrown here.
        private T Run<T>(Func<T> pFunc)
        {
            var lResult = new TaskCompletionSource<T>();
            mModel.Run(() =>
            {
                try { lResult.SetResult(pFunc()); }
                catch (Exception e) { lResult.SetException(e); }
            });
            // bounded wait: a stalled model thread fails the test after 20 seconds instead of
            // hanging it
            Assert.True(((IAsyncResult)lResult.Task).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(20)), "model thread timed out");
            // GetResult rethrows the action's own exception, not an AggregateException, so
            // Assert.Throws<ModelException> sees it
            return lResult.Task.GetAwaiter().GetResult();
        }

        private void Wait(long pSeconds)
        {
            // model time counts in seconds; changing it on the model thread keeps it in step with
            // the model's other calls
            Run(() => { mModel.Time = mModel.Time + pSeconds; });
        }

        private void Lose()
        {
            var lLevel = Data.Levels.Current;
            Run(() => { Data.StartLevel(lLevel, null); Data.StopLevel(lLevel, null, false); });
        }

        [Fact]
        public void AWinSurvivesReload()
        {
            var lLevel = Data.Levels.Current;
            var lStatistics = new PlayFieldStatistics(lLevel.Level);
            // multiplying before dividing rounds down only once: 7 needed gives 10 collected, 20
            // needed gives 30
            lStatistics.OnCollect(LevelElementType.Common1, lStatistics.NeededObjects * 3 / 2);
            Run(() => { Data.StartLevel(lLevel, null); Data.StopLevel(lLevel, lStatistics, true); });

            // reopening from the same folder proves the win was written to the database, not only
            // held in memory
            mModel.Dispose();
            Open();
            Assert.Equal(lStatistics.Score, Data.Levels.All[1].BestScore);
            Assert.Equal(2, Data.Levels.All[1].BestStars);
            Assert.Equal(2, Data.Levels.Current.Id);
        }

        [Fact]
        public void LosingTakesALifeThatComesBackWithTime()
        {
            Lose();
            // a life comes back after 1800 seconds: at 1799 it is still missing, one second later
            // it is back
            Wait(1799);
            Run(Data.OnUpdate);
            Assert.Equal(4, Data.Resources.Lives);
            Wait(1);
            Run(Data.OnUpdate);
            Assert.Equal(5, Data.Resources.Lives);

            // five losses spend all five lives, so starting another level is refused
            for (var i = 0; i < 5; i++)
                Lose();
            Assert.False(Data.IsEnoughLives());
            Assert.Throws<ModelException>(() => Run(() => Data.StartLevel(Data.Levels.Current, null)));
        }

        [Fact]
        public void BuyingWithoutEnoughCoinsThrows()
        {
            var lHelp = Data.Items.All[49];
            // 38 coins: two at 15 are enough, three are not
            Assert.True(Data.IsEnoughItems(lHelp.Item.Price, 2));
            Assert.False(Data.IsEnoughItems(lHelp.Item.Price, 3));
            // a refused purchase must leave both the coins and the item count untouched
            Assert.Throws<ModelException>(() => Run(() => Data.Buy(lHelp, lHelp.Item.Price, 3)));
            Assert.Equal(38, Data.Currency);
            Assert.Equal(0, lHelp.Count);
        }

        [Fact]
        public void OpeningAnEpisodeForCoinsKeepsIt()
        {
            var lEpisode = Data.Episodes.All[2];
            Run(() => Data.OpenEpisode(lEpisode, true));
            // an episode already open cannot be opened a second time
            Assert.Throws<ModelException>(() => Run(() => Data.OpenEpisode(lEpisode, true)));

            mModel.Dispose();
            Open();
            Assert.True(Data.Episodes.All[2].IsOpen);
        }

        [Fact]
        public void DailyBonusComesTheDayAfterInstallOncePerDay()
        {
            // nothing is due on the install day itself
            Assert.Throws<ModelException>(() => Run(Data.TakeDailyBonus));

            // the first day's take is the map's job test
            Wait(86400);
            Run(Data.TakeDailyBonus);
            // a take marks the day, so a second one the same day is refused
            Assert.Throws<ModelException>(() => Run(Data.TakeDailyBonus));

            Wait(86400);
            // the second day's bonus is number 1, which gives one of item 40
            Assert.Equal(1, Data.Resources.BonusDay);
            Run(Data.TakeDailyBonus);
            Assert.Equal(1, Data.Items.All[40].Count);
        }

        [Fact]
        public void ABoostsAdvertisingGiftGivesTheBoostForNothing()
        {
            // the bank's, a life's and an episode's are the map's job tests
            var lBoost = Data.Items.All[40];
            Run(() => Data.TakeAdvertisingGift(GiftAdvertisingType.Boost, lBoost));
            Assert.Equal(1, lBoost.Count);
            Assert.Equal(38, Data.Currency);
        }
    }
}
