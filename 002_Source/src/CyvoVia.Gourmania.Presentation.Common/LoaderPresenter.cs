/*
 * Base for loading screens that run a list of actions one after another on the model thread while
 * showing combined progress on a view. OnCreateView queues ProcessAction, which runs the current
 * action, advances mProcessedActions and queues itself again until all actions are done, then
 * queues OnFinish. Progress mixes action progress (0.8) with the view's own progress (0.2) and is
 * pushed to the view on the view thread. Errors from actions or from the view create an
 * ErrorPresenter and put the message on the view. WaitView lets a subclass block the model thread
 * until the view reports Ready.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model;
using CyvoVia.Gourmania.View.Common;

namespace CyvoVia.Gourmania.Presentation.Common
{
    internal abstract class LoaderPresenter<TView> : Presenter<TView> where TView : class, ILoaderView
    {
        #region Fields

        /// <summary>
        /// Share of the displayed progress given to the view's own loading; the remaining 0.8 goes
        /// to Actions.
        /// </summary>
        private const float ViewWeight = 0.2f;

        private float mActionsValue;
        private int mProcessedActions;
        private bool mViewReady;
        private bool mViewError;

        #endregion

        #region Properties

        /// <summary>
        /// Must be set before OnCreateView queues the first action. With an empty list, indexing
        /// the first action throws and the error path is taken.
        /// </summary>
        protected IList<Action> Actions { get; set; }

        private float ActionsWeight { get { return 1 - ViewWeight; } }

        private float Progress
        {
            // Example: halfway through the actions, with the view at 1.0, the result is 0.8*0.5 +
            // 0.2*1.0 = 0.6.
            get { return ActionsWeight * mActionsValue + View.Progress * ViewWeight; }
        }

        #endregion

        #region Constructors

        protected LoaderPresenter()
        {
        }

        #endregion

        #region Methods

        protected override void OnCreateView()
        {
            View.Ready += OnViewReady;
            View.Error += OnViewError;

            Model.Run(ProcessAction);
        }

        protected void OnProgressAction(float pProgress)
        {
            // Lets the running action report partial progress. With 4 actions, 1 finished and the
            // current one at 0.5, the value is (1+0.5)/4 = 0.375.
            mActionsValue = (mProcessedActions + pProgress) / Actions.Count;

            OnProgress();
        }

        protected void OnProgress()
        {
            if (Game == null || !Game.IsAlive)
                return;

            var lProgress = Progress;
            // Progress is read on the calling thread, and only the captured value is applied on
            // the view thread.
            Game.View.Run(() =>
            {
                if (!Alive)
                    return;

                View.Progress = lProgress;
            });
        }

        protected void OnError(string pError)
        {
            if (Game == null || !Game.IsAlive)
                return;

            Create(new ErrorPresenter(pError));

            Game.View.Run(() =>
            {
                if (!Alive)
                    return;

                View.ErrorMessage = pError;
            });
        }

        protected virtual void OnFinish()
        {
        }

        #region Support

        protected bool WaitView()
        {
            // Polls every 100 ms and refreshes progress until Ready arrives. Returns false if the
            // game stops or the view reported an error, so callers should then stop.
            while (!mViewReady)
            {
                if (Game == null || !Game.IsAlive)
                    return false;

                if (mViewError)
                {
                    // Falls back to a fixed message when the view is already gone.
                    var lError = View == null ? "Load view error" : View.ErrorMessage;

                    Log.Error(LogTag, lError);

                    OnError(lError);

                    return false;
                }

                OnProgress();

                Thread.Sleep(100);
            }

            return true;
        }

        private void ProcessAction()
        {
            try
            {
                if (Game == null || !Game.IsAlive)
                    return;

                // The action's method name is logged before it runs, so a failure can be traced to
                // its step.
                Log.Debug(LogTag, Actions[mProcessedActions].Method.Name);

                Actions[mProcessedActions]();

                // Checked again because the game may have stopped while the action ran; then no
                // more progress or steps are queued.
                if (Game == null || !Game.IsAlive)
                    return;

                mProcessedActions++;
                mActionsValue = mProcessedActions / (float)Actions.Count;

                OnProgress();

                // Each step goes through its own Model.Run call, and OnFinish is queued only after
                // the last action.
                if (mProcessedActions < Actions.Count)
                {
                    Model.Run(ProcessAction);
                }
                else
                {
                    Model.Run(OnFinish);
                }
            }
            catch (ModelException)
            {
                // ModelException is rethrown unchanged, so it leaves through the model runner
                // instead of being shown as a load error.
                throw;
            }
            catch (Exception lException)
            {
                Log.Exception(LogTag, lException);

                // Any other exception ends the chain, and neither a further action nor OnFinish is
                // queued.
                OnError(lException.Message);
            }
        }

        private void OnViewReady()
        {
            mViewReady = true;
        }

        private void OnViewError()
        {
            mViewError = true;
        }

        #endregion

        #endregion
    }
}
