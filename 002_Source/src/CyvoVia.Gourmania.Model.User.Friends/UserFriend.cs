/*
 * Pairs a friend profile with that friend's per-level results, which UserFriends reads as a map
 * from level id to score.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Gourmania.Model.Viral;

namespace CyvoVia.Gourmania.Model.User.Friends {
    public sealed class UserFriend {
        private readonly IProfile mProfile;

        public UserFriend(IProfile pProfile) {
            mProfile = pProfile;
        }

        public IProfile Profile {
            get { return mProfile; }
        }

        public IDictionary<Int32, Int32> Levels { get; set; }
    }
}
