/*
 * Panel contract with write-only currency, lives and life-time values, an UpdateValues call, and
 * Bank and LivesAdd events.
 */
using System;

namespace CyvoVia.Gourmania.View.Area
{
    public interface IAreaTopPanelView : IView
    {
        event Action Bank;
        event Action LivesAdd;

        int Currency { set; }
        int Lives { set; }
        long LifeTime { set; }

        void UpdateValues();
    }
}
