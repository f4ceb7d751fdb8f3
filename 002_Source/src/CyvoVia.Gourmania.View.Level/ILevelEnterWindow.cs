/*
 * Window contract for entering a level. It takes the user level and boost items and exposes a
 * rating sub-view. It raises Enter, or Boost with a chosen item, and UpdateBoosts refreshes the
 * boosts.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Gourmania.Model.User.Items;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.View.Viral;

namespace CyvoVia.Gourmania.View.Level
{
    public interface ILevelEnterWindow : IWindow
    {
        event Action Enter;
        event Action<UserItem> Boost;

        IViralRatingView RatingView { get; }
        UserLevel Level { set; }
        IList<UserItem> Boosts { set; }

        void UpdateBoosts();
    }
}
