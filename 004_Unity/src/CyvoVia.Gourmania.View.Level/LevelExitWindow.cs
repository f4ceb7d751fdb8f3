/*
 * Window with a single action that raises the Exit event when invoked and a handler exists.
 */
using System;

namespace CyvoVia.Gourmania.View.Level
{
    internal sealed class LevelExitWindow : Window, ILevelExitWindow
    {
        public event Action Exit;

        public void OnExit()
        {
            if( Exit != null )
            {
                Exit();
            }
        }
    }
}
