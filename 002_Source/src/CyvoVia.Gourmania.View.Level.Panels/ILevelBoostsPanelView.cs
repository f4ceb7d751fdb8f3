/*
 * Level panel contract over the user's boost items. It has a Boost event with the picked item,
 * BoostApply and BoostCancel events, UpdateBoosts, and ShowBoost or HideBoost for a play boost.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Gourmania.Model.Play.Boosts;
using CyvoVia.Gourmania.Model.User.Items;

namespace CyvoVia.Gourmania.View.Level.Panels
{
    public interface ILevelBoostsPanelView : ILevelPanelView
    {
        event Action<UserItem> Boost;
        event Action BoostApply;
        event Action BoostCancel;

        IList<UserItem> Boosts { set; }

        void UpdateBoosts();
        void ShowBoost(PlayBoost pBoost);
        void HideBoost();
    }
}
