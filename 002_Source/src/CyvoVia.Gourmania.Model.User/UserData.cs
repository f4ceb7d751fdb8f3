/*
 * Holds the player's state as seven part objects that only subclasses assign, since the
 * constructor sets none of them, and gives read access to them. The indexers turn a static
 * definition (item, level, episode, fair) into the player's record of it by id, returning null for
 * a null argument or an unknown id. Load loads every part in a fixed order and only then sets
 * IsLoaded. Fairs is the only part that may be null: Load and the fair indexer check it, no other
 * part is checked. Every player action is abstract and left to the subclass.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Gourmania.Model.Static.Bank;
using CyvoVia.Gourmania.Model.Static.Episodes;
using CyvoVia.Gourmania.Model.Static.Fairs;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.Model.Static.Levels;
using CyvoVia.Gourmania.Model.User.Episodes;
using CyvoVia.Gourmania.Model.User.Fairs;
using CyvoVia.Gourmania.Model.User.Items;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.Model.Viral;

namespace CyvoVia.Gourmania.Model.User {
    /// <summary>
    /// The player's state: items, levels, episodes, fairs, resources, friends and requests, and what the player does with it.
    /// </summary>
    public abstract class UserData {
        // Full names: in this namespace the simple names are the implementation's subclasses.
        protected IModel mModel;
        /// <summary>
        /// Assigned by the subclass before Load or any accessor is used; the properties below
        /// return them as they are.
        /// </summary>
        protected CyvoVia.Gourmania.Model.User.Items.UserItems mItems;
        protected CyvoVia.Gourmania.Model.User.Levels.UserLevels mLevels;
        protected CyvoVia.Gourmania.Model.User.Episodes.UserEpisodes mEpisodes;
        protected CyvoVia.Gourmania.Model.User.Fairs.UserFairs mFairs;
        protected CyvoVia.Gourmania.Model.User.Resources.UserResources mResources;
        protected CyvoVia.Gourmania.Model.User.Friends.UserFriends mFriends;
        protected CyvoVia.Gourmania.Model.User.Requests.UserRequests mRequests;

        protected UserData() {
        }

        public IModel Model {
            get { return mModel; }
        }

        public CyvoVia.Gourmania.Model.User.Items.UserItems Items {
            get { return mItems; }
        }

        public CyvoVia.Gourmania.Model.User.Levels.UserLevels Levels {
            get { return mLevels; }
        }

        public CyvoVia.Gourmania.Model.User.Episodes.UserEpisodes Episodes {
            get { return mEpisodes; }
        }

        public CyvoVia.Gourmania.Model.User.Fairs.UserFairs Fairs {
            get { return mFairs; }
        }

        public CyvoVia.Gourmania.Model.User.Resources.UserResources Resources {
            get { return mResources; }
        }

        public CyvoVia.Gourmania.Model.User.Friends.UserFriends Friends {
            get { return mFriends; }
        }

        public CyvoVia.Gourmania.Model.User.Requests.UserRequests Requests {
            get { return mRequests; }
        }

        public IViral Viral { get; set; }

        public IAnalytics Analytics { get; set; }

        public IAchievements Achievements { get; set; }

        /// <summary>
        /// Set only at the end of Load, so it stays false if any part's Load throws.
        /// </summary>
        public Boolean IsLoaded { get; private set; }

        /// <summary>
        /// The first day after the install.
        /// </summary>
        public Boolean IsFirstRun {
            // 86400 is the seconds in a day: installed at T, a Time of T+86399 gives true and
            // T+86400 gives false; an InstallTime later than Time gives a negative difference, so
            // also true.
            get { return Model.Time - Resources.InstallTime < 86400L; }
        }

        /// <summary>
        /// Coins (item 3).
        /// </summary>
        public Int32 Currency {
            // The dictionary indexer throws when item 3 is missing, unlike the indexers below.
            get { return Items.All[3].Count; }
        }

        /// <summary>
        /// Null argument or an id absent from the part's dictionary both give null through Find
        /// rather than an exception.
        /// </summary>
        public UserItem this[Item pItem] {
            get { return pItem == null ? null : Find(Items.All, pItem.Id); }
        }

        public UserLevel this[Level pLevel] {
            get { return pLevel == null ? null : Find(Levels.All, pLevel.Id); }
        }

        public UserEpisode this[Episode pEpisode] {
            get { return pEpisode == null ? null : Find(Episodes.All, pEpisode.Id); }
        }

        public UserFair this[Fair pFair] {
            // Also null when the player has no fairs part at all.
            get { return pFair == null || Fairs == null ? null : Find(Fairs.All, pFair.Id); }
        }

        /// <summary>
        /// Needs the price's amount times pCount: a price of 5 with pCount 3 needs a count of at
        /// least 15. The price's item must have a player record, as the indexer gives null
        /// otherwise.
        /// </summary>
        public Boolean IsEnoughItems(ItemPrice pPrice, Int32 pCount) {
            return this[pPrice.Item].Count >= pPrice.Count * pCount;
        }

        /// <summary>
        /// Infinite lives pass even when the count is 0.
        /// </summary>
        public Boolean IsEnoughLives() {
            return Resources.Lives > 0 || Resources.IsLivesInfinity;
        }

        /// <summary>
        /// Loads every part; levels come before the parts that read them.
        /// </summary>
        public virtual void Load() {
            Items.Load();
            Levels.Load();
            Episodes.Load();
            if (Fairs != null) {
                Fairs.Load();
            }
            Resources.Load();
            Friends.Load();
            Requests.Load();
            // Reached only after every part loaded without throwing.
            IsLoaded = true;
        }

        /// <summary>
        /// Called when the game comes back to the foreground.
        /// </summary>
        public virtual void OnUpdate() {
        }

        /// <summary>
        /// The base class only reads state; every change below is done by the subclass.
        /// </summary>
        public abstract void Login();

        public abstract void Logout();

        public abstract void Reset();

        public abstract void StartLevel(UserLevel pLevel, IList<UserItem> pStartBoosts);

        public abstract void StopLevel(UserLevel pLevel, Play.Field.PlayFieldStatistics pStatistics, Boolean pWin);

        public abstract void OpenEpisode(UserEpisode pEpisode, Boolean pBuy);

        public abstract void FinishFair(UserFair pFair);

        public abstract void Buy(UserItem pItem, ItemPrice pPrice, Int32 pCount);

        public abstract void Use(UserItem pItem, Int32 pCount);

        public abstract void BuyUse(Item pItem, ItemPrice pPrice, Int32 pCount);

        public abstract void Pay(BankProduct pProduct);

        public abstract void GainLevel(Int32 pId);

        public abstract void GainItem(UserItem pItem, Int32 pCount);

        public abstract void TakeDailyBonus();

        public abstract void TakeAdvertisingGift(GiftAdvertisingType pType, Object pData = null);

        public abstract void TakeNotificationGift(UserItem pItem, Int32 pCount);

        /// <summary>
        /// TryGetValue keeps a missing id from throwing and turns it into null.
        /// </summary>
        private static T Find<T>(IDictionary<Int32, T> pAll, Int32 pId) where T : class {
            T lResult;
            return pAll.TryGetValue(pId, out lResult) ? lResult : null;
        }
    }
}
