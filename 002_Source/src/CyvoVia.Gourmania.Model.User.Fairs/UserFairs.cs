/*
 * Keeps one UserFair per static fair, keyed by fair id, in step with StaticData. Load creates any
 * missing entries and reuses existing ones, so references held elsewhere stay valid across
 * reloads. It passes each entry through the OnFairLoad hook, refreshes its current state, and then
 * raises Change once for the whole pass. OnFairChange is the path for a single fair: it refreshes
 * that fair and raises Change.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Static;
using CyvoVia.Gourmania.Model.Static.Fairs;

namespace CyvoVia.Gourmania.Model.User.Fairs {
    public abstract class UserFairs {
        private readonly UserData mUserData;
        private readonly IDictionary<Int32, UserFair> mAll;

        protected UserFairs(UserData pUserData) {
            mUserData = pUserData;
            mAll = new Dictionary<Int32, UserFair>();
        }

        public UserData UserData {
            get { return mUserData; }
        }

        public StaticData StaticData {
            get { return UserData.Model.StaticData; }
        }

        public IDictionary<Int32, UserFair> All {
            get { return mAll.AsReadOnly(); }
        }

        protected virtual void OnChange() {
            if (Change != null) {
                Change();
            }
        }

        public event Action Change;

        public virtual void Load() {
            UserFair lFair;
            foreach (Fair i in StaticData.Fairs.Values) {
                lFair = null;
                if (!mAll.TryGetValue(i.Id, out lFair)) {
                    mAll.Add(i.Id, lFair = new UserFair(UserData) {
                        Fair = i
                    });
                }
                // The hook runs before UpdateCurrent, so the current state is computed from the
                // values the hook has just set. In the base class those values are Disabled with
                // zero time, score and counts.
                OnFairLoad(lFair);
                lFair.UpdateCurrent();
            }
            OnChange();
        }

        protected virtual void OnFairLoad(UserFair pFair) {
            pFair.State = UserFairState.Disabled;
            pFair.Time = 0L;
            pFair.Score = 0;
            pFair.OpenCount = 0;
            pFair.FinishCount = 0;
        }

        protected virtual void OnFairChange(UserFair pFair) {
            pFair.UpdateCurrent();
            OnChange();
        }
    }
}
