/*
 * Login-aware window contract for one item, offering Free, Ask and Buy as events that carry no
 * payload.
 */
using System;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.View.Viral;

namespace CyvoVia.Gourmania.View.Game
{
    public interface IBossHelpWindow : ILoggedChangeWindow
    {
        event Action Free;
        event Action Ask;
        event Action Buy;

        Item Item { set; }
    }
}
