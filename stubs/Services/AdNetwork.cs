// Stands in for the ad network (IAdvertising): always has a rewarded ad and reports it watched to the end as soon as it is
// shown, and has a "more games" page.
using System;
using CyvoVia.Gourmania.Model;

namespace CyvoVia.Gourmania.Stubs
{
    public sealed class AdNetwork : IAdvertising
    {
        /// <summary>
        /// How often the "more games" page was shown.
        /// </summary>
        public int MoreGamesShown { get; private set; }

        public bool IsNeedGiftAdvertising(GiftAdvertisingType pType)
        {
            return true;
        }

        public void ShowGiftAdvertising(GiftAdvertisingType pType, Action pReward)
        {
            pReward();
        }

        public bool IsNeedMoreGames()
        {
            return true;
        }

        public void ShowMoreGames()
        {
            MoreGamesShown++;
        }
    }
}
