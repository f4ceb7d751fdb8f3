/*
 * Feeds the map's top panel with currency, lives and life time, and opens the bank or the
 * add-lives window on request. Item, resource and drop changes each queue UpdateValues on the view
 * side. UpdateValues sets all three values and then asks the view to redraw. The bank opens only
 * after an internet check.
 */
using System;
using CyvoVia.Gourmania.Presentation.Game;
using CyvoVia.Gourmania.View.Area;
using CyvoVia.Gourmania.View.Game;

namespace CyvoVia.Gourmania.Presentation.Area
{
    /// <summary>
    ///     The map's top panel: coins and lives, opening the bank and the lives window.
    /// </summary>
    internal sealed class AreaTopPanelPresenter : Presenter<IAreaTopPanelView>
    {
        #region Methods

        protected override void OnCreate()
        {
            base.OnCreate();

            // All three sources share one handler and are removed in OnDestroy.
            UserData.Items.Change += OnChange;
            UserData.Resources.Change += OnChange;
            Parent<GamePresenter>().Drop.Change += OnChange;
        }

        protected override void OnDestroy()
        {
            UserData.Items.Change -= OnChange;
            UserData.Resources.Change -= OnChange;
            Parent<GamePresenter>().Drop.Change -= OnChange;

            base.OnDestroy();
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Bank += OnBank;
            View.LivesAdd += OnLivesAdd;

            UpdateValues();
        }

        private void OnBank()
        {
            if (!Alive)
                return;

            var lGame = Parent<GamePresenter>();
            // Without a connection the bank window is not opened and nothing is queued.
            if (!lGame.CheckInternet())
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                Create(new BankPresenter(BankReferrer.Panel));
            });
        }

        private void OnLivesAdd()
        {
            if (!Alive)
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                Create(new LivesAddPresenter());
            });
        }

        private void OnChange()
        {
            if (!Alive)
                return;

            Game.View.Run(UpdateValues);
        }

        private void UpdateValues()
        {
            if (!Alive)
                return;

            // coins still flying in the drop are shown when they land
            View.Currency = UserData.Currency - Parent<GamePresenter>().Drop.GetDroppedCount(StaticData.Items[3]);
            // For example, Currency 500 with 20 of that item still in the drop shows 480.
            View.Lives = UserData.Resources.Lives;
            View.LifeTime = UserData.Resources.LifeTime;

            // The values are set first, and the view redraws them together here.
            View.UpdateValues();
        }

        #endregion
    }
}
