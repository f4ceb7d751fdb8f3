/*
 * Login-aware window contract for failed targets. It takes play statistics and an item array,
 * raises Buy with one item, and is passed a friend profile through UpdateAskFriend.
 */
using System;
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.Model.Viral;
using CyvoVia.Gourmania.View.Viral;

namespace CyvoVia.Gourmania.View.Level
{
    public interface ILevelTargetsFailWindow : ILoggedChangeWindow
    {
        event Action<Item> Buy;

        Item[] Items { set; }
        PlayFieldStatistics Statistics { set; }

        void UpdateAskFriend(IProfile pFriend);
    }
}
