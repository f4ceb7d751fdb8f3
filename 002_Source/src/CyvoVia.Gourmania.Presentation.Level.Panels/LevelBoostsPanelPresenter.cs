/*
 * Shows the boosts usable in the level and relays the player's choice, apply and cancel to the
 * level presenter, which runs the boost flow. The level's ShowBoost and HideBoost events and
 * changes to the user's items come back as updates on the view side. The panel's first lock state
 * comes from Level.IsLock, and the base class keeps it current after that.
 */
using System.Linq;
using CyvoVia.Gourmania.Model.Play.Boosts;
using CyvoVia.Gourmania.Model.User.Items;
using CyvoVia.Gourmania.View.Level.Panels;

namespace CyvoVia.Gourmania.Presentation.Level.Panels
{
    /// <summary>
    ///     The boosts used in the level: choice, apply and cancel through the level presenter.
    /// </summary>
    internal sealed class LevelBoostsPanelPresenter : LevelPanelPresenter<ILevelBoostsPanelView>
    {
        #region Methods

        protected override void OnCreate()
        {
            base.OnCreate();

            Level.ShowBoost += OnShowBoost;
            Level.HideBoost += OnHideBoost;
            UserData.Items.Change += OnItemsChange;
        }

        protected override void OnDestroy()
        {
            Level.ShowBoost -= OnShowBoost;
            Level.HideBoost -= OnHideBoost;
            UserData.Items.Change -= OnItemsChange;

            base.OnDestroy();
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            // the boosts the play field can apply, in the order they open
            View.Boosts = UserData.Items.All.Values
                .Where(i => PlayBoostFactory.Create(i.Item) != null)
                .OrderBy(i => i.Item.Level)
                .ToList();
            // Sets the starting lock state; later changes arrive through the base class's Lock
            // handler.
            View.SetLock(Level.IsLock);

            View.Boost += OnBoost;
            View.BoostApply += OnBoostApply;
            View.BoostCancel += OnBoostCancel;
        }

        private void OnBoost(UserItem pItem)
        {
            if (!Alive)
                return;

            // The level presenter decides what picking a boost does; the panel only relays it.
            Level.OnBoost(pItem);
        }

        private void OnBoostApply()
        {
            if (!Alive)
                return;

            Level.OnBoostApply();
        }

        private void OnBoostCancel()
        {
            if (!Alive)
                return;

            Level.OnBoostCancel();
        }

        private void OnShowBoost(PlayBoost pBoost)
        {
            Game.View.Run(() =>
            {
                if (!Alive)
                    return;

                View.ShowBoost(pBoost);
            });
        }

        /// <summary>
        /// pApply is not used, so the view is hidden the same way whether the boost was applied or
        /// cancelled.
        /// </summary>
        private void OnHideBoost(bool pApply)
        {
            Game.View.Run(() =>
            {
                if (!Alive)
                    return;

                View.HideBoost();
            });
        }

        private void OnItemsChange()
        {
            Game.View.Run(() =>
            {
                if (!Alive)
                    return;

                // UpdateBoosts is called on the existing view; the Boosts list given at creation
                // is not recomputed here.
                View.UpdateBoosts();
            });
        }

        #endregion
    }
}
