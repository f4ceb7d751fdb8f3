/*
 * Keeps each episode's open flag, open time and helping friends in a local storage table keyed by
 * episode Id. Load reads that table into mData, and the OnEpisodeLoad override copies a stored
 * record onto each episode or falls back to the base defaults. StartTimer, Open and HelpFriend
 * change an episode and pass it to OnEpisodeChange, which writes the record and then notifies
 * through the base class. OnSync writes a record without that notification, and OnSyncComplete
 * raises a single change once syncing is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Gourmania.Model.User.Data;
using CyvoVia.Gourmania.Model.User.Episodes;

namespace CyvoVia.Gourmania.Model.User
{
    internal sealed class UserEpisodes : CyvoVia.Gourmania.Model.User.Episodes.UserEpisodes
    {
        /// <summary>
        /// FriendsHelp is joined into one stored string with this character and split back on it
        /// when loading.
        /// </summary>
        private const char FriendsSeparator = ',';

        private IDictionary<int, UserEpisodeData> mData;

        public UserEpisodes(UserData pUserData)
            : base(pUserData)
        {}

        public MobileUserData UserData
        {
            get { return (MobileUserData) base.UserData; }
        }


        public override void Load()
        {
            // mData is filled before base.Load so that any episode loading done there finds the
            // stored records through OnEpisodeLoad.
            mData = UserData.Connection.CreateStorage<UserEpisodeData>().ToDictionary(pData => pData.Id);

            if (mData != null)
            {
                base.Load();
            }
        }

        internal void StartTimer(UserEpisode pEpisode)
        {
            // An OpenTime above zero marks a started timer, so a second start throws.
            if (pEpisode.OpenTime > 0)
            {
                throw new ModelException("Episode timer already started");
            }

            // OpenTime holds the absolute model time at which the episode opens. With Model.Time
            // 1000 and Episode.Time 3600 it becomes 4600.
            pEpisode.OpenTime = UserData.Model.Time + pEpisode.Episode.Time;

            OnEpisodeChange(pEpisode);
        }

        internal void Open(UserEpisode pEpisode)
        {
            if (pEpisode.IsOpen)
            {
                throw new ModelException("Episode timer already opened");
            }

            pEpisode.IsOpen = true;

            OnEpisodeChange(pEpisode);
        }

        internal void HelpFriend(UserEpisode pEpisode, string pFriend)
        {
            // A new array is built instead of changing the old one. A friend who is already in the
            // list is appended again.
            List<string> lFriends = new List<string>();
            if (pEpisode.FriendsHelp != null)
            {
                lFriends.AddRange(pEpisode.FriendsHelp);
            }
            lFriends.Add(pFriend);
            pEpisode.FriendsHelp = lFriends.ToArray();

            OnEpisodeChange(pEpisode);
        }

        /// <summary>
        /// The record is written without calling base.OnEpisodeChange, so no per-episode change
        /// notification is raised during a sync.
        /// </summary>
        internal void OnSync(UserEpisode pEpisode)
        {
            if (mData != null)
            {
                UserData.Connection.UpdateEntry(mData, pEpisode.Id, pData =>
                {
                    pData.Id = pEpisode.Id;
                    pData.IsOpen = pEpisode.IsOpen;
                    pData.OpenTime = pEpisode.OpenTime;
                    // A null or empty FriendsHelp is stored as null, and OnEpisodeLoad turns a
                    // null or empty string back into a null array.
                    pData.FriendsHelp = pEpisode.FriendsHelp != null && pEpisode.FriendsHelp.Length > 0 ? String.Join(FriendsSeparator.ToString(), pEpisode.FriendsHelp) : null;
                });
            }
        }

        internal void OnSyncComplete()
        {
            OnChange();
        }

        internal void StartTransaction()
        {}

        internal void CommitTransaction()
        {}

        /// <summary>
        /// Restores episode state from the storage table through Load.
        /// </summary>
        internal void RollbackTransaction()
        {
            Load();
        }

        protected override void OnEpisodeLoad(UserEpisode pEpisode)
        {
            UserEpisodeData lData;
            if (mData != null && mData.TryGetValue(pEpisode.Id, out lData))
            {
                pEpisode.IsOpen = lData.IsOpen;
                pEpisode.OpenTime = lData.OpenTime;
                pEpisode.FriendsHelp = !String.IsNullOrEmpty(lData.FriendsHelp) ? lData.FriendsHelp.Split(FriendsSeparator) : null;
            }
            else
            {
                // There is no stored record for this episode, so the base class sets its values.
                base.OnEpisodeLoad(pEpisode);
            }
        }

        protected override void OnEpisodeChange(UserEpisode pEpisode)
        {
            if (mData != null)
            {
                UserData.Connection.UpdateEntry(mData, pEpisode.Id, pData =>
                {
                    pData.Id = pEpisode.Id;
                    pData.IsOpen = pEpisode.IsOpen;
                    pData.OpenTime = pEpisode.OpenTime;
                    pData.FriendsHelp = pEpisode.FriendsHelp != null && pEpisode.FriendsHelp.Length > 0 ? String.Join(FriendsSeparator.ToString(), pEpisode.FriendsHelp) : null;
                });
            }

            base.OnEpisodeChange(pEpisode);
        }
    }
}
