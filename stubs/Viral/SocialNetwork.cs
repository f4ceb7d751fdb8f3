// Stands in for the social network's sign-in SDK (IViral): logs in to the profile its settings give, with the friends
// they name, and records the requests, invites and posts it is asked for; each login, logout, request, invite and post
// writes a line to the game's log. Created on a session file (a path the start gives it), it keeps the sign-in there
// between starts, as a device's SDK keeps the player's session: Login writes it, Logout removes it, and a stand-in created
// on a path that holds one starts signed in. Without a path the sign-in lasts as long as the stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Viral;

namespace CyvoVia.Gourmania.Stubs
{
    public sealed class SocialNetwork : IViral
    {
        private const string LogTag = "SocialNetwork";

        private readonly string mSessionPath;
        private readonly string mKey;
        private readonly SocialProfile mProfile;
        private readonly SocialProfile[] mFriendProfiles;
        private readonly SocialProfile mMe = new SocialProfile();
        private readonly Dictionary<string, IProfile> mProfiles = new Dictionary<string, IProfile>();
        private IDictionary<string, IProfile> mFriends = new Dictionary<string, IProfile>();

        /// <summary>
        /// pKey is the access token the sign-in gives, pProfile the player (null: the player does not sign in),
        /// pFriends the player's friends in the game.
        /// </summary>
        public SocialNetwork(string pKey, SocialProfile pProfile, params SocialProfile[] pFriends)
            : this(null, pKey, pProfile, pFriends)
        {
        }

        /// <summary>
        /// pSessionPath is the file that keeps the sign-in between starts; the others as above.
        /// </summary>
        public SocialNetwork(string pSessionPath, string pKey, SocialProfile pProfile, params SocialProfile[] pFriends)
        {
            mSessionPath = pSessionPath;
            IsLogged = pSessionPath != null && File.Exists(pSessionPath);
            mKey = pKey;
            mProfile = pProfile;
            mFriendProfiles = pFriends;
            foreach (var lFriend in pFriends)
                mProfiles[lFriend.Id] = lFriend;
            Invitees = new List<string>();
            Requested = new List<KeyValuePair<string, string[]>>();
            Invited = new List<string>();
            Published = new List<string>();
        }

        public event Action Logged;

        /// <summary>
        /// The people outside the game whom the invite dialog would invite.
        /// </summary>
        public IList<string> Invitees { get; private set; }

        public IList<KeyValuePair<string, string[]>> Requested { get; private set; }

        public IList<string> Invited { get; private set; }

        public IList<string> Published { get; private set; }

        public bool IsLogged { get; private set; }

        public IProfile Me
        {
            get { return mMe; }
        }

        public string Id
        {
            get { return IsLogged ? mProfile.Id : null; }
        }

        public string Key
        {
            get { return IsLogged ? mKey : null; }
        }

        public IDictionary<string, IProfile> Friends
        {
            get { return mFriends; }
        }

        public bool Login()
        {
            Log.Info(LogTag, mProfile == null ? "Login refused" : "Login: " + mProfile.Id);
            if (mProfile == null)
                return false;

            if (!IsLogged)
            {
                IsLogged = true;
                if (mSessionPath != null)
                    File.WriteAllText(mSessionPath, mProfile.Id);
                if (Logged != null)
                    Logged();
            }
            return true;
        }

        public void Logout()
        {
            Log.Info(LogTag, "Logout");
            if (IsLogged)
            {
                IsLogged = false;
                if (mSessionPath != null)
                    File.Delete(mSessionPath);
                if (Logged != null)
                    Logged();
            }
        }

        public void InfoUpdate()
        {
            if (!IsLogged)
                return;

            mMe.Id = mProfile.Id;
            mMe.Name = mProfile.Name;
            mMe.FirstName = mProfile.FirstName;
            mMe.Picture = mProfile.Picture;
            mMe.Gender = mProfile.Gender;
            mFriends = mFriendProfiles.ToDictionary(i => i.Id, i => (IProfile)i);
        }

        public IProfile GetProfile(string pId)
        {
            lock (mProfiles)
            {
                IProfile lProfile;
                if (!mProfiles.TryGetValue(pId, out lProfile))
                    mProfiles.Add(pId, lProfile = new SocialProfile { Id = pId });
                return lProfile;
            }
        }

        public bool Request(string pMessage, string[] pFriends)
        {
            Requested.Add(new KeyValuePair<string, string[]>(pMessage, pFriends));
            var lSent = IsLogged && pFriends.Length > 0 && pFriends.All(i => mFriends.ContainsKey(i));
            Log.Info(LogTag, string.Format("Request to {0}{1}: {2}", string.Join(", ", pFriends), lSent ? "" : " not sent", pMessage));
            return lSent;
        }

        public int Invite(string pMessage)
        {
            Invited.Add(pMessage);
            Log.Info(LogTag, "Invite: " + pMessage);
            return IsLogged ? Invitees.Count : 0;
        }

        public void PublishDailyAward(int pDay)
        {
            Publish(string.Format("DailyAward {0}", pDay));
        }

        public void PublishOpenBoost(int pItemId)
        {
            Publish(string.Format("OpenBoost {0}", pItemId));
        }

        public void PublishFriendBeat(int pLevel, string pFriendId)
        {
            Publish(string.Format("FriendBeat {0} {1}", pLevel, pFriendId));
        }

        public void PublishFriendPass(int pLevel, string pFriendId)
        {
            Publish(string.Format("FriendPass {0} {1}", pLevel, pFriendId));
        }

        public void PublishNewRecord()
        {
            Publish("NewRecord");
        }

        public void PublishNewCollection()
        {
            Publish("NewCollection");
        }

        public void PublishEpisodeComplete(int pEpisode)
        {
            Publish(string.Format("EpisodeComplete {0}", pEpisode));
        }

        private void Publish(string pPost)
        {
            Published.Add(pPost);
            Log.Info(LogTag, "Publish: " + pPost);
        }
    }
}
