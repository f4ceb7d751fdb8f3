using System;
using System.Collections.Generic;
using System.Threading;

namespace CyvoVia.Core.Threading
{
    /// <summary>
    /// A background thread that runs the queued actions one after another, in order.
    /// </summary>
    public sealed class TaskThread : IDisposable
    {
        private readonly Thread mThread;
        private readonly Queue<Action> mActions = new Queue<Action>();
        private bool mDisposed;

        /// <summary>
        /// Raised on the worker thread with the exception an action has thrown; the worker goes on.
        /// </summary>
        public event Action<Exception> CatchException;

        public TaskThread(string pName)
        {
            mThread = new Thread(Loop) { Name = pName, IsBackground = true };
            mThread.Start();
        }

        /// <summary>
        /// Whether the calling thread is this worker.
        /// </summary>
        public bool IsCurrent
        {
            get { return Thread.CurrentThread == mThread; }
        }

        /// <summary>
        /// Queues the action; it may be called from any thread, the worker included.
        /// </summary>
        public void Run(Action pAction)
        {
            lock (mActions)
            {
                mActions.Enqueue(pAction);
                Monitor.Pulse(mActions);
            }
        }

        /// <summary>
        /// Ends the worker after its current action, dropping the queued ones. It doesn't wait.
        /// </summary>
        public void Dispose()
        {
            lock (mActions)
            {
                mDisposed = true;
                mActions.Clear();
                Monitor.Pulse(mActions);
            }
        }

        private void Loop()
        {
            while (true)
            {
                Action vAction;
                lock (mActions)
                {
                    while (mActions.Count == 0 && !mDisposed)
                        Monitor.Wait(mActions);
                    if (mDisposed)
                        return;
                    vAction = mActions.Dequeue();
                }

                try
                {
                    vAction();
                }
                catch (Exception e)
                {
                    var vHandler = CatchException;
                    if (vHandler != null)
                        vHandler(e);
                }
            }
        }
    }
}
