/*
 * Window for getting more lives. It shows current and maximum lives, the price of the one Item on
 * offer, an optional infinite-lives product and an optional advertising button. OnCreateView fills
 * the item price and the advert button once. UpdateValues and SetInfinityProduct refresh their own
 * widgets each time they are called. Every button handler only raises its event, and OnBuyItem
 * passes the current Item along.
 */
using System;
using CyvoVia.Gourmania.Model.Static.Bank;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.View.Viral;
using UnityEngine;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Game
{
    sealed class LivesAddWindow : LoggedChangeWindow, ILivesAddWindow
    {
        public Text LivesText;
        public Text PriceText;
        public GameObject InfinityButton;
        public Text InfinityPriceText;
        public GameObject AdvertisingButton;

        public Item Item { get; set; }
        public bool IsNeedAdvertising { get; set; }
        public int Lives { get; set; }
        public int MaxLives { get; set; }

        public event Action<Item> BuyItem;
        public event Action BuyInfinity;
        public event Action Ask;
        public event Action Advertising;

        protected override void OnCreateView()
        {
            base.OnCreateView();

            if (PriceText != null)
            {
                // Item and its Price must be set before the view is created.
                PriceText.text = string.Format("{0}", Item.Price.Count);
            }
            if (AdvertisingButton != null)
            {
                AdvertisingButton.SetActive(IsNeedAdvertising);
            }
        }

        public void SetInfinityProduct(BankProduct pProduct)
        {
            if (InfinityButton != null)
            {
                // A null product hides the infinity button and leaves its price text as it was.
                InfinityButton.SetActive(pProduct != null);
            }
            if (InfinityPriceText != null && pProduct != null)
            {
                InfinityPriceText.text = pProduct.Price;
            }
        }

        public void UpdateValues()
        {
            if (LivesText != null)
            {
                // Shown as current over maximum, so Lives 3 and MaxLives 5 give "3/5".
                // OnCreateView does not call this, so the owner must set both values and then call
                // it.
                LivesText.text = string.Format("{0}/{1}", Lives, MaxLives);
            }
        }

        public void OnBuyItem()
        {
            if (BuyItem != null)
            {
                BuyItem(Item);
            }
        }

        public void OnBuyInfinity()
        {
            if (BuyInfinity != null)
            {
                BuyInfinity();
            }
        }

        public void OnAsk()
        {
            if (Ask != null)
            {
                Ask();
            }
        }

        public void OnAdvertising()
        {
            if (Advertising != null)
            {
                Advertising();
            }
        }
    }
}
