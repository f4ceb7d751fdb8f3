/*
 * Scene view contract for an area map. It holds the current level, the levels and episodes keyed
 * by int, and a focus level. It raises Level, Episode or Quit with the chosen item, and offers
 * calls to show progress and to refresh the player's and friends' levels.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Gourmania.Model.User.Episodes;
using CyvoVia.Gourmania.Model.User.Friends;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.View.Common;

namespace CyvoVia.Gourmania.View.Area
{
    public interface IAreaView : ISceneView
    {
        event Action<UserLevel> Level;
        event Action<UserEpisode> Episode;
        event Action Quit;

        UserLevel Current { get; set; }
        IDictionary<int, UserLevel> Levels { get; set; }
        IDictionary<int, UserEpisode> Episodes { get; set; }
        int FocusLevel { get; set; }

        void ShowProgress(bool pProgress);
        void UpdateLevels();
        void UpdateFriendLevels(IDictionary<int, UserFriend> pFriendLevels);
    }
}
