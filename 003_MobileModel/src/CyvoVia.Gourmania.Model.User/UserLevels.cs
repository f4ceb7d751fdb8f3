/*
 * Keeps each level's best score in a local storage table keyed by level Id and loads it onto
 * levels through OnLevelLoad. Score changes go through OnLevelChange, which writes the record
 * before the base notification. Between StartTransaction and CommitTransaction, the OnChange
 * override only records that a change happened, and commit raises one notification for all of
 * them. Rollback clears both flags and reloads from storage.
 */
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Gourmania.Model.Static.Fairs;
using CyvoVia.Gourmania.Model.User.Data;
using CyvoVia.Gourmania.Model.User.Fairs;
using CyvoVia.Gourmania.Model.User.Levels;

namespace CyvoVia.Gourmania.Model.User
{
    internal sealed class UserLevels : CyvoVia.Gourmania.Model.User.Levels.UserLevels
    {
        private IDictionary<int, UserLevelData> mData;

        /// <summary>
        /// mInTransaction suppresses OnChange, and mChanges remembers that a notification was
        /// suppressed.
        /// </summary>
        private bool mInTransaction;
        private bool mChanges;

        public UserLevels(UserData pUserData) : base(pUserData)
        {}

        public MobileUserData UserData
        {
            get { return (MobileUserData) base.UserData; }
        }


        public override void Load()
        {
            mData = UserData.Connection.CreateStorage<UserLevelData>().ToDictionary(pData => pData.Id);

            if (mData != null)
            {
                base.Load();
            }
        }

        internal void UpdateScore(UserLevel pLevel, int pScore)
        {
            // Replaces the best score with pScore without comparing it to the old value.
            pLevel.BestScore = pScore;

            OnLevelChange(pLevel);
        }

        internal void LoseLevelReset(UserLevel pLevel)
        {
            UserFair lFair = pLevel.Fair;
            // Only unfinished levels that belong to a fair reset earlier levels.
            if (lFair != null && !pLevel.IsFinished)
            {
                int lLevelId = pLevel.Level.FairLevel.Id;
                // Walks back from the previous fair level towards 1. Reset 0 stops before touching
                // a level, Reset 2 stops after clearing it, and any other value clears it and
                // continues. Losing fair level 5, with level 4 at Reset 1 and level 3 at Reset 2,
                // clears levels 4 and 3.
                for (int lId = lLevelId - 1; lId >= 1; lId--)
                {
                    FairLevel lFairLevel = lFair.Fair.Levels[lId];
                    if(lFairLevel.Reset == 0)
                    {
                        return;
                    }
                    UserLevel lLevel = All[lFairLevel.Level.Id];
                    lLevel.BestScore = 0;
                    if (mData != null)
                    {
                        UserData.Connection.DeleteEntry(mData, lLevel.Id);
                    }
                    // Calls the base method directly, because the override would write the
                    // just-deleted record back to storage.
                    base.OnLevelChange(lLevel);
                    if(lFairLevel.Reset == 2)
                    {
                        return;
                    }
                }
            }
        }

        internal void OnSync(UserLevel pLevel)
        {
            if (mData != null)
            {
                // Written without a change notification; OnSyncComplete raises one after all
                // levels are synced.
                UserData.Connection.UpdateEntry(mData, pLevel.Id, pData =>
                {
                    pData.Id = pLevel.Id;
                    pData.BestScore = pLevel.BestScore;
                });
            }
        }

        internal void OnSyncComplete()
        {
            // After a sync the current level may already be finished, so it is advanced before
            // listeners are notified.
            if (Current.IsFinished)
            {
                UpdateCurrent();
            }

            OnChange();
        }

        internal void StartTransaction()
        {
            mInTransaction = true;
            mChanges = false;
        }

        internal void CommitTransaction()
        {
            mInTransaction = false;
            if (mChanges)
            {
                // A single notification stands for every change made during the transaction.
                OnChange();
            }
            mChanges = false;
        }

        internal void RollbackTransaction()
        {
            mInTransaction = false;
            mChanges = false;
            Load();
        }

        protected override void OnChange()
        {
            if (mInTransaction)
            {
                mChanges = true;
                return;
            }

            base.OnChange();
        }

        protected override void OnLevelLoad(UserLevel pLevel)
        {
            UserLevelData lData;
            if (mData != null && mData.TryGetValue(pLevel.Id, out lData))
            {
                pLevel.BestScore = lData.BestScore;
            }
            else
            {
                base.OnLevelLoad(pLevel);
            }
        }

        protected override void OnLevelChange(UserLevel pLevel)
        {
            if (mData != null)
            {
                UserData.Connection.UpdateEntry(mData, pLevel.Id, pData =>
                {
                    pData.Id = pLevel.Id;
                    pData.BestScore = pLevel.BestScore;
                });
            }

            base.OnLevelChange(pLevel);
        }
    }
}
