/*
 * Bank window for buying with real money, or for getting a reward by watching an advertisement. On
 * create, it initializes billing asynchronously and fills the view with the filtered product list,
 * and it keeps the shown balance in step with item changes until destroyed. A purchase runs on the
 * model thread, credits the user through the parent GamePresenter, announces the gain through its
 * Drop presenter and then closes. The advertisement reward is also credited through the
 * GamePresenter, because this window is disposed right after the ad is requested.
 */
using System;
using System.Linq;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model;
using CyvoVia.Gourmania.Model.Static.Bank;
using CyvoVia.Gourmania.View.Game;

namespace CyvoVia.Gourmania.Presentation.Game
{
    internal sealed class BankPresenter : Presenter<IBankWindow>
    {
        #region Fields

        private readonly BankReferrer mReferrer;

        #endregion

        #region Constructors

        public BankPresenter(BankReferrer pReferrer)
        {
            mReferrer = pReferrer;
        }

        #endregion

        #region Methods

        protected override void OnCreate()
        {
            base.OnCreate();

            // Unsubscribed in OnDestroy, so the item list stops calling into a destroyed window.
            UserData.Items.Change += OnItemsChange;

            // Initialize runs through Utils.RunAsync, and Alive is checked afterward because the
            // window may have closed in the meantime.
            Utils.RunAsync(() =>
            {
                Game.Billing.Initialize();

                if (!Alive || !Game.Billing.IsLoaded)
                    return;

                Game.View.Run(() =>
                {
                    // Each billing product is wrapped with its price from billing; the list keeps
                    // only Life products with Id 3, largest Count first.
                    var lProducts = Game.Billing.Products
                        .Select(p => new BankProduct(p) { Price = Game.Billing.GetPrice(p) })
                        .Where(p => p.Type == ProductType.Life && p.Id == 3)
                        .OrderByDescending(p => p.Count)
                        .ToList();

                    View.SetProducts(lProducts);
                });
            });
        }

        protected override void OnDestroy()
        {
            UserData.Items.Change -= OnItemsChange;

            base.OnDestroy();
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            // The advertisement option is offered (count 1) only when an advertising service
            // exists, it wants a bank gift and the user is not paying.
            View.AdvertisingCount = Game.Advertising != null && Game.Advertising.IsNeedGiftAdvertising(GiftAdvertisingType.Bank) && !UserData.Resources.IsPaying ? 1 : 0;
            View.Referrer = mReferrer;
            View.Buy += OnBuy;
            View.Advertising += OnAdvertising;

            UpdateBalance();

            OpenNow();
        }

        private void OnBuy(BankProduct pProduct, Action pSuccess)
        {
            if (!Alive || !Game.Billing.IsLoaded)
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                // Resolved before the purchase. Crediting below goes through the game presenter
                // and is not skipped if this window is disposed while Purchase runs.
                var lGame = Parent<GamePresenter>();

                // On a false result, the window stays open and pSuccess is not called.
                if (!Game.Billing.Purchase(pProduct.Product))
                    return;

                lGame.UserData.Pay(pProduct);
                lGame.Drop.AddDrop(lGame.StaticData.Items[3], pProduct.Count);

                // The success callback and disposal run only if the window is still alive.
                if (!Alive) return;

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
                // The reward callback works only through lGame, since this window is disposed
                // right after the ad is requested.
                Game.Advertising.ShowGiftAdvertising(GiftAdvertisingType.Bank, () =>
                {
                    if (lGame.Game.Analytics != null)
                        lGame.Game.Analytics.OnGiftAdvertising(GiftAdvertisingType.Bank, null);

                    lGame.Model.Run(() =>
                    {
                        if (!lGame.Alive)
                            return;

                        lGame.UserData.TakeAdvertisingGift(GiftAdvertisingType.Bank, null);

                        lGame.Drop.AddDrop(lGame.StaticData.Items[3], 1);
                    });
                });
            }

            // The window closes in every case, queued on the model thread, without waiting for the
            // ad to finish.
            Model.Run(() =>
            {
                if (!Alive)
                    return;

                Dispose();
            });
        }

        private void OnItemsChange()
        {
            if (!Alive)
                return;

            // The balance is read and set on the view thread, whichever thread raised the change.
            Game.View.Run(UpdateBalance);
        }

        private void UpdateBalance()
        {
            if (!Alive)
                return;

            View.Balance = UserData.Currency;
        }

        #endregion
    }
}
