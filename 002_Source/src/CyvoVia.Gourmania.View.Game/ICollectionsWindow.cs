/*
 * Window contract given the user's levels, the player's profile and an OpenRecipe id. It raises
 * Login, or Level with a chosen level, and takes the login state and a collections rating to
 * refresh.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Gourmania.Model.User.Friends;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.Model.Viral;

namespace CyvoVia.Gourmania.View.Game
{
    public interface ICollectionsWindow : IWindow
    {
        event Action Login;
        event Action<UserLevel> Level;

        IList<UserLevel> Levels { set; }
        IProfile Me { set; }
        int OpenRecipe { set; }

        void UpdateLogged(bool pIsLogged);
        void UpdateRating(IList<UserCollectionsScore> pRating);
    }
}
