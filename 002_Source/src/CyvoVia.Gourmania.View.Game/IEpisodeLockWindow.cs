/*
 * Login-aware window contract for a locked episode. It raises Ask and Advertising, raises Buy and
 * EpisodeOpen each carrying a callback, and offers UpdateEpisode.
 */
using System;
using CyvoVia.Gourmania.Model.User.Episodes;
using CyvoVia.Gourmania.View.Viral;

namespace CyvoVia.Gourmania.View.Game
{
    public interface IEpisodeLockWindow : ILoggedChangeWindow
    {
        event Action Ask;
        event Action Advertising;
        event Action<Action> Buy;
        event Action<Action> EpisodeOpen;

        UserEpisode Episode { set; }
        bool IsNeedAdvertising { set; }

        void UpdateEpisode();
    }
}
