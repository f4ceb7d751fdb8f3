/*
 * Login-aware Unity window for one boss help item. Creation sets the icon and price text from
 * Item. The public OnFree, OnAsk and OnBuy methods raise the matching event with no payload.
 */
using System;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.View.Viral;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Game
{
    sealed class BossHelpWindow : LoggedChangeWindow, IBossHelpWindow
    {
        public Image Icon;
        public Text PriceText;

        public Item Item { get; set; }

        public event Action Free;
        public event Action Ask;
        public event Action Buy;

        protected override void OnCreateView()
        {
            base.OnCreateView();

            if (Icon != null)
            {
                Icon.sprite = ViewUtils.GetBoostSprite(Item.Id);
            }
            if (PriceText != null)
            {
                // Only Price.Count is shown; Item must be set before creation because both this
                // line and the icon read it.
                PriceText.text = string.Format("{0}", Item.Price.Count);
            }
        }

        public void OnFree()
        {
            if (Free != null)
            {
                Free();
            }
        }

        public void OnAsk()
        {
            if (Ask != null)
            {
                Ask();
            }
        }

        public void OnBuy()
        {
            if (Buy != null)
            {
                Buy();
            }
        }
    }
}
