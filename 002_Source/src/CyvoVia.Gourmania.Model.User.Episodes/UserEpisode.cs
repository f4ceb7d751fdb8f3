/*
 * Holds a player's progress for each episode: whether it is open, when it may open and which
 * friends helped. It also derives a price and counts from the static episode and the player's
 * levels. UserEpisodes.Load creates one UserEpisode per static episode whose level is at most 235
 * and resets it through OnEpisodeLoad. It then opens the episode if its level is finished, or
 * starts its timer once the level before it is finished. Each such change goes through
 * OnEpisodeChange, which raises Change, and Load raises Change once more at the end.
 */
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Static.Episodes;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.Model.Viral;

namespace CyvoVia.Gourmania.Model.User.Episodes
{
    public sealed class UserEpisode
    {
        private readonly UserData mUserData;

        internal UserEpisode(UserData pUserData)
        {
            this.mUserData = pUserData;
        }
        private UserData UserData {
            get {
                return this.mUserData;
            }
        }
        public Episode Episode { get; internal set; }
        public UserLevel Level
        {
            // Looks up the player's level by the static episode's Level number.
            get { return UserData.Levels.All[Episode.Level]; }
        }
        public IList<UserLevel> Levels
        {
            // Builds a new list on every read, keeping the user levels whose Episode is this very
            // instance.
            get { return UserData.Levels.All.Values.Where(i => i.Episode == this).ToList(); }
        }
        public bool IsOpen { get; set; }
        public long OpenTime { get; set; }
        public string[] FriendsHelp { get; set; }
        public int Id
        {
            get { return Episode.Id; }
        }
        public bool IsAvalible
        {
            // Available when the level number is at most 235 and the episode was opened, is
            // episode 1, or has its level finished; episode 1 therefore needs only the level cap.
            get { return Level.Id <= 235 && (IsOpen || Id == 1 || Level.IsFinished); }
        }
        public bool IsMayOpen
        {
            // True once model time reaches OpenTime or enough friends have helped; an OpenTime of
            // 0 passes whenever Time is not negative.
            get { return UserData.Model.Time >= OpenTime || Episode.Friends <= FriendsHelpCount; }
        }
        public int FriendsHelpCount
        {
            get 
            {
                if (FriendsHelp == null) return 0;
                return FriendsHelp.Length;
            }
        }
        public IList<IProfile> FriendsProfiles
        {
            get
            {
                // Returns an empty array, not null, when nobody has helped.
                if (FriendsHelp == null) return new IProfile[0];
                // Gives one entry per stored id, in order; ids that are null, empty or "ad" give
                // null entries.
                return FriendsHelp.Select(GetEpisodeProfile).ToArray();
            }
        }
        public ItemPrice Price
        {
            // Scales the full price by the share of friends still missing. Example: Count 30,
            // Friends 3 and one helper give 30 / 3 = 10 per friend, times 2 = 20. Math.Round
            // rounds halves to even.
            get { return new ItemPrice(Episode.Price.Item, (int)System.Math.Round(((float)Episode.Price.Count / Episode.Friends) * (Episode.Friends - FriendsHelpCount))); }
        }
        public int FinishedCount
        {
            get
            {
                // Reports 0 for an episode that is not available, even if some of its levels are
                // finished.
                if (!IsAvalible) return 0;
                return Levels.Count(i => i.IsFinished);
            }
        }
        private IProfile GetEpisodeProfile(string pId)
        {
            if (string.IsNullOrEmpty(pId) || pId == "ad") return null;
            return UserData.Viral.GetProfile(pId);
        }
    }
    public abstract class UserEpisodes
    {
        private readonly UserData mUserData;
        private System.Action mChange;
        private IDictionary<int, UserEpisode> mAll = new Dictionary<int, UserEpisode>();

        protected UserEpisodes(UserData pUserData)
        {
            this.mUserData = pUserData;
        }
        public UserData UserData {
            get {
                return this.mUserData;
            }
        }
        public CyvoVia.Gourmania.Model.Static.StaticData StaticData
        {
            get { return UserData.Model.StaticData; }
        }
        public IDictionary<int, UserEpisode> All
        {
            get { return this.mAll.AsReadOnly(); }
        }
        /// <summary>
        /// Custom accessors store handlers in mChange, and OnChange invokes them when at least one
        /// is attached.
        /// </summary>
        public event System.Action Change { add { this.mChange += value; } remove { this.mChange -= value; } }
        protected virtual void OnChange() {
            if (this.mChange != null) this.mChange();
        }
        public virtual void Load()
        {
            foreach (var episode in StaticData.Episodes.Values)
            {
                // Episodes whose level is above 235 get no UserEpisode, which matches the cap in
                // IsAvalible.
                if (episode.Level > 235) continue;
                UserEpisode uEpisode = null;
                // Reuses an existing entry when Load is called again, so All keeps the same
                // UserEpisode instances.
                if (!mAll.TryGetValue(episode.Id, out uEpisode)) mAll.Add(episode.Id, uEpisode = new UserEpisode(UserData) { Episode = episode });
                // The reset runs before the availability check, so with the base hook IsOpen is
                // false here; availability then depends only on being episode 1 or having its
                // level finished.
                OnEpisodeLoad(uEpisode);
                if (!uEpisode.IsAvalible)
                {
                    if (UserData.Levels.All[episode.Level].IsFinished)
                    {
                        uEpisode.IsOpen = true;
                        OnEpisodeChange(uEpisode);
                    } else if (UserData.Levels.All[episode.Level - 1].IsFinished && uEpisode.OpenTime <= 0)
                    {
                        // With the base reset OpenTime is 0 here, so the OpenTime check matters
                        // only when an override restores a saved time. Example: Time 1000 and
                        // Episode.Time 3600 give OpenTime 4600.
                        uEpisode.OpenTime = UserData.Model.Time + uEpisode.Episode.Time;
                        OnEpisodeChange(uEpisode);
                    }
                }
            }
            OnChange();
        }
        protected virtual void OnEpisodeLoad(UserEpisode pEpisode)
        {
            // The base reset clears all saved state; an override can restore stored values
            // instead.
            pEpisode.OpenTime = 0;
            pEpisode.FriendsHelp = null;
            pEpisode.IsOpen = false;
        }
        protected virtual void OnEpisodeChange(UserEpisode pEpisode)
        {
            OnChange();
        }
    }
}
