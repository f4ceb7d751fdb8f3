/*
 * Login-aware window contract for adding lives. It takes an item, an advertising flag, current and
 * maximum lives and an infinity bank product. It raises BuyItem, BuyInfinity, Ask or Advertising,
 * and has UpdateValues.
 */
using System;
using CyvoVia.Gourmania.Model.Static.Bank;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.View.Viral;

namespace CyvoVia.Gourmania.View.Game
{
    public interface ILivesAddWindow : ILoggedChangeWindow
    {
        event Action<Item> BuyItem;
        event Action BuyInfinity;
        event Action Ask;
        event Action Advertising;

        Item Item { set; }
        bool IsNeedAdvertising { set; }
        int Lives { set; }
        int MaxLives { set; }

        void UpdateValues();
        void SetInfinityProduct(BankProduct pProduct);
    }
}
