/*
 * The player's view of one static level. It holds the best score, a star count derived from that
 * score, and an open flag set by UserLevels. It reaches the owning episode and fair through the
 * UserData indexer.
 */
using System;
using CyvoVia.Gourmania.Model.Static.Levels;
using CyvoVia.Gourmania.Model.User.Episodes;
using CyvoVia.Gourmania.Model.User.Fairs;

namespace CyvoVia.Gourmania.Model.User.Levels {
    public sealed class UserLevel {
        private readonly UserData mUserData;

        internal UserLevel(UserData pUserData) {
            mUserData = pUserData;
        }

        public Level Level { get; internal set; }

        public Boolean IsOpen { get; internal set; }

        public Int32 BestScore { get; set; }

        public Int32 Id {
            get { return Level.Id; }
        }

        public Int32 BestStars {
            get { return Level.GetStars(BestScore); }
        }

        public Boolean IsFinished {
            get { return BestStars > 0; }
        }

        public UserEpisode Episode {
            get { return mUserData[Level.Episode]; }
        }

        public UserFair Fair {
            get { return mUserData[Level.Fair]; }
        }

        public Boolean IsAvalible {
            get { return Episode.IsAvalible; }
        }

        public Boolean IsLastLevel {
            // This is a reference comparison, so the level must be the very object held as the
            // fair's last level. Level.Fair must be set.
            get { return ReferenceEquals(Level, Level.Fair.LastLevel.Level); }
        }
    }
}
