// Stands in for the ad network (IAdvertising): always has a rewarded ad and reports it watched to the end as soon as it is
// shown, and has a "more games" page; each ad and page shown writes a line to the game's log.
using System;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model;

namespace CyvoVia.Gourmania.Stubs
{
    public sealed class AdNetwork : IAdvertising
    {
        private const string LogTag = "AdNetwork";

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
            Log.Info(LogTag, "Ad shown: " + pType);
            pReward();
        }

        public bool IsNeedMoreGames()
        {
            return true;
        }

        public void ShowMoreGames()
        {
            MoreGamesShown++;
            Log.Info(LogTag, "More games shown");
        }
    }
}
