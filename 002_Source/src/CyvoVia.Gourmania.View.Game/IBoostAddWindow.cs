/*
 * Window contract for one item, with a Buy event that carries a callback, an Advertising event,
 * and an IsNeedAdvertising flag.
 */
using System;
using CyvoVia.Gourmania.Model.Static.Items;

namespace CyvoVia.Gourmania.View.Game
{
    public interface IBoostAddWindow : IWindow
    {
        event Action<Action> Buy;
        event Action Advertising;

        Item Item { set; }
        bool IsNeedAdvertising { set; }
    }
}
