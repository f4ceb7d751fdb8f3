/*
 * Menu view contract that adds Play, Cheats and MoreGames events and a NeedMoreGames flag to the
 * login events.
 */
using System;
using CyvoVia.Gourmania.View.Viral;

namespace CyvoVia.Gourmania.View.Game
{
    public interface IMenuView : IViralLoginView
    {
        event Action Play;
        event Action Cheats;
        event Action MoreGames;

        bool NeedMoreGames { set; }
    }
}
