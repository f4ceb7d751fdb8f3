/*
 * Builds leaderboards from the friends' per-level scores plus the player's own scores from
 * UserData.Levels. A null Friends is treated as empty, so every rating still holds the player
 * under UserData.Viral.Me. The level rating orders by best score, and the collections rating
 * orders by gold, then silver, then bronze counts. Load is an empty hook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Gourmania.Model.Static;
using CyvoVia.Gourmania.Model.Static.Levels;
using CyvoVia.Gourmania.Model.Viral;

namespace CyvoVia.Gourmania.Model.User.Friends {
    public abstract class UserFriends {
        private readonly UserData mUserData;

        protected UserFriends(UserData pUserData) {
            mUserData = pUserData;
        }

        public UserData UserData {
            get { return mUserData; }
        }

        public StaticData StaticData {
            get { return UserData.Model.StaticData; }
        }

        public IDictionary<String, UserFriend> Friends { get; protected set; }

        protected virtual void OnChange() {
            if (Change != null) {
                Change();
            }
        }

        public event Action Change;

        public virtual IList<UserLevelScore> GetLevelRating(int pLevel) {
            var lScore = (Friends == null ? Enumerable.Empty<UserFriend>() : Friends.Values)
                .Where(pI => pI.Levels != null && pI.Levels.ContainsKey(pLevel))
                .ToDictionary(pI => pI.Profile, pI => pI.Levels[pLevel]);
            // Adds or overwrites the player's entry, so the player appears even without friend
            // data; pLevel must be a key of UserData.Levels.All. ToDictionary above throws if two
            // friends share one profile.
            lScore[UserData.Viral.Me] = UserData.Levels.All[pLevel].BestScore;
            List<UserLevelScore> lResult = lScore.Keys.OrderByDescending(pI => lScore[pI]).Select(pI => new UserLevelScore {
                Profile = pI,
                BestScore = lScore[pI]
            }).ToList();
            // Places run 1..n in sorted order, so ties still get distinct places: scores 700, 500
            // and 500 give places 1, 2 and 3.
            for (var i = 0; i < lResult.Count; i++) {
                lResult[i].Place = i + 1;
            }
            return lResult;
        }

        public virtual IList<UserCollectionsScore> GetCollectionsRating() {
            var lScore = (Friends == null ? Enumerable.Empty<UserFriend>() : Friends.Values)
                .Where(pI => pI.Levels != null)
                .ToDictionary(pI => pI.Profile, pI => GetCollectionsMedals(pI.Levels));
            lScore[UserData.Viral.Me] = GetCollectionsMedals(UserData.Levels.All.Values.ToDictionary(pI => pI.Id, pI => pI.BestScore));
            List<UserCollectionsScore> lResult = lScore.Keys.Where(pI => lScore[pI] != null).OrderByDescending(pI => lScore[pI][0]).ThenByDescending(pI => lScore[pI][1]).ThenByDescending(pI => lScore[pI][2]).Select(pI => new UserCollectionsScore {
                Profile = pI,
                Medals = lScore[pI]
            }).ToList();
            for (var i = 0; i < lResult.Count; i++) {
                lResult[i].Place = i + 1;
            }
            return lResult;
        }

        /// <summary>
        /// Counts collection levels by stars. Only level ids up to 235 that exist in StaticData and
        /// have type Collection are counted. Three, two and one stars go to indices 0, 1 and 2; for
        /// example, stars 3, 3 and 1 give [2, 0, 1].
        /// </summary>
        private Int32[] GetCollectionsMedals(IDictionary<Int32, Int32> pScore) {
            IDictionary<Int32, Level> lLevels = StaticData.Levels;
            var lResult = new Int32[3];
            foreach (KeyValuePair<Int32, Int32> i in pScore) {
                if (i.Key <= 235 && lLevels.ContainsKey(i.Key)) {
                    Level lLevel = lLevels[i.Key];
                    if (lLevel.Type == LevelType.Collection) {
                        var lStars = lLevel.GetStars(i.Value);
                        if (lStars > 0) {
                            lResult[3 - lStars]++;
                        }
                    }
                }
            }
            return lResult;
        }

        /// <summary>
        /// Groups friends that have results by their highest scored level id, keys each group by
        /// that id plus one, and keeps the first friend in each group. Highest ids 4, 4 and 7 give
        /// keys 5 and 8.
        /// </summary>
        public virtual IDictionary<Int32, UserFriend> GetFriendLevels() {
            Dictionary<Int32, UserFriend> lResult = (Friends == null ? Enumerable.Empty<UserFriend>() : Friends.Values)
                .Where(pI => pI.Levels != null && pI.Levels.Count > 0)
                .GroupBy(pI => pI.Levels.Keys.Max())
                .ToDictionary(pI => pI.Key + 1, pI => pI.First());
            return lResult;
        }

        public virtual void Load() {
        }
    }
}
