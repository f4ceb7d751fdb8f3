/*
 * Unity bank window whose editor-assigned references receive the balance text, one instantiated
 * entry per product, and an advertising button. The button is shown only when AdvertisingCount is
 * positive at creation. Clicking an entry raises Buy with that product and OnBought, which plays
 * BuySound only when the receiver calls it back. A missing reference makes the related step do
 * nothing.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Static.Bank;
using UnityEngine;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Game
{
    sealed class BankWindow : Window, IBankWindow
    {
        public Text BalanceText;
        public Transform ProductsLayout;
        public GameObject ProductPrefab;
        public GameObject AdvertisingButton;
        public AudioClip BuySound;

        /// <summary>
        /// Read only in OnCreateView, so it must be set before the view is created to take effect
        /// on the button.
        /// </summary>
        public int AdvertisingCount { get; set; }
        public BankReferrer Referrer { get; set; }

        public int Balance
        {
            set
            {
                if (BalanceText != null)
                {
                    BalanceText.text = string.Format("{0}", value);
                }
            }
        }

        public event Action<BankProduct, Action> Buy;
        public event Action Advertising;

        protected override void OnCreateView()
        {
            base.OnCreateView();

            if (AdvertisingButton != null)
            {
                AdvertisingButton.SetActive(AdvertisingCount > 0);
            }
        }

        public void SetProducts(IList<BankProduct> pProducts)
        {
            if (ProductsLayout == null || ProductPrefab == null)
            {
                return;
            }

            // Each call appends new entries beside any already in the layout.
            foreach (var lProduct in pProducts)
            {
                var lEntry = Instantiate(ProductPrefab);
                lEntry.name = ProductPrefab.name + " " + lProduct.Id;
                lEntry.transform.SetParent(ProductsLayout, false);

                var lTexts = lEntry.GetComponentsInChildren<Text>(true);
                // The first Text shows the count and the second the price; an entry with fewer
                // than two Text components keeps the prefab texts but still responds to clicks.
                if (lTexts.Length > 1)
                {
                    lTexts[0].text = string.Format("{0}", lProduct.Count);
                    lTexts[1].text = lProduct.Price;
                }

                // Copied per entry so that each click listener passes its own product.
                var lBought = lProduct;
                lEntry.AddClickListener(() => OnBuy(lBought));
            }
        }

        public void OnBuy(BankProduct pProduct)
        {
            if (Buy != null)
            {
                // OnBought is the completion callback, so the buy sound plays only if a Buy
                // handler invokes it.
                Buy(pProduct, OnBought);
            }
        }

        public void OnAdvertising()
        {
            if (Advertising != null)
            {
                Advertising();
            }
        }

        private void OnBought()
        {
            ViewUtils.PlaySound(BuySound);
        }
    }
}
