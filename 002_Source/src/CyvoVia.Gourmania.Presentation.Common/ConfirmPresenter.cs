/*
 * Shows a confirmation window of the given type as soon as its view is created. When the view
 * raises Apply, it raises its own Apply event for subscribers and then disposes itself.
 */
using System;
using CyvoVia.Gourmania.View.Common;

namespace CyvoVia.Gourmania.Presentation.Common
{
    internal sealed class ConfirmPresenter : Presenter<IConfirmWindow>
    {
        #region Fields

        private readonly ConfirmType mType;

        #endregion

        #region Events

        public event Action Apply;

        #endregion

        #region Constructors

        public ConfirmPresenter(ConfirmType pType)
        {
            mType = pType;
        }

        #endregion

        #region Methods

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Type = mType;
            View.Apply += OnApply;

            OpenNow();
        }

        private void OnApply()
        {
            // Subscribers are optional; with none, applying just closes the window.
            if (Apply != null)
                Apply();

            Dispose();
        }

        #endregion
    }
}
