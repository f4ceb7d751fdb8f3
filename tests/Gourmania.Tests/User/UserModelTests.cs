using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CyvoVia.Core;
using CyvoVia.Core.Serialization;
using CyvoVia.Gourmania.Model;
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.Model.Static.Levels.Elements;
using CyvoVia.Gourmania.Model.Storage;
using CyvoVia.Gourmania.Model.User;
using CyvoVia.Gourmania.Model.User.Requests;
using CyvoVia.Gourmania.Model.Viral;
using Xunit;

namespace Gourmania.Tests.User
{
    /// <summary>
    /// The user model through MobileModel, on the shipped data and a database in a temporary folder.
    /// </summary>
    public sealed class UserModelTests : IDisposable
    {
        private readonly string mFolder = Path.Combine(Path.GetTempPath(), "gourmania-user-" + Guid.NewGuid().ToString("N"));
        private readonly Viral mViral = new Viral();
        private readonly Server mServer = new Server();
        private MobileModel mModel;

        public UserModelTests()
        {
            Directory.CreateDirectory(mFolder);
            Open();
        }

        public void Dispose()
        {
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
            mModel = new MobileModel { DataStorage = new Storage(), NetworkStorage = mServer, DocumentsPath = mFolder, Language = "en" };
            mModel.UserData.Viral = mViral;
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
            Assert.True(((IAsyncResult)lResult.Task).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(20)), "model thread timed out");
            return lResult.Task.GetAwaiter().GetResult();
        }

        private void Wait(long pSeconds)
        {
            Run(() => { mModel.Time = mModel.Time + pSeconds; });
        }

        private void Lose()
        {
            var lLevel = Data.Levels.Current;
            Run(() => { Data.StartLevel(lLevel, null); Data.StopLevel(lLevel, null, false); });
        }

        [Fact]
        public void FirstRunGivesCoinsAndFullLives()
        {
            Assert.True(Data.IsLoaded);
            Assert.True(Data.IsFirstRun);
            Assert.Equal(38, Data.Currency);
            Assert.Equal(5, Data.Resources.Lives);
            Assert.True(Data.Resources.IsLivesFull);
            Assert.Equal(1, Data.Levels.Current.Id);
            Assert.Equal(-1, Data.Resources.BonusDay);
            Assert.Equal(2, Data.Fairs.All.Count);
        }

        [Fact]
        public void WinningSavesScoreOpensNextLevelAndSurvivesReload()
        {
            var lLevel = Data.Levels.Current;
            var lStatistics = new PlayFieldStatistics(lLevel.Level);
            lStatistics.OnCollect((LevelElementType)1, lStatistics.NeededObjects * 3 / 2);
            Run(() => { Data.StartLevel(lLevel, null); Data.StopLevel(lLevel, lStatistics, true); });

            Assert.Equal(2, lStatistics.Stars);
            Assert.Equal(lStatistics.Score, lLevel.BestScore);
            Assert.Equal(2, Data.Levels.Current.Id);
            Assert.Equal(5, Data.Resources.Lives);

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
            Assert.Equal(4, Data.Resources.Lives);
            Assert.Equal(1, Data.Levels.Current.Id);

            Wait(1799);
            Run(Data.OnUpdate);
            Assert.Equal(4, Data.Resources.Lives);
            Wait(1);
            Run(Data.OnUpdate);
            Assert.Equal(5, Data.Resources.Lives);

            for (var i = 0; i < 5; i++)
                Lose();
            Assert.False(Data.IsEnoughLives());
            Assert.Throws<ModelException>(() => Run(() => Data.StartLevel(Data.Levels.Current, null)));
        }

        [Fact]
        public void BuyingABoostSpendsCoins()
        {
            var lBoost = Data.Items.All[13];
            Run(() => Data.Buy(lBoost, lBoost.Item.Price, 1));
            Assert.Equal(38 - 9, Data.Currency);
            Assert.Equal(1, lBoost.Count);

            var lHelp = Data.Items.All[49];
            Assert.True(Data.IsEnoughItems(lHelp.Item.Price, 1));
            Assert.False(Data.IsEnoughItems(lHelp.Item.Price, 2));
            Assert.Throws<ModelException>(() => Run(() => Data.Buy(lHelp, lHelp.Item.Price, 2)));
            Assert.Equal(29, Data.Currency);
            Assert.Equal(0, lHelp.Count);
        }

        [Fact]
        public void OpeningAnEpisodeForCoinsKeepsIt()
        {
            var lEpisode = Data.Episodes.All[2];
            Assert.False(lEpisode.IsAvalible);
            Run(() => Data.OpenEpisode(lEpisode, true));
            Assert.True(lEpisode.IsAvalible);
            Assert.Equal(8, Data.Currency);
            Assert.Throws<ModelException>(() => Run(() => Data.OpenEpisode(lEpisode, true)));

            mModel.Dispose();
            Open();
            Assert.True(Data.Episodes.All[2].IsOpen);
        }

        [Fact]
        public void DailyBonusComesTheDayAfterInstallOncePerDay()
        {
            Assert.Throws<ModelException>(() => Run(Data.TakeDailyBonus));

            Wait(86400);
            Assert.False(Data.IsFirstRun);
            Assert.Equal(0, Data.Resources.BonusDay);
            Run(Data.TakeDailyBonus);
            Assert.Equal(38 + 10, Data.Currency);
            Assert.Throws<ModelException>(() => Run(Data.TakeDailyBonus));

            Wait(86400);
            Assert.Equal(1, Data.Resources.BonusDay);
            Run(Data.TakeDailyBonus);
            Assert.Equal(1, Data.Items.All[40].Count);
        }

        [Fact]
        public void EachAdvertisingGiftGivesItsReward()
        {
            Run(() => Data.TakeAdvertisingGift(GiftAdvertisingType.Bank, null));
            Assert.Equal(39, Data.Currency);

            Lose();
            Run(() => Data.TakeAdvertisingGift(GiftAdvertisingType.Life));
            Assert.Equal(5, Data.Resources.Lives);

            var lEpisode = Data.Episodes.All[2];
            Run(() => Data.TakeAdvertisingGift(GiftAdvertisingType.Episode, lEpisode));
            Assert.Equal(new[] { "ad" }, lEpisode.FriendsHelp);

            var lBoost = Data.Items.All[40];
            Run(() => Data.TakeAdvertisingGift(GiftAdvertisingType.Boost, lBoost));
            Assert.Equal(1, lBoost.Count);
            Assert.Equal(39, Data.Currency);
        }

        [Fact]
        public void RequestIsMadeAndAHelpTaken()
        {
            mViral.IsLogged = true;
            mServer.Helped = new Dictionary<string, object> { { "f1:" + (int)UserRequestType.RequestLife + ":1", "1" } };
            Lose();
            Run(Data.Login);
            Run(() => { });

            var lHelp = Data.Requests.Requests.Single();
            Assert.Equal(UserRequestStatus.Helped, lHelp.Status);
            Assert.Same(mViral.GetProfile("f1"), lHelp.Friend);
            Assert.Equal(1, Data.Requests.InRequestsCount);

            Run(() => Data.Requests.Request(UserRequest.CreateLife(), "f2"));
            Assert.Equal("wish" + (int)UserRequestStatus.Out, mServer.Action);
            Assert.Equal((int)UserRequestType.RequestLife, System.Convert.ToInt32(mServer.Body["type"]));
            Assert.Equal("f2", mServer.Body["fids"]);
            Assert.Contains(Data.Requests.Requests, i => i.Status == UserRequestStatus.Out && i.FriendId == "f2");
            Assert.False(Data.Requests.IsSendAvalible(UserRequest.CreateLife(), mViral.GetProfile("f2")));

            Run(() => Data.Requests.Request(lHelp));
            Assert.Equal("wish" + (int)UserRequestStatus.Helped, mServer.Action);
            Assert.Equal(5, Data.Resources.Lives);
            Assert.Equal(0, Data.Requests.InRequestsCount);
        }

        private sealed class Storage : IDataStorage
        {
            public byte[] Load(string pPath, Action<float> pProgress)
            {
                return File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", pPath));
            }
        }

        // The game server's answers, in process: a login key, the requests to the player, the wish answered.
        private sealed class Server : INetworkStorage
        {
            public IDictionary<string, object> Helped = new Dictionary<string, object>();
            public string Action;
            public IDictionary<string, object> Body;

            public bool IsInternetReachable
            {
                get { return true; }
            }

            public byte[] Request(string pUri, byte[] pData)
            {
                var lQuery = pUri.Substring(pUri.IndexOf('?') + 1).Split('&').Select(i => i.Split('=')).ToDictionary(i => i[0], i => Uri.UnescapeDataString(i[1]));
                Action = lQuery.ContainsKey("action") ? lQuery["action"] : null;
                Body = pData != null ? (IDictionary<string, object>)AmfSerializer.Deserialize(pData) : null;
                var lUser = new Dictionary<string, object> { { "items", new Dictionary<string, object> { { "3", 38 } } }, { "reqhlp", Helped } };
                if (Action == "wish0")
                    lUser = new Dictionary<string, object> { { "reqout", new Dictionary<string, object> { { Body["fids"] + ":" + Body["type"], "1" } } } };
                else if (Action != "sync")
                    lUser.Clear();
                byte[] lAnswer;
                AmfSerializer.Serialize(new Dictionary<string, object> { { "akey", "key" }, { "tm", Utils.UnixTime }, { "user", lUser } }, out lAnswer);
                return lAnswer;
            }
        }

        private sealed class Viral : IViral
        {
            private readonly Dictionary<string, IProfile> mProfiles = new Dictionary<string, IProfile>();

            public bool IsLogged { get; set; }
            public IProfile Me { get { return GetProfile("me"); } }
            public string Id { get { return "me"; } }
            public string Key { get { return "token"; } }
            public IDictionary<string, IProfile> Friends { get { return new Dictionary<string, IProfile>(); } }
            public event Action Logged { add { } remove { } }
            public bool Login() { return IsLogged; }
            public void Logout() { }
            public void InfoUpdate() { }
            public void PublishDailyAward(int pDay) { }
            public void PublishOpenBoost(int pItemId) { }
            public bool Request(string pMessage, string[] pFriends) { return false; }
            public int Invite(string pMessage) { return 0; }

            public IProfile GetProfile(string pId)
            {
                lock (mProfiles)
                {
                    IProfile lProfile;
                    if (!mProfiles.TryGetValue(pId, out lProfile))
                        mProfiles.Add(pId, lProfile = new Profile { Id = pId });
                    return lProfile;
                }
            }
        }

        private sealed class Profile : IProfile
        {
            public string Id { get; set; }
            public string Name { get { return Id; } }
            public string FirstName { get { return Id; } }
            public string Picture { get { return null; } }
            public ProfileGender Gender { get { return ProfileGender.Male; } }
        }
    }
}
