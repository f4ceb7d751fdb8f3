/*
 * Main menu view built on ViralLoginView. At creation it shows the more-games button only if
 * NeedMoreGames is set. Its Play, Cheats and MoreGames handlers each raise the matching event when
 * it has listeners.
 */
using System;
using CyvoVia.Gourmania.View.Viral;
using UnityEngine;

namespace CyvoVia.Gourmania.View.Game
{
    sealed class MenuView : ViralLoginView, IMenuView
    {
        public GameObject MoreGamesButton;

        public bool NeedMoreGames { get; set; }

        public event Action Play;
        public event Action Cheats;
        public event Action MoreGames;

        protected override void OnCreateView()
        {
            base.OnCreateView();

            // NeedMoreGames has to be set before creation; later changes do not reach the button.
            if (MoreGamesButton != null)
            {
                MoreGamesButton.SetActive(NeedMoreGames);
            }
        }

        public void OnPlay()
        {
            if (Play != null)
            {
                Play();
            }
        }

        public void OnCheats()
        {
            if (Cheats != null)
            {
                Cheats();
            }
        }

        public void OnMoreGames()
        {
            if (MoreGames != null)
            {
                MoreGames();
            }
        }
    }
}
