/*
 * Bank window contract that takes products, balance, referrer and an advertising count. Buy passes
 * the chosen product together with a completion callback.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Gourmania.Model.Static.Bank;

namespace CyvoVia.Gourmania.View.Game
{
    public interface IBankWindow : IWindow
    {
        event Action<BankProduct, Action> Buy;
        event Action Advertising;

        int AdvertisingCount { set; }
        BankReferrer Referrer { set; }
        int Balance { set; }

        void SetProducts(IList<BankProduct> pProducts);
    }
}
