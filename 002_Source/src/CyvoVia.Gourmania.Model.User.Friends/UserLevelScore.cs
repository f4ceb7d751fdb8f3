/*
 * One row of a per-level rating from UserFriends.GetLevelRating: a profile, its best score on that
 * level, and its place by score counted from 1.
 */
using System;
using CyvoVia.Gourmania.Model.Viral;

namespace CyvoVia.Gourmania.Model.User.Friends {
    public sealed class UserLevelScore {
        public UserLevelScore() {
        }

        public IProfile Profile { get; set; }

        public Int32 Place { get; set; }

        public Int32 BestScore { get; set; }

        public override string ToString() {
            return String.Format("[User={0}, Place={1}, BestScore={2}]", Profile, Place, BestScore);
        }
    }
}
