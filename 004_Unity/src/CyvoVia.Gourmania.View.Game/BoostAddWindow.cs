/*
 * Unity window offering one boost item. Creation fills the icon and price from Item and shows the
 * advertising button per IsNeedAdvertising. Localization sets the title from the item's key. OnBuy
 * passes OnBought with Buy so the buy sound plays once the receiver calls it back.
 */
using System;
using CyvoVia.Gourmania.Model.Static.Items;
using UnityEngine;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Game
{
    sealed class BoostAddWindow : Window, IBoostAddWindow
    {
        public Text Title;
        public Image Icon;
        public Text PriceText;
        public GameObject AdvertisingButton;
        public AudioClip BuySound;

        public Item Item { get; set; }
        public bool IsNeedAdvertising { get; set; }

        public event Action<Action> Buy;
        public event Action Advertising;

        protected override void OnCreateView()
        {
            base.OnCreateView();

            // Item is dereferenced here and in OnLocalize, so it must be set before the view is
            // created.
            if (Icon != null)
            {
                Icon.sprite = ViewUtils.GetBoostSprite(Item.Id);
            }
            if (PriceText != null)
            {
                PriceText.text = string.Format("{0}", Item.Price.Count);
            }
            if (AdvertisingButton != null)
            {
                AdvertisingButton.SetActive(IsNeedAdvertising);
            }
        }

        protected override void OnLocalize()
        {
            base.OnLocalize();

            if (Title != null)
            {
                // The key is item_ followed by the id, so an id of 3 looks up item_3.
                Title.text = ViewUtils.Translate(string.Format("item_{0}", Item.Id));
            }
        }

        public void OnBuy()
        {
            if (Buy != null)
            {
                // Raised without a payload beyond the callback; the receiver knows which item this
                // window shows.
                Buy(OnBought);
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
