/*
 * View contract for one tutorial step with a level mask, raising Continue.
 */
using System;
using CyvoVia.Gourmania.Model.Static.Levels;
using CyvoVia.Gourmania.Model.Static.Tutorials;

namespace CyvoVia.Gourmania.View.Game
{
    public interface ITutorialView : IView
    {
        event Action Continue;

        TutorialStep Step { set; }
        LevelMask Mask { set; }
    }
}
