/*
 * Tracks the player's stock of one static item and a rest period measured against the model clock.
 */
using System;
using CyvoVia.Gourmania.Model.Static.Items;

namespace CyvoVia.Gourmania.Model.User.Items {
    public sealed class UserItem {
        private readonly UserData mUserData;
        /// <summary>
        /// Count and Change are stored bitwise-complemented, so the initial -1 reads back as 0.
        /// </summary>
        private Int32 mCount = -1;
        private Int32 mChange = -1;

        internal UserItem(UserData pUserData) {
            mUserData = pUserData;
        }

        private Int64 Now {
            get { return mUserData.Model.Time; }
        }

        public Item Item { get; internal set; }

        public Int64 TimeLeft {
            // Remaining rest time, floored at zero. With LastUseTime 100, RestTime 30 and Now 110
            // it gives 20; at Now 140 it gives 0.
            get { return Math.Max(LastUseTime + Item.RestTime - Now, 0L); }
        }

        public Int64 LastUseTime { get; set; }

        public Int32 Count {
            get { return ~mCount; }
            set { mCount = ~value; }
        }

        public Int32 Change
        {
            get { return ~mChange; }
            set { mChange = ~value; }
        }

        public Int32 Id {
            get { return Item.Id; }
        }

        public Boolean IsTimeFilling {
            get { return Item.RestTime > 0 && Count <= 0 && TimeLeft > 0L; }
        }

        public Boolean IsTimeFilled {
            get { return Item.RestTime > 0 && Count <= 0 && TimeLeft <= 0L; }
        }

        /// <summary>
        /// An item is empty when it has no stock and no finished rest. An item with RestTime 0 and
        /// Count 0 is empty; one whose rest has run out is not.
        /// </summary>
        public Boolean IsEmpty {
            get { return Count <= 0 && !IsTimeFilled; }
        }

        public Boolean IsAvalible {
            // Reads Levels.Current, so UserLevels must be loaded first.
            get { return Item.Level <= mUserData.Levels.Current.Id; }
        }

        public override string ToString() {
            return string.Format("[{0}: Id={1}, Count={2}]", GetType().Name, Id, Count);
        }
    }
}
