/*
 * Tracks a player's progress in one fair: its state, start time, score and counters, the player's
 * levels that match the fair's levels, and which of those is current. Levels is built the first
 * time it is read and is cached after that. UpdateCurrent closes every fair level, then opens them
 * in key order from 1 until it reaches the first unfinished one, which becomes CurrentLevel.
 */
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Static.Fairs;
using CyvoVia.Gourmania.Model.User.Levels;

namespace CyvoVia.Gourmania.Model.User.Fairs
{
    public sealed class UserFair
    {
        private readonly UserData mUserData;
        private FairLevel mCurrent;
        private IDictionary<int, UserLevel> mLevels;

        internal UserFair(UserData pUserData)
        {
            this.mUserData = pUserData;
        }
        public Fair Fair { get; internal set; }
        public UserFairState State { get; set; }
        public long Time { get; set; }
        public int Score { get; set; }
        public int OpenCount { get; set; }
        public int FinishCount { get; set; }
        public int Id
        {
            get { return Fair.Id; }
        }
        public FairLevel CurrentLevel
        {
            get { return this.mCurrent; }
        }
        public IDictionary<int, UserLevel> Levels
        {
            get
            {
                // Keys match Fair.Levels, and the values are the player's levels looked up by each
                // fair level's Level number. The map is built once, so later changes to
                // Fair.Levels are not reflected.
                if (this.mLevels == null) this.mLevels = Fair.Levels.ToDictionary(i => i.Key, i => mUserData[i.Value.Level]);
                return (this.mLevels == null ? null : this.mLevels.AsReadOnly());
            }
        }
        public long TargetTime
        {
            get
            {
                switch (State)
                {
                    // Both states end 7 × 24 × 3600 = 604800 after Time; any other state gives 0.
                    case UserFairState.Normal: return Time + 7 * 24 * 3600;
                    case UserFairState.Special: return Time + 7 * 24 * 3600;
                    default: return 0;
                }
            }
        }
        public bool IsDisplay
        {
            get { return State != UserFairState.Disabled; }
        }
        internal void UpdateCurrent()
        {
            this.mCurrent = null;
            foreach (var level in Fair.Levels)
            {
                mUserData[level.Value.Level].IsOpen = false;
            }
            // Expects keys to run from 1 to Count. Example: with three levels and only level 1
            // finished, levels 1 and 2 are opened and level 2 becomes current, while level 3 stays
            // closed.
            for (var i = 0; i < Fair.Levels.Count; i++)
            {
                var level = Fair.Levels[i + 1];
                var userLevel = Levels[i + 1];
                userLevel.IsOpen = true;
                if (!userLevel.IsFinished)
                {
                    this.mCurrent = level;
                    break;
                }
            }
            // When every level is finished, all of them are open and the level at the last key,
            // Count, becomes current.
            if (this.mCurrent == null) this.mCurrent = Fair.Levels[Fair.Levels.Count];
        }
        public override string ToString()
        {
            // Produces text such as [UserFair: Id=5].
            return string.Format("[{0}: Id={1}]", this.GetType().Name, Id);
        }
    }
}
