/*
 * Shows a gift notification for an item and count and credits the gift when the window closes. The
 * grant runs from OnDestroy through the parent GamePresenter, so any way of closing gives the
 * gift.
 */
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.View.Game;

namespace CyvoVia.Gourmania.Presentation.Game
{
    internal sealed class NotificationGiftPresenter : Presenter<INotificationGiftWindow>
    {
        private readonly Item mItem;
        private readonly int mCount;

        public NotificationGiftPresenter(Item pItem, int pCount)
        {
            mItem = pItem;
            mCount = pCount;
        }

        /// <summary>
        /// The window variant is the gifted item itself, so the view can be chosen per item.
        /// </summary>
        protected override object ViewVariant
        {
            get { return mItem; }
        }

        protected override void OnDestroy()
        {
            // Called before base.OnDestroy so the parent can still be resolved; the grant is
            // queued on the parent's model.
            TakeGift(Parent<GamePresenter>());

            base.OnDestroy();
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Item = mItem;
            View.Count = mCount;
        }

        private void TakeGift(GamePresenter pPresenter)
        {
            if (!pPresenter.Alive)
                return;

            pPresenter.Model.Run(() =>
            {
                if (!pPresenter.Alive)
                    return;

                // Credits the user's entry for the item, as returned by the UserData indexer, and
                // then adds the same item and count to the drop presenter.
                pPresenter.UserData.TakeNotificationGift(pPresenter.UserData[mItem], mCount);
                pPresenter.Drop.AddDrop(mItem, mCount);
            });
        }
    }
}
