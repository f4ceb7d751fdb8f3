/*
 * Keeps a list of open windows, used as a stack, and a FIFO of waiting ones. A waiting window
 * opens only when no window is open, so removing the last open one pulls in the next. WindowOpened
 * reports each opened window. WindowClosed is raised only for windows that were actually open.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Gourmania.View;

namespace CyvoVia.Gourmania.Presentation
{
    // Windows open one at a time in the order they come; OpenNow puts one on top of the open ones. View thread only.
    internal sealed class WindowQueue
    {
        #region Fields

        private readonly List<IWindow> mOpened = new List<IWindow>();
        private readonly Queue<IWindow> mWaiting = new Queue<IWindow>();

        #endregion

        #region Events

        public event Action<IWindow> WindowOpened;
        public event Action<IWindow> WindowClosed;

        #endregion

        #region Properties

        public bool IsEmpty
        {
            get { return mOpened.Count == 0 && mWaiting.Count == 0; }
        }

        #endregion

        #region Methods

        public bool IsTopWindow(IWindow pWindow)
        {
            // The top is the last window opened, so one opened through OpenNow covers those below
            // it.
            return mOpened.Count > 0 && mOpened[mOpened.Count - 1] == pWindow;
        }

        public void Add(IWindow pWindow)
        {
            mWaiting.Enqueue(pWindow);

            OpenNext();
        }

        public void OpenNow(IWindow pWindow)
        {
            Open(pWindow);
        }

        public void Remove(IWindow pWindow)
        {
            if (mOpened.Remove(pWindow))
            {
                if (WindowClosed != null)
                    WindowClosed(pWindow);
            }
            else if (mWaiting.Contains(pWindow))
            {
                // Queue has no remove, so the waiting windows are copied out and re-enqueued
                // without pWindow, keeping their order. No WindowClosed is raised for a window
                // that never opened.
                var lWaiting = mWaiting.ToArray();
                mWaiting.Clear();
                foreach (var lWindow in lWaiting)
                {
                    if (lWindow != pWindow)
                        mWaiting.Enqueue(lWindow);
                }
            }

            OpenNext();
        }

        private void OpenNext()
        {
            if (mOpened.Count == 0 && mWaiting.Count > 0)
                Open(mWaiting.Dequeue());
        }

        private void Open(IWindow pWindow)
        {
            mOpened.Add(pWindow);

            pWindow.Open();

            if (WindowOpened != null)
                WindowOpened(pWindow);
        }

        #endregion
    }
}
