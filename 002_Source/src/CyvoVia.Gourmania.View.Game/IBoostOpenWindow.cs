/*
 * Login-aware window contract that shows an item and its count, with a Share event.
 */
using System;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.View.Viral;

namespace CyvoVia.Gourmania.View.Game
{
    public interface IBoostOpenWindow : ILoggedChangeWindow
    {
        event Action Share;

        Item Item { set; }
        int ItemCount { set; }
    }
}
