/*
 * Offer window for one boost item: the user can buy one unit with owned items at its listed price,
 * or watch an advertisement for it. Buying runs on the model thread. If the user cannot afford it,
 * the bank opens and this window stays open; otherwise it buys, runs the success callback on the
 * view thread and disposes. OpenBank switches to the view thread for the internet check and back
 * to the model thread to create the BankPresenter.
 */
using System;
using CyvoVia.Gourmania.Model;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.View.Game;

namespace CyvoVia.Gourmania.Presentation.Game
{
    internal sealed class BoostAddPresenter : Presenter<IBoostAddWindow>
    {
        #region Fields

        private readonly Item mItem;

        #endregion

        #region Constructors

        public BoostAddPresenter(Item pItem)
        {
            mItem = pItem;
        }

        #endregion

        #region Methods

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Item = mItem;
            // The advertisement option shows only when an advertising service exists, it wants a
            // boost gift and the user is not paying.
            View.IsNeedAdvertising = Game.Advertising != null && Game.Advertising.IsNeedGiftAdvertising(GiftAdvertisingType.Boost) && !UserData.Resources.IsPaying;
            View.Buy += OnBuy;
            View.Advertising += OnAdvertising;

            OpenNow();
        }

        private void OnBuy(Action pSuccess)
        {
            if (!Alive)
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                var lCount = 1;
                var lPrice = mItem.Price;
                // If the user cannot afford it, nothing is bought, the window stays open and the
                // bank is opened.
                if (!UserData.IsEnoughItems(lPrice, lCount))
                {
                    OpenBank();
                    return;
                }

                // Buys one unit of the user's entry for mItem at its listed price.
                UserData.Buy(UserData[mItem], lPrice, lCount);

                Game.View.Run(pSuccess);

                Dispose();
            });
        }

        private void OnAdvertising()
        {
            if (!Alive)
                return;

            var lGame = Parent<GamePresenter>();

            if (Game.Advertising != null)
            {
                // The reward goes through lGame, so it still reaches user data after this window
                // is disposed below.
                Game.Advertising.ShowGiftAdvertising(GiftAdvertisingType.Boost, () =>
                {
                    if (lGame.Game.Analytics != null)
                        lGame.Game.Analytics.OnGiftAdvertising(GiftAdvertisingType.Boost, mItem);

                    lGame.Model.Run(() =>
                    {
                        if (!lGame.Alive)
                            return;

                        lGame.UserData.TakeAdvertisingGift(GiftAdvertisingType.Boost, lGame.UserData[mItem]);
                    });
                });
            }

            // The window closes in every case, without waiting for the ad to finish.
            Model.Run(() =>
            {
                if (!Alive)
                    return;

                Dispose();
            });
        }

        private void OpenBank()
        {
            if (!Alive)
                return;

            Game.View.Run(() =>
            {
                if (!Alive)
                    return;

                var lGame = Parent<GamePresenter>();
                // Without a connection, the bank is not opened.
                if (!lGame.CheckInternet())
                    return;

                Model.Run(() =>
                {
                    if (!Alive)
                        return;

                    Create(new BankPresenter(BankReferrer.Boost));
                });
            });
        }

        #endregion
    }
}
