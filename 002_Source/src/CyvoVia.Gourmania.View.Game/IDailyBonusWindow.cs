/*
 * Login-aware window contract given a day number and drops keyed by int, with a Share event.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Gourmania.Model.Static.Drops;
using CyvoVia.Gourmania.View.Viral;

namespace CyvoVia.Gourmania.View.Game
{
    public interface IDailyBonusWindow : ILoggedChangeWindow
    {
        event Action Share;

        int Day { set; }
        IDictionary<int, Drop> Awards { set; }
    }
}
