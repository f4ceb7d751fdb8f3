/*
 * Runs MobileUserData against a GameServer on a loopback port, each device with its own
 * MobileModel and its own database folder under a temporary directory that Dispose removes.
 * Helpers open a device, log it in, win a level, and run actions on the model thread while the
 * test waits, rethrowing what they throw. The tests check that purchases, level scores, friends'
 * levels and life requests made on one device reach another through the server, and that an
 * unknown request or token is refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using CyvoVia.Gourmania.Model;
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.Model.Static.Levels.Elements;
using CyvoVia.Gourmania.Model.User;
using CyvoVia.Gourmania.Model.User.Friends;
using CyvoVia.Gourmania.Model.User.Requests;
using CyvoVia.Gourmania.Stubs;
using Xunit;

namespace Gourmania.Tests.Server
{
    /// <summary>
    /// MobileUserData against the game-server stand-in on a free loopback port, one device per model and database.
    /// </summary>
    public sealed class ServerTests : IDisposable
    {
        private readonly GameServer mServer;
        private readonly List<MobileModel> mModels = new List<MobileModel>();
        /// <summary>
        /// Unique for each instance, and xUnit makes one instance per test, so tests never share
        /// databases.
        /// </summary>
        private readonly string mFolder = Path.Combine(Path.GetTempPath(), "gourmania-server-" + Guid.NewGuid().ToString("N"));

        public ServerTests()
        {
            // Port 0 lets the OS pick a free port; the listener stops at once so the server can
            // bind to that port.
            var lListener = new TcpListener(IPAddress.Loopback, 0);
            lListener.Start();
            var lPort = ((IPEndPoint)lListener.LocalEndpoint).Port;
            lListener.Stop();
            // The social network's tokens are "token-<player id>".
            mServer = new GameServer(lPort, pToken => pToken.StartsWith("token-") ? pToken.Substring(6) : null);
        }

        public void Dispose()
        {
            // The models are disposed before the server and the folder they use are removed.
            foreach (var lModel in mModels)
                lModel.Dispose();
            mServer.Dispose();
            if (Directory.Exists(mFolder))
                Directory.Delete(mFolder, true);
        }

        // A device of the player with a fresh database, made and loaded as the start and the preloader do.
        private MobileUserData Open(string pId, params string[] pFriends)
        {
            var lModel = new MobileModel { DataStorage = new CyvoVia.Gourmania.View.DataStorage(), NetworkStorage = new CyvoVia.Gourmania.View.NetworkStorage(), ServerAddress = mServer.Address, Language = "en" };
            // Each model gets a numbered subfolder, so Open("a") twice gives two devices of one
            // player with separate databases "0" and "1".
            lModel.DocumentsPath = Directory.CreateDirectory(Path.Combine(mFolder, mModels.Count.ToString())).FullName;
            mModels.Add(lModel);
            // The token "token-" plus pId is the form the server's lambda maps back to pId;
            // friends become profiles named by their ids.
            lModel.UserData.Viral = new SocialNetwork("token-" + pId, Profile(pId), pFriends.Select(Profile).ToArray());
            // Static data is loaded before user data, in one action on the model thread.
            Run(lModel, () => { lModel.LoadStaticData(null); lModel.LoadUserData(null); });
            return (MobileUserData)lModel.UserData;
        }

        private static SocialProfile Profile(string pId)
        {
            return new SocialProfile { Id = pId, Name = pId, FirstName = pId };
        }

        // As the login presenters do (and a resume): sign in, then the model's login and the sync it queues.
        private static void Login(MobileUserData pData)
        {
            // The model's login runs only if the social sign-in succeeds; the empty action after
            // it is awaited so that the sync the login queued has run before the test goes on.
            if (pData.Viral.Login())
                Run(pData.Model, pData.Login);
            Run(pData.Model, () => { });
        }

        private static int Win(MobileUserData pData, int pTimes)
        {
            // PlayFieldStatistics for level 1 is fed pTimes times the objects the level needs, so
            // Win(d, 2) scores above Win(d, 1), which the score test relies on.
            var lLevel = pData.Levels.All[1];
            var lStatistics = new PlayFieldStatistics(lLevel.Level);
            lStatistics.OnCollect(LevelElementType.Common1, lStatistics.NeededObjects * pTimes);
            // Start and a won stop in one action; the empty action after it waits for the work
            // they queued.
            Run(pData.Model, () => { pData.StartLevel(lLevel, null); pData.StopLevel(lLevel, lStatistics, true); });
            Run(pData.Model, () => { });
            return lStatistics.Score;
        }

        // Runs on the model thread and waits for it; what the action throws is thrown here.
        private static void Run(MobileModel pModel, Action pAction)
        {
            // Carries the action's result or exception from the model thread back to the test
            // thread.
            var lDone = new TaskCompletionSource<bool>();
            pModel.Run(() =>
            {
                try { pAction(); lDone.SetResult(true); }
                catch (Exception e) { lDone.SetException(e); }
            });
            // Waits at most 20 seconds; GetResult then rethrows the action's exception itself, not
            // wrapped in an AggregateException.
            Assert.True(((IAsyncResult)lDone.Task).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(20)), "model thread timed out");
            lDone.Task.GetAwaiter().GetResult();
        }

        [Fact]
        public void WhatADeviceBoughtComesToAFreshDatabase()
        {
            // the login with its key is the menu's job test
            var lData = Open("a");
            // The purchase is made before login, so it reaches the server only through the login's
            // sync.
            var lBoost = lData.Items.All[13];
            Run(lData.Model, () => lData.Buy(lBoost, lBoost.Item.Price, 1));
            Login(lData);

            var lOther = Open("a");
            Login(lOther);
            // A second device with a fresh database gets the currency and the item count from the
            // server after its login.
            Assert.Equal(29, lOther.Currency);
            Assert.Equal(1, lOther.Items.All[13].Count);
        }

        [Fact]
        public void ALevelWonComesBackOnAFreshDatabaseWithTheHigherScore()
        {
            var lData = Open("a");
            Login(lData);
            // Two times the needed objects; the second device first wins with a lower score before
            // logging in, and the login must keep the higher score from the server.
            var lScore = Win(lData, 2);

            var lOther = Open("a");
            Assert.True(Win(lOther, 1) < lScore);
            Login(lOther);
            Assert.Equal(lScore, lOther.Levels.All[1].BestScore);
        }

        [Fact]
        public void FriendsLevelsLoad()
        {
            // Friend b plays and syncs first, so a's login can load b's levels.
            var lFriend = Open("b", "a");
            Login(lFriend);
            var lScore = Win(lFriend, 2);

            var lData = Open("a", "b", "c");
            Login(lData);
            IList<UserLevelScore> lRating = null;
            Run(lData.Model, () => lRating = lData.Friends.GetLevelRating(1));
            // b ranks first with its score and a second; c never logged in and gets no entry,
            // leaving two.
            Assert.Same(lData.Viral.Friends["b"], lRating[0].Profile);
            Assert.Equal(lScore, lRating[0].BestScore);
            Assert.Same(lData.Viral.Me, lRating[1].Profile);
            Assert.Equal(2, lRating.Count);

            // on the map a friend stands at the level after the last one played; one who played none has no place yet
            IDictionary<int, UserFriend> lPlaces = null;
            Run(lData.Model, () => lPlaces = lData.Friends.GetFriendLevels());
            // b last played level 1, so b stands at level 2.
            Assert.Equal(new[] { 2 }, lPlaces.Keys);
            // With b's played levels cleared, b gets no place on the map.
            lData.Friends.Friends["b"].Levels = new Dictionary<int, int>();
            Run(lData.Model, () => lPlaces = lData.Friends.GetFriendLevels());
            Assert.Empty(lPlaces);
        }

        [Fact]
        public void ALifeAFriendSentIsTaken()
        {
            var lData = Open("a", "b");
            Login(lData);
            var lFriend = Open("b", "a");
            Login(lFriend);
            var lLevel = lData.Levels.Current;
            // A lost level, after which a asks b for a life; the checks further on expect 4 lives
            // before the answer.
            Run(lData.Model, () => { lData.StartLevel(lLevel, null); lData.StopLevel(lLevel, null, false); });
            Run(lData.Model, () => lData.Requests.Request(UserRequest.CreateLife(), "b"));
            // Once a request has been sent to b, the same request can no longer be sent.
            Assert.False(lData.Requests.IsSendAvalible(UserRequest.CreateLife(), lData.Viral.Friends["b"]));

            // answering it is the map's job test
            Login(lFriend);
            // b's login has fetched a's request, which is the only one b holds, and b answers it.
            Run(lFriend.Model, () => lFriend.Requests.Request(lFriend.Requests.Requests.Single()));

            // a's next login fetches the answered request with status Helped; taking it raises the
            // lives from 4 to 5 and removes it from the list.
            Login(lData);
            var lHelp = lData.Requests.Requests.Single(i => i.Status == UserRequestStatus.Helped);
            Assert.Equal(4, lData.Resources.Lives);
            Run(lData.Model, () => lData.Requests.Request(lHelp));
            Assert.Equal(5, lData.Resources.Lives);
            Assert.DoesNotContain(lData.Requests.Requests, i => i.Status == UserRequestStatus.Helped);
        }

        [Fact]
        public void ErrorAnswers()
        {
            // A request the server does not hold is refused.
            var lData = Open("a");
            Login(lData);
            // A request the server never issued; taking it fails on the model thread, and Run
            // rethrows the ModelException here.
            var lUnknown = UserRequest.CreateFromServer("b:0:1", "1", UserRequestStatus.Helped);
            Assert.Throws<ModelException>(() => Run(lData.Model, () => lData.Requests.Request(lUnknown)));

            // A token the server does not know: the login fails cleanly.
            var lStranger = Open("x");
            // Without the "token-" prefix, the server's lambda maps the token to no player.
            lStranger.Viral = new SocialNetwork("stolen", Profile("x"));
            Login(lStranger);
            // After the refused login, the device is not logged in and holds no auth key.
            Assert.False(lStranger.IsLogged);
            Assert.Null(lStranger.AuthKey);
        }
    }
}
