/*
 * Window whose one action, OnEnter, raises the Enter event when it has listeners.
 */
using System;

namespace CyvoVia.Gourmania.View.Game
{
    sealed class FairEnterWindow : Window, IFairEnterWindow
    {
        public event Action Enter;

        public void OnEnter()
        {
            if (Enter != null)
            {
                Enter();
            }
        }
    }
}
