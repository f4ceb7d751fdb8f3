/*
 * Window contract given a user request and a list of friend profiles, which raises Send with a
 * list of profiles.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Gourmania.Model.User.Requests;
using CyvoVia.Gourmania.Model.Viral;

namespace CyvoVia.Gourmania.View.Viral
{
    public interface ISelectFriendsWindow : IWindow
    {
        event Action<IList<IProfile>> Send;

        UserRequest Request { set; }

        void UpdateFriends(IList<IProfile> pFriends);
    }
}
