/*
 * Keeps a running count, per item, of drops that were sent to the view and not yet released by it.
 * AddDrop raises the count and asks the view, on the view thread, to show the drop; the view's
 * ReleaseDrop event lowers it again. Every change raises Change, so listeners can re-read
 * GetDroppedCount.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Static.Drops;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.View.Common;

namespace CyvoVia.Gourmania.Presentation.Common
{
    internal sealed class DropPresenter : Presenter<IDropView>
    {
        #region Events

        public event Action Change;

        #endregion

        #region Fields

        /// <summary>
        /// Wrapped by AsDefaultable; the += and -= below read keys that may never have been added.
        /// </summary>
        private readonly IDictionary<Item, int> mDropped = new Dictionary<Item, int>().AsDefaultable();

        #endregion

        #region Methods

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.ReleaseDrop += OnReleaseDrop;
        }

        private void OnReleaseDrop(Item pItem, int pCount)
        {
            mDropped[pItem] -= pCount;

            if (Change != null)
                Change();
        }

        public int GetDroppedCount(Item pItem)
        {
            return mDropped[pItem];
        }

        public void AddDrop(Drop pDrop)
        {
            // A Drop expands into item and count pairs, and each pair is added separately, so the
            // view gets one AddDrop call per item.
            foreach (var lItem in pDrop.GetDrop())
            {
                AddDrop(lItem.Key, lItem.Value);
            }
        }

        public void AddDrop(Item pItem, int pCount)
        {
            if (!Alive)
                return;

            // The count is raised before the view call is queued, so GetDroppedCount already
            // includes drops the view has not shown yet.
            mDropped[pItem] += pCount;

            if (Change != null)
                Change();

            Game.View.Run(() => View.AddDrop(pItem, pCount));
        }

        #endregion
    }
}
