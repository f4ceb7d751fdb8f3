/*
 * View contract for the fairs panel: it receives the list of fairs and raises Fair with the one
 * chosen.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Gourmania.Model.User.Fairs;

namespace CyvoVia.Gourmania.View.Area
{
    public interface IAreaFairsPanelView : IView
    {
        event Action<UserFair> Fair;

        IList<UserFair> Fairs { set; }
    }
}
