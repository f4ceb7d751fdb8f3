/*
 * Scene view contract for the play field. It takes the field and animates a change sequence or the
 * win collection, each with a finish callback. It also shows or hides a boost and highlights
 * objects. It raises Swap with two objects, Highlight or Back.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Gourmania.Model.Play.Boosts;
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.Model.Play.Objects;
using CyvoVia.Gourmania.View.Common;

namespace CyvoVia.Gourmania.View.Level
{
    public interface ILevelView : ISceneView
    {
        event Action Highlight;
        event Action Back;
        event Action<PlayObject, PlayObject> Swap;

        PlayField Field { set; }

        void StartGame();
        void Change(PlayFieldChangeSequence pChangeSequence, Action pFinish);
        void WinCollect(Action pFinish);
        void ShowBoost(PlayBoost pBoost);
        void HideBoost(bool pApply);
        void HighlightObjects(IList<PlayObject> pObjects);
    }
}
