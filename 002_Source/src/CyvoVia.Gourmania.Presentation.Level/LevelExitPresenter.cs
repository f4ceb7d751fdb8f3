/*
 * A window that opens itself once its view exists and, when the view reports exit, raises Exit to
 * any listeners and then disposes itself.
 */
using System;
using CyvoVia.Core;
using CyvoVia.Gourmania.View.Level;

namespace CyvoVia.Gourmania.Presentation.Level
{
    internal sealed class LevelExitPresenter : Presenter<ILevelExitWindow>
    {
        public event Action Exit;

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Exit += OnExit;
            OpenNow();
        }

        private void OnExit()
        {
            if (Exit != null)
                Exit();
            Dispose();
        }
    }
}
