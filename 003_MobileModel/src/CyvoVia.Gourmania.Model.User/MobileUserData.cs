/*
 * Holds the mobile player's save data and keeps it consistent across a local SQLite store, the
 * game server and the social login. Every player action (start or stop a level, buy, use, pay,
 * take gifts or requests) first checks its inputs outside any transaction and throws on bad ones.
 * It then does its changes inside RunTransaction, which opens a transaction on each user
 * collection and on the SQLite connection, and commits them together or rolls them all back. Load
 * must run before any of this, because RunTransaction does nothing while no connection exists.
 * Login gets an auth key from the server, and Sync then sends local items, levels and episodes up
 * and merges the server's answer back in.
 */
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Network;
using CyvoVia.Gourmania.Model.Network.Operations;
using CyvoVia.Gourmania.Model.Network.Serialization;
using CyvoVia.Gourmania.Model.Static.Bank;
using CyvoVia.Gourmania.Model.Static.Drops;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.Model.User.Episodes;
using CyvoVia.Gourmania.Model.User.Fairs;
using CyvoVia.Gourmania.Model.User.Friends;
using CyvoVia.Gourmania.Model.User.Items;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.Model.User.Requests;
using CyvoVia.Gourmania.Model.User.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CyvoVia.Gourmania.Model.User
{
    internal sealed class MobileUserData : UserData, IDisposable
    {
        /// <summary>
        /// Each collection gets this instance as its owner. They are stored through the private
        /// setters into the base fields, so the casting getters below hold the mobile types until
        /// Dispose sets them to null.
        /// </summary>
        public MobileUserData(MobileModel pModel)
            : base()
        {
            mModel = pModel;
            Items = new UserItems(this);
            Levels = new UserLevels(this);
            Episodes = new UserEpisodes(this);
            Resources = new UserResources(this);
            Friends = new UserFriends(this);
            Requests = new UserRequests(this);
            Fairs = new UserFairs(this);
        }

        public String Id
        {
            get
            {
                return Viral.Id;
            }
        }

        public String AuthKey
        {
            get
            {
                return mAuthKey;
            }
        }

        public Boolean IsLogged
        {
            get
            {
                return mLogged;
            }
        }

        /// <summary>
        /// Requires the model thread and otherwise throws. It quietly does nothing while the social
        /// login is signed out. A failure is logged and leaves the user signed out with no key, so
        /// the next OnUpdate calls Login again.
        /// </summary>
        public override void Login()
        {
            if (Viral.IsLogged == false)
            {
                return;
            }

            if (Model.Thread.IsCurrent == false)
            {
                throw new Exception("UserData.Login avalible only in model thread");
            }

            try
            {
                // The player's social profile is fetched only when its Id is still empty; the lock
                // keeps another thread from reading or refreshing that profile at the same time.
                lock (Viral.Me)
                {
                    if (String.IsNullOrEmpty(Viral.Me.Id))
                    {
                        Viral.InfoUpdate();
                    }
                }

                // The info refresh can end the social session, so the check is made again before
                // anything is sent to the server.
                if (Viral.IsLogged == false)
                {
                    return;
                }

                // IsLogged is set before the key arrives; Sync waits in exactly that state (logged
                // but keyless) until AuthKey is filled or the user is logged out.
                mLogged = true;
 
                AuthOperation lOperation = new AuthOperation(Viral.Key);
                Network.Request(lOperation);

                mAuthKey = lOperation.AuthKey;
                Model.Run(Sync);

                Friends.Update(false);
            }
            catch (Exception e)
            {
                Log.Exception(LogTag, e);

                mLogged = false;
                mAuthKey = null;
            }
        }

        public override void Logout()
        {
            Friends.Logout();
            Requests.Logout();

            mLogged = false;
            mAuthKey = null;
        }

        /// <summary>
        /// Pushes local state to the server and applies what comes back. It returns early if the
        /// social login is off, or if the user is logged out while it waits for the auth key.
        /// </summary>
        private void Sync()
        {
            if (Viral.IsLogged == false)
            {
                return;
            }

            // Polls every 10 ms. The loop ends when Login stores the key or when Logout or a
            // failed Login clears IsLogged.
            while (IsLogged && String.IsNullOrEmpty(AuthKey))
            {
                Thread.Sleep(10);
            }

            if (IsLogged == false || String.IsNullOrEmpty(AuthKey))
            {
                return;
            }
            
            if (Model.Thread.IsCurrent == false)
            {
                throw new Exception("UserData.Sync avalible only in model thread");
            }

            // Only levels with Id up to 235 are sent, and the same filter is used when the reply
            // is merged, so the two sides match.
            SyncOperation lOperation = new SyncOperation(
                Id,
                AuthKey,
                SyncOperation.GetItemsData(Items.All.Values),
                SyncOperation.GetLevelsData(Levels.All.Values.Where(i => i.Id <= 235)),
                SyncOperation.GetEpisodesData(Episodes.All.Values)
                );
            Network.Request(lOperation);
            // Model time is taken from the server's reply before any merge, so code that runs
            // during the merge sees server time.
            Model.Time = lOperation.Time;

            // Each collection first gets OnSync for every entry the server changed and then one
            // OnSyncComplete. All three merges share one transaction, so an exception in any of
            // them rolls them all back.
            RunTransaction(delegate
            {
                IEnumerable<UserItem> lUpdatedItems = lOperation.UpdateItemsData(Items.All.Values);
                foreach (UserItem lItem in lUpdatedItems)
                {
                    Items.OnSync(lItem);
                }
                Items.OnSyncComplete();

                IEnumerable<UserLevel> lUpdatedLevels = lOperation.UpdateLevelsData(Levels.All.Values.Where(i => i.Id <= 235));
                foreach (UserLevel lLevel in lUpdatedLevels)
                {
                    Levels.OnSync(lLevel);
                }
                Levels.OnSyncComplete();

                IEnumerable<UserEpisode> lUpdatedEpisodes = lOperation.UpdateEpisodesData(Episodes.All.Values);
                foreach (UserEpisode lEpisode in lUpdatedEpisodes)
                {
                    Episodes.OnSync(lEpisode);
                }
                Episodes.OnSyncComplete();
            });
            
            // Requests are updated after the commit and outside the transaction, as they take no
            // part in Start/Commit/RollbackTransaction.
            Requests.Update(lOperation.Requests);

            if (Achievements != null && Achievements.IsAuth)
            {
                Achievements.UpdateProgress();
            }
        }

        public UserConnection Connection
        {
            get
            {
                return mConnection;
            }
        }

        public NetworkClient Network
        {
            get
            {
                return Model.NetworkClient;
            }
        }

        /// <summary>
        /// The mobile collection properties hide the base ones. Each getter casts the shared base
        /// field, which the constructor fills with the mobile type, and returns null after Dispose.
        /// </summary>
        public new UserItems Items
        {
            get
            {
                return (UserItems)mItems;
            }

            private set
            {
                mItems = value;
            }
        }

        public new UserLevels Levels
        {
            get
            {
                return (UserLevels)mLevels;
            }

            private set
            {
                mLevels = value;
            }
        }

        public new UserEpisodes Episodes
        {
            get
            {
                return (UserEpisodes)mEpisodes;
            }

            private set
            {
                mEpisodes = value;
            }
        }

        public new UserFairs Fairs
        {
            get
            {
                return (UserFairs)mFairs;
            }

            private set
            {
                mFairs = value;
            }
        }

        public new UserResources Resources
        {
            get
            {
                return (UserResources)mResources;
            }
            
            private set
            {
                mResources = value;
            }
        }

        public new UserFriends Friends
        {
            get
            {
                return (UserFriends)mFriends;
            }

            private set
            {
                mFriends = value;
            }
        }

        public new UserRequests Requests
        {
            get
            {
                return (UserRequests)mRequests;
            }

            private set
            {
                mRequests = value;
            }
        }
        
        public new MobileModel Model
        {
            get
            {
                return (MobileModel)mModel;
            }
        }

        /// <summary>
        /// Can run only once: a second call throws because mConnection is already set. The base
        /// load runs inside one SQLite transaction, and its exception is logged and rethrown so it
        /// leaves RunInTransaction and the caller sees it.
        /// </summary>
        public override void Load()
        {
            if (mConnection != null)
            {
                throw new ModelException("User already loaded");
            }
            
            mConnection = new UserConnection(Model);
            mConnection.RunTransaction(delegate
            {
                try
                {
                    base.Load();
                }
                catch (Exception e)
                {
                    Log.Exception(LogTag, e);
                    throw;
                }
            });            
         }

        /// <summary>
        /// Load must have run first, because mConnection is used here without a null check. The
        /// store file is deleted and reopened empty, and the base load then refills from it without
        /// a transaction.
        /// </summary>
        public override void Reset()
        {
            mConnection.Reset();
            base.Load();
        }

        /// <summary>
        /// Called on each model update. Lives are refreshed first. While the social login is on, a
        /// signed-in user is synced and friends are refreshed; otherwise Login is tried again.
        /// </summary>
        public override void OnUpdate()
        {
            base.OnUpdate();

            Resources.OnLives();

            if (Viral.IsLogged)
            {
                if (IsLogged)
                {
                    Model.Run(Sync);
                    Friends.Update(true);
                }
                else
                {
                    Login();
                }
            }
        }

        /// <summary>
        /// Collections are set to null before the connection is closed. Only Resources and the
        /// connection are disposed. Later transactions become no-ops because RunTransaction sees no
        /// connection.
        /// </summary>
        public void Dispose()
        {
            Items = null;
            Levels = null;
            Episodes = null;
            Fairs = null;
            if (Resources != null)
            {
                Resources.Dispose();
                Resources = null;
            }
            Friends = null;
            Requests = null;

            if (mConnection != null)
            {
                mConnection.Dispose();
                mConnection = null;
            }
        }

        /// <summary>
        /// Without a connection the action is skipped silently and no error is raised. If the
        /// action or the SQLite transaction throws, every collection is rolled back and the
        /// exception is rethrown. The order is start, run inside the SQLite transaction, then
        /// commit the collections.
        /// </summary>
        internal void RunTransaction(Action pAction)
        {
            if (mConnection == null)
            {
                return;
            }

            try
            {
                StartTransaction();
                mConnection.RunTransaction(
                    delegate
                    {
                        try
                        {
                            pAction.Invoke();
                        }
                        catch (Exception e)
                        {
                            Log.Exception(LogTag, e);
                            throw;
                        }
                    }
                    );
                CommitTransaction();
            }
            catch (Exception)
            {
                RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Collections that are null after Dispose are skipped. Requests is not part of this, nor
        /// of commit or rollback.
        /// </summary>
        private void StartTransaction()
        {
            if (Items != null)
            {
                Items.StartTransaction();
            }

            if (Levels != null)
            {
                Levels.StartTransaction();
            }

            if (Episodes != null)
            {
                Episodes.StartTransaction();
            }

            if (Fairs != null)
            {
                Fairs.StartTransaction();
            }

            if (Resources != null)
            {
                Resources.StartTransaction();
            }

            if (Friends != null)
            {
                Friends.StartTransaction();
            }
        }

        private void CommitTransaction()
        {
            if (Items != null)
            {
                Items.CommitTransaction();
            }

            if (Levels != null)
            {
                Levels.CommitTransaction();
            }

            if (Episodes != null)
            {
                Episodes.CommitTransaction();
            }

            if (Fairs != null)
            {
                Fairs.CommitTransaction();
            }

            if (Resources != null)
            {
                Resources.CommitTransaction();
            }

            if (Friends != null)
            {
                Friends.CommitTransaction();
            }
        }

        private void RollbackTransaction()
        {
            if (Items != null)
            {
                Items.RollbackTransaction();
            }

            if (Levels != null)
            {
                Levels.RollbackTransaction();
            }

            if (Episodes != null)
            {
                Episodes.RollbackTransaction();
            }

            if (Fairs != null)
            {
                Fairs.RollbackTransaction();
            }

            if (Resources != null)
            {
                Resources.RollbackTransaction();
            }

            if (Friends != null)
            {
                Friends.RollbackTransaction();
            }
        }

        /// <summary>
        /// Lives are checked before the transaction, so a player without lives spends no boosts.
        /// </summary>
        public override void StartLevel(UserLevel pLevel, IList<UserItem> pStartBoosts)
        {
            if (pLevel == null)
            {
                throw new ArgumentNullException();
            }

            if (IsEnoughLives() == false)
            {
                throw new ModelException("Not enough lives");
            }

            Log.Info(LogTag, "StartLevel: " + pLevel.Id);

            RunTransaction(delegate
            {
                if (pStartBoosts != null)
                {
                    foreach (UserItem lItem in pStartBoosts)
                    {
                        // Boosts the player has none of are skipped rather than failing; each
                        // boost the player owns costs exactly one.
                        if (lItem.Count > 0)
                        {
                            Items.Spend(lItem, 1);
                        }
                    }
                }

                Resources.StartLevel(pLevel.Id);
            });
        }

        public override void StopLevel(UserLevel pLevel, Play.Field.PlayFieldStatistics pStatistics, Boolean pWin)
        {
            // A loss may come without statistics, but a win must have them. Because of this check
            // the else branch below runs only for losses.
            if (pLevel == null || pWin && pStatistics == null)
            {
                throw new ArgumentNullException();
            }

            Boolean lScoreUpdate = false;
            Boolean lOpenLevel = false;
            String lStatistics = pStatistics != null ? Environment.NewLine + pStatistics : String.Empty;

            Log.Info(LogTag, "StopLevel: " + pLevel.Id + ", Win: " + pWin + lStatistics);
 
            RunTransaction(delegate
            {   
                if (pWin && pStatistics != null)
                {
                    Int32 lStars = pStatistics.Stars;
                    // Only a win with stars on the current level opens new content. Replaying an
                    // older level can still raise its best score but gives no rewards.
                    if (lStars > 0 && pLevel == Levels.Current)
                    {
                        // Both drop ids are built from the level id; an id that is missing from
                        // the static drops is skipped by Give(String).
                        Give(String.Format("drop_level{0}_boost_1", pLevel.Id));
                        Give(String.Format("drop_level{0}_boost_2", pLevel.Id));

                        UserLevel lNextLevel;
                        if (Levels.All.TryGetValue(pLevel.Id + 1, out lNextLevel))
                        {
                            UserEpisode lNextEpisode = lNextLevel.Episode;
                            // The next episode's timer starts only when that episode is locked and
                            // has no open time yet, so winning again does not restart a running
                            // timer.
                            if (lNextEpisode != null && lNextEpisode.IsAvalible == false && lNextEpisode.OpenTime == 0)
                            {                               
                                Episodes.StartTimer(lNextEpisode);
                            }
                        }

                        if (Fairs != null)
                        {
                            // Fairs are refreshed only when level 9 is won, which makes level 10
                            // the next one.
                            if (pLevel.Id + 1 == 10)
                            {
                                Fairs.UpdateFairs();
                            }
                        }

                        lOpenLevel = true;
                    }

                    if (pLevel.BestScore < pStatistics.Score)
                    {
                        Levels.UpdateScore(pLevel, pStatistics.Score);
                        lScoreUpdate = true;
                    }
                }
                else
                {
                    Levels.LoseLevelReset(pLevel);
                    Resources.LoseLive();
                }

                Resources.StopLevel(pLevel.Id);
            });

            // Both flags are set inside the transaction, so they stay false if the transaction was
            // skipped or threw.
            if (lOpenLevel && Analytics != null)
            {
                Analytics.OnLevelProgress(pLevel);
            }

            // Only a better score triggers a server sync; an ordinary loss or a win without a new
            // best score stays local until the next OnUpdate.
            if (lScoreUpdate)
            {
                Model.Run(Sync);
            }
        }

        /// <summary>
        /// An episode opens either by paying its price (pBuy) or for free once its open time has
        /// come. Both paths are checked before the transaction, and a sync always follows.
        /// </summary>
        public override void OpenEpisode(UserEpisode pEpisode, Boolean pBuy)
        {
            if (pEpisode == null)
            {
                throw new ArgumentNullException();
            }

            if (pEpisode.IsAvalible)
            {
                throw new ModelException("Episode alredy avalible");
            }

            if (pBuy && IsEnoughItems(pEpisode.Price, 1) == false)
            {
                throw new ModelException("Not enough money");
            }

            if (pBuy == false && pEpisode.IsMayOpen == false)
            {
                throw new ModelException("Episode open time has not come yet");
            }

            Log.Info(LogTag, String.Format("Open Episode: {0}", pEpisode.Id));

            RunTransaction(delegate
            {
                if (pBuy)
                {
                    Items.Spend(this[pEpisode.Price.Item], pEpisode.Price.Count);
                }

                Episodes.Open(pEpisode);
            });

            if (Analytics != null)
            {
                Analytics.OnEpisodeOpen(pEpisode, pBuy);
            }           
            
            Model.Run(Sync);
        }

        public override void FinishFair(UserFair pFair)
        {
            Log.Info(LogTag, String.Format("Finish Fair: {0}", pFair.Id));

            // a finished fair is not offered again; the next one comes on in its place
            RunTransaction(delegate
            {
                pFair.FinishCount++;
                Fairs.Disable(pFair);
                Fairs.UpdateFairs();
            });
        }

        /// <summary>
        /// The total cost is the price times pCount, and the amount given is the item's pack count
        /// times pCount. For example, a price of 50 coins with pCount 3 spends 150 coins, and a
        /// pack of 5 gives 15.
        /// </summary>
        public override void Buy(UserItem pItem, ItemPrice pPrice, Int32 pCount)
        {
            if (pCount < 1)
            {
                throw new ArgumentException();
            }

            if (pItem == null || pPrice == null)
            {
                throw new ArgumentNullException();
            }

            if (IsEnoughItems(pPrice, pCount) == false)
            {
                throw new ModelException("Not enough money");
            }

            Log.Info(LogTag, String.Format("Buy: {0}[{1}] for {2}", pItem.Item, pCount, pPrice));
            
            RunTransaction(delegate
            {
                Items.Spend(this[pPrice.Item], pPrice.Count * pCount);
                Items.Give(pItem, pItem.Item.Count * pCount);
            });

            if (Analytics != null)
            {
                Analytics.OnItemBuy(pItem, pPrice, pCount);
            }
        }

        public override void Use(UserItem pItem, Int32 pCount)
        {
            if (pCount < 1)
            {
                throw new ArgumentException();
            }

            if (pItem == null)
            {
                throw new ArgumentNullException();
            }

            // Running out does not block use for an item that is time-filled.
            if (pItem.Count <= 0 && pItem.IsTimeFilled == false)
            {
                throw new ModelException("Not enough item");
            }
            
            Log.Info(LogTag, String.Format("Use: {0}[{1}]", pItem.Item, pCount));
            
            RunTransaction(delegate
            {
                Items.Spend(pItem, pCount);
            });

            if (Analytics != null)
            {
                Analytics.OnItemUse(pItem, pCount);
            }
        }

        /// <summary>
        /// Buys a static item and applies its effect straight away, without keeping it in the
        /// inventory. Apply throws for items it cannot handle, and that rolls back the money
        /// already spent.
        /// </summary>
        public override void BuyUse(Item pItem, ItemPrice pPrice, Int32 pCount)
        {
            if (pCount < 1)
            {
                throw new ArgumentException();
            }

            if (pItem == null || pPrice == null)
            {
                throw new ArgumentNullException();
            }

            if (IsEnoughItems(pPrice, pCount) == false)
            {
                throw new ModelException("Not enough money");
            }

            Log.Info(LogTag, String.Format("BuyUse: {0}[{1}] for {2}", pItem, pCount, pPrice));
            
            RunTransaction(delegate
            {
                Items.Spend(this[pPrice.Item], pPrice.Count * pCount);

                Apply(pItem, pCount);

                IDictionary<String, Single> lUseDrop = pItem.UseDrop;
                if (lUseDrop != null)
                {
                    foreach (KeyValuePair<String, Single> i in lUseDrop)
                    {
                        // Each drop value works as a percent chance against a draw in [0, 1)
                        // scaled by 100. For example, 25 gives the drop about a quarter of the
                        // time, and 100 or more always gives it.
                        if (i.Value >= Utils.Random.NextDouble() * 100d)
                        {
                            Give(i.Key);
                        }
                    }
                }
            });

            if (Analytics != null)
            {
                // The static item is turned into the player's UserItem for the analytics calls.
                Analytics.OnItemBuy(this[pItem], pPrice, pCount);
                Analytics.OnItemUse(this[pItem], pCount);
            }
        }

        /// <summary>
        /// Only life and day products are handled; any other type throws inside the transaction, so
        /// nothing is granted and Resources.Payment is not recorded.
        /// </summary>
        public override void Pay(BankProduct pProduct)
        {
            if (pProduct == null)
            {
                throw new ArgumentNullException();
            }
            
            Log.Info(LogTag, "Pay: " + pProduct);
            
            RunTransaction(delegate
            {
                switch (pProduct.Type)
                {
                    case ProductType.Life:
                    case ProductType.Days:
                        // The product id must be a key in the item collection.
                        UserItem lItem = Items.All[pProduct.Id];
                        // A "vip" item grants infinite lives for its action time instead of adding
                        // pProduct.Count of the item.
                        if (lItem.Item.Type == "vip")
                        {
                            Resources.GainInfiniteLives(lItem.Item.ActionTime);
                        }
                        else
                        {
                            Items.Give(lItem, pProduct.Count);
                        }

                        break;
                    
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                Resources.Payment();
            });

            if (Analytics != null)
            {
                Analytics.OnPay(pProduct);
            }
        }

        /// <summary>
        /// Test builds only; elsewhere it returns silently. For example, with the current level 12
        /// and pId 300, levels 12 through 235 that are not finished get a score of Stars[0] * 800
        /// each. The episode of level 236, if that level exists, then starts its timer.
        /// </summary>
        public override void GainLevel(Int32 pId)
        {
            if (Model.IsTest == false)
            {
                return;
            }

            if (pId < 1)
            {
                throw new ArgumentException();
            }

            Log.Info(LogTag, String.Format("Gain Level: {0}", pId));

            RunTransaction(delegate
            {
                Int32 lFrom = Levels.Current.Id;
                Int32 lTo = Math.Min(pId, 235);
               
                for (Int32 lId = lFrom; lId <= lTo; lId++)
                {
                    UserLevel lLevel;
                    if (Levels.All.TryGetValue(lId, out lLevel))
                    {
                        if (lLevel.IsFinished == false)
                        {
                            Levels.UpdateScore(lLevel, lLevel.Level.Targets.Stars[0] * 800);
                        }
                    }
                }

                UserLevel lNextLevel;
                if (Levels.All.TryGetValue(lTo + 1, out lNextLevel))
                {
                    // This step runs even when pId is below the current level and the loop did
                    // nothing.
                    if (lNextLevel.Episode.IsAvalible == false)
                    {
                        Episodes.StartTimer(lNextLevel.Episode);
                    }
                }
            });
        }

        public override void GainItem(UserItem pItem, Int32 pCount)
        {
            if (Model.IsTest == false)
            {
                return;
            }

            if (pCount < 1)
            {
                throw new ArgumentException();
            }

            if (pItem == null)
            {
                throw new ArgumentNullException();
            }

            Log.Info(LogTag, String.Format("Gain Item: {0}:{1}", pItem, pCount));

            RunTransaction(delegate
            {
                Items.Give(pItem, pCount);
            });
        }

        /// <summary>
        /// A negative BonusDay marks the bonus as taken. Otherwise the next day is BonusDay + 1;
        /// for example, BonusDay 0 reads drop "maraphon1".
        /// </summary>
        public override void TakeDailyBonus()
        {
            if (Resources.BonusDay < 0)
            {
                throw new ModelException("Daily Bonus already taked");
            }

            Int32 lDay = Resources.BonusDay + 1;

            Log.Info(LogTag, "Take Daily Bonus: " + lDay);

            // The drop is looked up before the transaction, so a missing key throws before
            // anything changes.
            Drop lDrop = Model.StaticData.Drops["maraphon" + lDay];

            RunTransaction(delegate
            {
                Give(lDrop);
                Resources.StepBonusDay();
            });

            if (Analytics != null)
            {
                Analytics.OnTakeDailyBonus(lDay, lDrop);
            }
        }

        /// <summary>
        /// The gift type and pData must match. A pData of the wrong type is ignored, the Stars type
        /// gives nothing, and a type not listed here falls through without any change.
        /// </summary>
        public override void TakeAdvertisingGift(GiftAdvertisingType pType, Object pData)
        {
            Log.Info(LogTag, "Take Advertising Gift: " + pType);

            RunTransaction(delegate
            {
                switch (pType)
                {
                    case GiftAdvertisingType.Bank:
                        // Always one of the item with key 3 in the item collection.
                        Items.Give(Items.All[3], 1);
                        break;

                    case GiftAdvertisingType.Life:
                        Resources.GainLives(1);
                        break;

                    case GiftAdvertisingType.Episode:
                        UserEpisode lEpisode = pData as UserEpisode;
                        if (lEpisode != null)
                        {
                            Episodes.HelpFriend(lEpisode, "ad");
                        }
                        break;

                    case GiftAdvertisingType.Stars:
                        break;

                    case GiftAdvertisingType.Boost:
                        
                        UserItem lItem = pData as UserItem;
                        if (lItem != null && lItem.Item.AdvertisingCount > 0)
                        {
                            Items.Give(lItem, lItem.Item.AdvertisingCount);
                        }
                      
                        break;
                }
            });
        }

        public override void TakeNotificationGift(UserItem pItem, Int32 pCount)
        {
            if (pCount < 1)
            {
                throw new ArgumentException();
            }

            if (pItem == null)
            {
                throw new ArgumentNullException();
            }

            Log.Info(LogTag, String.Format("Take Notification Gift: {0}:{1}", pItem, pCount));

            RunTransaction(delegate
            {
                Items.Give(pItem, pCount);
            });
        }

        /// <summary>
        /// Only requests whose status is Helped are accepted. The request's status is not changed
        /// here.
        /// </summary>
        public void TakeRequest(UserRequest pRequest)
        {
            if (pRequest == null)
            {
                throw new ArgumentNullException();
            }
            
            if(pRequest.Status != UserRequestStatus.Helped)
            {
                throw new ArgumentException();
            }

            Log.Info(LogTag, String.Format("Take Request: {0}", pRequest));
            RunTransaction(delegate
            {
                switch (pRequest.Type)
                {
                    case UserRequestType.RequestLife:
                        // For life requests, Data is the number of lives to grant; for episode
                        // requests, it is the episode key.
                        Resources.GainLives(pRequest.Data);
                        break;

                    case UserRequestType.RequestEpisode:
                        UserEpisode lEpisode;
                        if (Episodes.All.TryGetValue(pRequest.Data, out lEpisode))
                        {
                            if (lEpisode.IsOpen == false)
                            {
                                Episodes.HelpFriend(lEpisode, pRequest.FriendId);
                            }
                        }
                        break;

                    case UserRequestType.Gift:
                    case UserRequestType.EpisodeHardmodeRank1:
                    case UserRequestType.EpisodeHardmodeRank2:
                    case UserRequestType.EpisodeHardmodeRank3:
                    case UserRequestType.EpisodeOpenQuick:
                        break;

                    // An unknown request type throws inside the transaction, so the rollback
                    // leaves the state as it was.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            });
        }

        /// <summary>
        /// Items with no type have no effect. An "energy_refill" item grants Value * pCount lives,
        /// for example 5 * 2 = 10. Any other type throws, which rolls back the surrounding BuyUse.
        /// </summary>
        private void Apply(Item pItem, Int32 pCount)
        {
            if (pCount < 1)
            {
                throw new ArgumentException();
            }
            if (String.IsNullOrEmpty(pItem.Type))
            {
                return;
            }

            switch(pItem.Type)
            {
                case "energy_refill":
                    Resources.GainLives(pItem.Value * pCount);
                    break;

                default:
                    throw new ModelException("Item can not be applied");
            }
        }

        /// <summary>
        /// Drop ids that are unknown are ignored without error.
        /// </summary>
        private void Give(String pDropId)
        {
            Drop lDrop;
            if (Model.StaticData.Drops.TryGetValue(pDropId, out lDrop))
            {
                Give(lDrop);
            }
        }

        /// <summary>
        /// Each drop is rolled by GetDrop into static items with counts. Each of those is mapped to
        /// the player's UserItem and added to it.
        /// </summary>
        private void Give(Drop pDrop)
        {
            IDictionary<Item, Int32> lItemsDrop = pDrop.GetDrop();
            foreach (KeyValuePair<Item, Int32> p in lItemsDrop)
            {
                Log.Info(LogTag, String.Format("Drop: {0}({1})", p.Key, p.Value));
                Items.Give(this[p.Key], p.Value);
            }
        }

        /// <summary>
        /// Set only by a successful Login and cleared by Logout or a failed Login; Sync waits on
        /// it.
        /// </summary>
        private String mAuthKey;
        private Boolean mLogged;
        /// <summary>
        /// Null until Load and again after Dispose. RunTransaction uses it to decide whether to do
        /// anything at all.
        /// </summary>
        private UserConnection mConnection;

        private const String LogTag = "UserData";
    }
}
