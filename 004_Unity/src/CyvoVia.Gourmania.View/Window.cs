/*
 * Open activates the object and then raises Opened through OnOpenedEvent, so an override must call
 * base to keep that event. Hide raises nothing, and OnClose raises Close without hiding.
 */
using System;
using UnityEngine;

namespace CyvoVia.Gourmania.View
{
    abstract class Window : View, IWindow
    {
        public event Action Opened;
        public event Action Close;

        public virtual void Open()
        {
            gameObject.SetActive(true);
            OnOpenedEvent();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnClose()
        {
            if (Close != null)
                Close();
        }

        protected virtual void OnOpenedEvent()
        {
            if (Opened != null)
                Opened();
        }
    }
}
