/*
 * Lockable panel contract for level targets. It is told of collected objects and boss help use,
 * and exposes Collected counts keyed by int and a total. It takes statistics and a test flag, and
 * raises MoveCheat, or TargetCheat with an int.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.Model.Play.Objects;

namespace CyvoVia.Gourmania.View.Level.Panels
{
    public interface ILevelTargetsPanelView : ILevelPanelView
    {
        event Action MoveCheat;
        event Action<int> TargetCheat;

        IDictionary<int, int> Collected { get; }
        int CollectedObjects { get; }
        bool IsTest { set; }
        PlayFieldStatistics Statistics { set; }

        void OnCollect(PlayObject pObject);
        void OnBossHelpUse(int pHelp);
        void UpdateStatistics();
    }
}
