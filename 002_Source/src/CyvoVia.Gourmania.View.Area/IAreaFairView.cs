/*
 * Scene view contract for a fair: it receives the fair to show and raises Level with a chosen
 * level, or Quit.
 */
using System;
using CyvoVia.Gourmania.Model.User.Fairs;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.View.Common;

namespace CyvoVia.Gourmania.View.Area
{
    public interface IAreaFairView : ISceneView
    {
        event Action<UserLevel> Level;
        event Action Quit;

        UserFair Fair { set; }
    }
}
