/*
 * Fetches the logged-in player's social profile and the friends' level results, and keeps them in
 * the Friends dictionary. Update runs the refresh on a background thread. The rating getters
 * instead fill Friends synchronously on the calling thread while it is still null. mLock guards
 * Friends between that background writer, Logout and the base rating methods. If the social login
 * is lost during an update, the user data is logged out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Network.Operations;
using CyvoVia.Gourmania.Model.User.Friends;
using CyvoVia.Gourmania.Model.Viral;

namespace CyvoVia.Gourmania.Model.User
{
    internal sealed class UserFriends : CyvoVia.Gourmania.Model.User.Friends.UserFriends
    {
        /// <summary>
        /// Held while Friends is replaced or filled, and while the base rating methods read it.
        /// </summary>
        private readonly object mLock = new object();

        public UserFriends(UserData pUserData)
                : base(pUserData)
        {
        }

        public MobileUserData UserData
        {
            get { return (MobileUserData) base.UserData; }
        }

        public IViral Viral
        {
            get { return UserData.Viral; }
        }


        internal void Update(bool pForce)
        {
            if (!Viral.IsLogged)
            {
                return;
            }

            Utils.RunAsync(() =>
            {
                // Checked again inside the task because the login can end before the task runs.
                if (!Viral.IsLogged)
                {
                    return;
                }

                UpdateInfo(pForce);

                // UpdateInfo may end the social login. In that case the user data is logged out
                // and scores are not fetched.
                if (!Viral.IsLogged)
                {
                    UserData.Logout();
                    return;
                }

                // Scores are refreshed in the background only once Friends exists. The first fill
                // happens in the rating getters.
                if (Friends != null)
                {
                    UpdateFriendsScore();
                }
            });
        }

        internal void Logout()
        {
            lock (mLock)
            {
                Friends = null;
            }
            OnChange();
        }

        internal void StartTransaction()
        {}

        internal void CommitTransaction()
        {}

        internal void RollbackTransaction()
        {
            Load();
        }

        public override IList<UserLevelScore> GetLevelRating(int pLevel)
        {
            // While Friends is null, this call blocks on the auth-key wait and the network request
            // in UpdateFriendsScore before it reads.
            if (Friends == null)
            {
                UpdateFriendsScore();
            }
            lock (mLock)
            {
                return base.GetLevelRating(pLevel);
            }
        }

        public override IList<UserCollectionsScore> GetCollectionsRating()
        {
            if (Friends == null)
            {
                UpdateFriendsScore();
            }
            lock (mLock)
            {
                return base.GetCollectionsRating();
            }
        }

        public override IDictionary<int, UserFriend> GetFriendLevels()
        {
            if (Friends == null)
            {
                UpdateFriendsScore();
            }
            lock (mLock)
            {
                return base.GetFriendLevels();
            }
        }


        private void UpdateInfo(bool pForce)
        {
            if (!Viral.IsLogged)
            {
                return;
            }

            lock (Viral.Me)
            {
                // The profile is fetched again only when forced or when it has no Id yet.
                if (pForce || String.IsNullOrEmpty(Viral.Me.Id))
                {
                    Viral.InfoUpdate();
                }
            }

            OnChange();
        }

        private void UpdateFriendsScore()
        {
            if (!Viral.IsLogged)
            {
                return;
            }

            // With no social friends, no request is sent and no change is raised.
            if(Viral.Friends.Count == 0)
            {
                return;
            }

            // Polls every 10 ms until an auth key arrives or the user logs out.
            while (UserData.IsLogged && String.IsNullOrEmpty(UserData.AuthKey))
            {
                System.Threading.Thread.Sleep(10);
            }

            if (!UserData.IsLogged || String.IsNullOrEmpty(UserData.AuthKey))
            {
                return;
            }

            try
            {
                // Sends the Ids of all social friends in one request.
                FriendsOperation lHiScoreOperation = new FriendsOperation(UserData.Id, UserData.AuthKey, Viral.Friends.Keys.ToArray());
                UserData.Network.Request(lHiScoreOperation);

                if (!Viral.IsLogged)
                {
                    return;
                }

                IDictionary<string, IDictionary<int, int>> lFriendLevels = lHiScoreOperation.Friends;
                if (lFriendLevels != null)
                {
                    lock (mLock)
                    {
                        if (Friends == null)
                        {
                            Friends = new Dictionary<string, UserFriend>();
                        }
                        UserFriend lFriend;
                        foreach (KeyValuePair<string, IDictionary<int, int>> lLevels in lFriendLevels)
                        {
                            // Existing UserFriend objects are kept and only their Levels are
                            // replaced. Friends missing from the response keep their old levels,
                            // and new entries are built from the matching Viral.Friends entry.
                            if (!Friends.TryGetValue(lLevels.Key, out lFriend))
                            {
                                Friends.Add(lLevels.Key, lFriend = new UserFriend(Viral.Friends[lLevels.Key]));
                            }
                            lFriend.Levels = lLevels.Value;
                        }
                    }
                }
            }
            catch (Exception lException)
            {
                // Any failure in the request or the merge is logged, and OnChange below still
                // runs.
                Log.Exception(MobileModel.LogTag, lException);
            }

            OnChange();
        }
    }
}
