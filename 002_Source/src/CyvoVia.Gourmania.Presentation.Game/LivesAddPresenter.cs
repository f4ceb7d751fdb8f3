/*
 * Lets the player refill lives by buying an item, buying a store product, asking friends for lives
 * or watching a gift ad. Billing is initialized asynchronously when the presenter is created, and
 * the product offer is added to the view only if billing loads and a matching product exists. The
 * window follows resource changes. It redraws the counts while lives are below the maximum and not
 * infinite, and closes itself once either stops being true. Every purchase path disposes the
 * window when it finishes; the bank opens instead when the player cannot pay.
 */
using System.Linq;
using CyvoVia.Gourmania.Model;
using CyvoVia.Gourmania.Model.Static.Bank;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.Model.User.Requests;
using CyvoVia.Gourmania.Presentation.Viral;
using CyvoVia.Gourmania.View.Game;
using CyvoVia.Core;

namespace CyvoVia.Gourmania.Presentation.Game
{
    internal sealed class LivesAddPresenter : LoggedChangePresenter<ILivesAddWindow>
    {
        /// <summary>
        /// Stays null until billing has loaded and a matching product was found; OnBuyInfinity does
        /// nothing while it is null.
        /// </summary>
        private BankProduct mLivesInfinityProduct;

        public LivesAddPresenter()
        {
        }

        protected override void OnCreate()
        {
            base.OnCreate();

            UserData.Resources.Change += OnResourcesChange;

            // The Alive and IsLoaded checks follow Initialize, so a window closed during
            // initialization or a billing failure leaves the offer hidden.
            Utils.RunAsync(() =>
            {
                Game.Billing.Initialize();

                if (!Alive)
                    return;
                if (!Game.Billing.IsLoaded)
                    return;

                Game.View.Run(() =>
                {
                    // Picks the first billing product with type Days and id 32; its price is
                    // fetched from billing before the view receives it.
                    mLivesInfinityProduct = Game.Billing.Products.Select(p => new BankProduct(p)).FirstOrDefault(p => p.Type == ProductType.Days && p.Id == 32);
                    if (mLivesInfinityProduct == null)
                        return;

                    mLivesInfinityProduct.Price = Game.Billing.GetPrice(mLivesInfinityProduct.Product);
                    View.SetInfinityProduct(mLivesInfinityProduct);
                });
            });
        }

        protected override void OnDestroy()
        {
            UserData.Resources.Change -= OnResourcesChange;

            base.OnDestroy();
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Item = StaticData.Items[12];
            View.IsNeedAdvertising = Game.Advertising != null && Game.Advertising.IsNeedGiftAdvertising(GiftAdvertisingType.Life) && !UserData.Resources.IsPaying;

            View.BuyItem += OnBuyItem;
            View.BuyInfinity += OnBuyInfinity;
            View.Ask += OnAsk;
            View.Advertising += OnAdvertising;

            UpdateValues();

            OpenNow();
        }

        private void OnBuyItem(Item pItem)
        {
            if (!Alive)
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                // With full lives nothing is bought and the window just closes.
                if (UserData.Resources.Lives < UserData.Resources.MaxLives)
                {
                    // The cost is checked and charged for MaxLives units whatever the current
                    // count: with 2 of 5 lives, lCount is 5.
                    int lCount = UserData.Resources.MaxLives;
                    ItemPrice lPrice = pItem.Price;
                    if (!UserData.IsEnoughItems(lPrice, lCount))
                    {
                        OpenBank();
                        return;
                    }

                    UserData.BuyUse(pItem, lPrice, lCount);
                }

                Dispose();
            });
        }

        private void OnBuyInfinity()
        {
            if (!Alive)
                return;
            if (!Game.Billing.IsLoaded || mLivesInfinityProduct == null)
                return;

            GamePresenter gameContainer = Parent<GamePresenter>();
            if (!gameContainer.CheckInternet())
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                // UserData.Pay runs only when the purchase reports success, but the window closes
                // either way.
                if (Game.Billing.Purchase(mLivesInfinityProduct.Product))
                    UserData.Pay(mLivesInfinityProduct);

                Dispose();
            });
        }

        private void OnAsk()
        {
            if (!Alive)
                return;

            GamePresenter gameContainer = Parent<GamePresenter>();
            if (!gameContainer.CheckInternet())
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                if (!Game.Viral.IsLogged)
                {
                    IModel model = Model;
                    if (Game.Viral.Login())
                        model.Run(model.UserData.Login);
                }

                if (!Alive)
                    return;

                if (!Game.Viral.IsLogged)
                    return;

                // Unlike the episode lock, the friend picker is created as a child of this window.
                Create(new SelectFriendsPresenter(UserRequest.CreateLife()));
            });
        }

        private void OnAdvertising()
        {
            if (!Alive)
                return;

            GamePresenter gameContainer = Parent<GamePresenter>();
            if (Game.Advertising != null)
            {
                // The gift is credited through the captured game presenter, so it still arrives
                // after this window has closed.
                Game.Advertising.ShowGiftAdvertising(GiftAdvertisingType.Life, delegate
                {
                    if (gameContainer.Game.Analytics != null)
                        gameContainer.Game.Analytics.OnGiftAdvertising(GiftAdvertisingType.Life);

                    gameContainer.Model.Run(() =>
                    {
                        if (!gameContainer.Alive)
                            return;

                        gameContainer.UserData.TakeAdvertisingGift(GiftAdvertisingType.Life);
                    });
                });
            }

            // The window closes right after the ad is requested, whether or not advertising
            // exists.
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

                GamePresenter gameContainer = Parent<GamePresenter>();
                if (!gameContainer.CheckInternet())
                    return;

                Model.Run(() =>
                {
                    if (!Alive)
                        return;

                    Create(new BankPresenter(BankReferrer.Lives));
                });
            });
        }

        private void OnResourcesChange()
        {
            if (!Alive)
                return;

            // The window stays open only while lives are below the maximum and not infinite; a
            // refill or an unlimited-lives state closes it.
            if (UserData.Resources.Lives < UserData.Resources.MaxLives && !UserData.Resources.IsLivesInfinity)
            {
                Game.View.Run(UpdateValues);

                return;
            }

            Model.Run(Dispose);
        }

        private void UpdateValues()
        {
            if (!Alive)
                return;

            // Counts are read from user data each time, so the view always shows the latest values
            // after a resource change.
            View.Lives = UserData.Resources.Lives;
            View.MaxLives = UserData.Resources.MaxLives;

            View.UpdateValues();
        }
    }
}
