/*
 * Keeps one UserItem per static item, keyed by item id. Load creates entries for items not yet
 * present and reuses existing ones. It passes each entry through the OnItemLoad hook and then
 * raises Change once for the whole pass. OnItemChange is the path for a single item and only
 * raises Change.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Static;

namespace CyvoVia.Gourmania.Model.User.Items {
    public abstract class UserItems {
        private readonly UserData mUserData;
        private readonly IDictionary<int, UserItem> mAll = new Dictionary<Int32, UserItem>();

        protected UserItems(UserData pUserData) {
            mUserData = pUserData;
        }

        public UserData UserData {
            get { return mUserData; }
        }

        public StaticData StaticData {
            get { return UserData.Model.StaticData; }
        }

        public IDictionary<Int32, UserItem> All {
            get { return mAll.AsReadOnly(); }
        }

        public event Action Change;

        protected virtual void OnChange() {
            if (Change != null) {
                Change();
            }
        }

        public virtual void Load() {
            UserItem lItem;
            foreach (var i in StaticData.Items.Values) {
                lItem = null;
                if (!mAll.TryGetValue(i.Id, out lItem)) {
                    mAll.Add(i.Id, lItem = new UserItem(UserData) {
                        Item = i
                    });
                }
                OnItemLoad(lItem);
            }
            OnChange();
        }

        /// <summary>
        /// Base reset clears stock and pending change and sets LastUseTime to 0. As a result,
        /// TimeLeft reads 0 whenever the model time is at least the item's RestTime.
        /// </summary>
        protected virtual void OnItemLoad(UserItem pItem) {
            pItem.LastUseTime = 0L;
            pItem.Count = 0;
            pItem.Change = 0;
        }

        protected virtual void OnItemChange(UserItem pItem) {
            OnChange();
        }
    }
}
