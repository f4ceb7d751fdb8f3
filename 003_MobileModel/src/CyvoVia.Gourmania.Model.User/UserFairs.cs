/*
 * Keeps each fair's state, score, time, and open and finish counts in a local storage table keyed
 * by fair Id, and applies time rules to them. Load reads the table, lets the base class load the
 * fairs through OnFairLoad, and then runs UpdateFairs. UpdateFairs disables Normal or Special
 * fairs once they are more than a week old. When no fair is displayed, it enables the disabled
 * fair with the oldest Time, but only if that fair has never been finished. Enable and Disable
 * persist through OnFairChange before the base notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Gourmania.Model.User.Data;
using CyvoVia.Gourmania.Model.User.Fairs;

namespace CyvoVia.Gourmania.Model.User
{
    internal sealed class UserFairs : CyvoVia.Gourmania.Model.User.Fairs.UserFairs
    {
        private IDictionary<int, UserFairData> mData;

        public UserFairs(UserData pUserData)
            : base(pUserData)
        {}

        public MobileUserData UserData
        {
            get { return (MobileUserData) base.UserData; }
        }

        public override void Load()
        {
            mData = UserData.Connection.CreateStorage<UserFairData>().ToDictionary(pData => pData.Id);

            if (mData != null)
            {
                base.Load();

                // Runs after base.Load so that fairs which expired while the app was closed are
                // disabled as soon as loading finishes.
                UpdateFairs();
            }
        }

        private UserFair GetNextFair()
        {
            // No fair is offered while the current level Id is below 10.
            if (UserData.Levels.Current.Id < 10)
            {
                return null;
            }
            // Only the disabled fair with the smallest Time is considered. If it has been finished
            // at least once, null is returned and no later fair is tried.
            UserFair lFair = All.Values.Where(i => i.State == UserFairState.Disabled).OrderBy(i => i.Time).FirstOrDefault();
            if (lFair != null && lFair.FinishCount == 0)
            {
                return lFair;
            }
            return null;
        }

        internal void UpdateFairs()
        {
            long lTime = UserData.Model.Time;
            foreach (UserFair lFair in All.Values)
            {
                switch (lFair.State)
                {
                    case UserFairState.Normal:
                        // 604800 is 7 * 24 * 60 * 60, the same unit as the one-day offset in
                        // Enable. A fair with Time 1000 is disabled once model time passes 605800.
                        if (lFair.Time + 604800 < lTime)
                        {
                            Disable(lFair);
                        }
                        break;
                    case UserFairState.Special:
                        if (lFair.Time + 604800 < lTime)
                        {
                            Disable(lFair);
                        }
                        break;
                }
            }

            // A new fair is enabled only when none is displayed, so at most one fair is enabled
            // per call.
            if (All.Values.Count(i => i.IsDisplay) < 1)
            {
                UserFair lFair = GetNextFair();
                if (lFair != null)
                {
                    Enable(lFair);
                }
            }
        }

        internal void Enable(UserFair pFair)
        {
            long lTime = UserData.Model.Time;
            pFair.State = UserFairState.Normal;
            // A fair whose Time is 0 starts now. A fair with an earlier Time starts one day from
            // now; for example, now 100000 gives 186400.
            pFair.Time = pFair.Time != 0 ? lTime + 24 * 60 * 60 : lTime;
            OnFairChange(pFair);
        }

        internal void Disable(UserFair pFair)
        {
            pFair.State = UserFairState.Disabled;
            OnFairChange(pFair);
        }

        internal void StartTransaction()
        {}

        internal void CommitTransaction()
        {}

        internal void RollbackTransaction()
        {
            Load();
        }

        protected override void OnFairLoad(UserFair pFair)
        {
            UserFairData lData;
            if (mData != null && mData.TryGetValue(pFair.Id, out lData))
            {
                // State is stored as an int and cast back to the enum here. OnFairChange casts it
                // the other way.
                pFair.State = (UserFairState) lData.State;
                pFair.Score = lData.Score;
                pFair.Time = lData.Time;
                pFair.OpenCount = lData.OpenCount;
                pFair.FinishCount = lData.FinishCount;
            }
            else
            {
                base.OnFairLoad(pFair);
            }
        }

        protected override void OnFairChange(UserFair pFair)
        {
            if (mData != null)
            {
                UserData.Connection.UpdateEntry(mData, pFair.Id, pData =>
                {
                    pData.Id = pFair.Id;
                    pData.State = (int) pFair.State;
                    pData.Score = pFair.Score;
                    pData.Time = pFair.Time;
                    pData.OpenCount = pFair.OpenCount;
                    pData.FinishCount = pFair.FinishCount;
                });
            }

            base.OnFairChange(pFair);
        }
    }
}
