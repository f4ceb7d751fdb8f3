/*
 * Window for a locked episode. It shows the episode number, how many friends have helped, the
 * price and an optional advertising button, plus either a buy or an open button depending on
 * whether the episode may be opened. Each button handler only raises its event. Buy and
 * EpisodeOpen also pass OnOpened, so the listener decides whether and when the open sound plays.
 * UpdateEpisode can be called again after the episode changes to refresh the same widgets.
 */
using System;
using CyvoVia.Gourmania.Model.User.Episodes;
using CyvoVia.Gourmania.View.Viral;
using UnityEngine;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Game
{
    sealed class EpisodeLockWindow : LoggedChangeWindow, IEpisodeLockWindow
    {
        public Text Title;
        public Text FriendsText;
        public Text PriceText;
        public GameObject BuyButton;
        public GameObject OpenButton;
        public GameObject AdvertisingButton;
        public AudioClip OpenSound;

        public UserEpisode Episode { get; set; }
        public bool IsNeedAdvertising { get; set; }

        public event Action Ask;
        public event Action Advertising;
        public event Action<Action> Buy;
        public event Action<Action> EpisodeOpen;

        protected override void OnCreateView()
        {
            base.OnCreateView();

            // Episode must be set before the view is created, since it is read here and in
            // OnLocalize.
            UpdateEpisode();
        }

        protected override void OnLocalize()
        {
            base.OnLocalize();

            if (Title != null)
            {
                Title.text = ViewUtils.TranslateFormat("episode", Episode.Id);
            }
        }

        public void UpdateEpisode()
        {
            if (FriendsText != null)
            {
                FriendsText.text = string.Format("{0}", Episode.FriendsHelpCount);
            }
            // When the episode has no Price, the price label keeps whatever text it had.
            if (PriceText != null && Episode.Price != null)
            {
                PriceText.text = string.Format("{0}", Episode.Price.Count);
            }
            if (BuyButton != null)
            {
                // Exactly one of the two buttons shows: Buy while the episode may not be opened,
                // and Open once it may.
                BuyButton.SetActive(!Episode.IsMayOpen);
            }
            if (OpenButton != null)
            {
                OpenButton.SetActive(Episode.IsMayOpen);
            }
            if (AdvertisingButton != null)
            {
                AdvertisingButton.SetActive(IsNeedAdvertising);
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

        public void OnBuy()
        {
            if (Buy != null)
            {
                // OnOpened goes to the listener, so the open sound plays only when the listener
                // calls it back.
                Buy(OnOpened);
            }
        }

        public void OnEpisodeOpen()
        {
            if (EpisodeOpen != null)
            {
                EpisodeOpen(OnOpened);
            }
        }

        private void OnOpened()
        {
            ViewUtils.PlaySound(OpenSound);
        }
    }
}
