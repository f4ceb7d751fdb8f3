/*
 * Lockable pause panel contract with Leave, Bank and LivesAdd events, plus currency, lives and
 * life-time values refreshed by UpdateValues.
 */
using System;

namespace CyvoVia.Gourmania.View.Level.Panels
{
    public interface ILevelPausePanelView : ILevelPanelView
    {
        event Action Leave;
        event Action Bank;
        event Action LivesAdd;

        int Currency { set; }
        int Lives { set; }
        long LifeTime { set; }

        void UpdateValues();
    }
}
