/*
 * Keeps item counts, last-use times and an unsynced change amount in a local storage table keyed
 * by item Id. Give and Spend adjust counts and report item 3 to the achievements' currency
 * counter. OnItemChange then writes the record and adds the count difference to Change on both the
 * item and the record. OnSync and OnSyncComplete clear Change once values have been synced. An
 * empty table at load gets item 3 set to 38.
 */
using System;
using System.Linq;
using CyvoVia.Gourmania.Model.User.Data;
using CyvoVia.Gourmania.Model.User.Items;
using System.Collections.Generic;

namespace CyvoVia.Gourmania.Model.User
{
    internal sealed class UserItems : CyvoVia.Gourmania.Model.User.Items.UserItems
    {
        private IDictionary<int, UserItemData> mData;

        public UserItems(UserData pUserData)
            : base(pUserData)
        {}

        public MobileUserData UserData
        {
            get { return (MobileUserData) base.UserData; }
        }


        public override void Load()
        {
            mData = UserData.Connection.CreateStorage<UserItemData>().ToDictionary(pData => pData.Id);
            if (mData != null)
            {
                base.Load();

                // An empty table means no items are stored yet, so item 3 starts at 38. SetEntry
                // reads All, so it must run after base.Load.
                if (mData.Count == 0)
                {
                    SetEntry(3, 38);
                }
            }
        }

        internal void Give(UserItem pItem, int pCount)
        {
            // Zero and negative counts both throw.
            if (pCount <= 0)
            {
                throw new ModelException("Can not give negative item count");
            }
            // A used item whose time has filled is reset to a count of 1 before adding. For
            // example, count 0 with pCount 2 gives 3.
            if (pItem.LastUseTime > 0 && pItem.IsTimeFilled)
            {
                pItem.Count = 1;
            }
            pItem.Count += pCount;
            if(pItem.Id == 3 && UserData.Achievements != null)
            {
                UserData.Achievements.ChangeCurrency(pCount);
            }
            OnItemChange(pItem);
        }

        internal void Spend(UserItem pItem, int pCount)
        {
            if (pCount <= 0)
            {
                throw new ModelException("Can not spend negative item count");
            }
            // The count never drops below zero, but ChangeCurrency below still receives the full
            // -pCount.
            pItem.Count = Math.Max(pItem.Count - pCount, 0);
            // Items with a rest time record when they were spent.
            if(pItem.Item.RestTime > 0)
            {
                pItem.LastUseTime = UserData.Model.Time;
            }
            if(pItem.Id == 3 && UserData.Achievements != null)
            {
                UserData.Achievements.ChangeCurrency(-pCount);
            }
            OnItemChange(pItem);
        }

        internal void OnSync(UserItem pItem)
        {
            // Change is cleared before writing, so the stored Change also becomes 0. No change
            // notification is raised here.
            pItem.Change = 0;
            if (mData != null)
            {
                UserData.Connection.UpdateEntry(mData, pItem.Id, pData =>
                {
                    pData.Id = pItem.Id;
                    pData.Count = pItem.Count;
                    pData.Change = pItem.Change;
                });
            }
        }

        internal void OnSyncComplete()
        {
            // Clears any Change left on items that OnSync did not cover, both in memory and in
            // storage.
            foreach (UserItem lItem in All.Values)
            {
                if(lItem.Change != 0)
                {
                    lItem.Change = 0;
                    UserData.Connection.UpdateEntry(mData, lItem.Id, pData =>
                    {
                        pData.Change = 0;
                    });
                }
            }

            OnChange();
        }

        internal void StartTransaction()
        {}

        internal void CommitTransaction()
        {}

        internal void RollbackTransaction()
        {
            Load();
        }

        protected override void OnItemLoad(UserItem pItem)
        {
            UserItemData lData;
            if (mData != null && mData.TryGetValue(pItem.Id, out lData))
            {
                pItem.LastUseTime = lData.LastUseTime;
                pItem.Count = lData.Count;
                pItem.Change = lData.Change;
            }
            else
            {
                base.OnItemLoad(pItem);
            }
        }

        protected override void OnItemChange(UserItem pItem)
        {
            if (mData != null)
            {
                UserData.Connection.UpdateEntry(mData, pItem.Id, pData =>
                {
                    pData.Id = pItem.Id;
                    pData.LastUseTime = pItem.LastUseTime;
                    // This is the delta against the stored count. A stored 10 and an item count of
                    // 7 give -3, which is added to the Change already pending on both sides.
                    int lChange = pItem.Count - pData.Count;
                    pData.Count = pItem.Count;
                    pData.Change += lChange;
                    pItem.Change += lChange;
                });
            }

            base.OnItemChange(pItem);
        }

        private void SetEntry(int pId, int pCount)
        {
            UserItem lItem = All[pId];
            UserData.Connection.UpdateEntry(mData, pId, pData =>
            {
                pData.Id = pId;
                // Writes the same values to the in-memory item and the stored record. Because this
                // bypasses OnItemChange, no Change is recorded.
                lItem.LastUseTime = pData.LastUseTime = 0;
                lItem.Count = pData.Count = pCount;
                lItem.Change = pData.Change = 0;
            });
        }
    }
}
