/*
 * Turns a line of text typed into the cheats view into a change of user data, then disposes
 * itself. OnApply splits the text at spaces, lowercases the first word as the command and queues
 * ApplyCommand on the model thread through Model.Run. ApplyCommand dispatches to the money, levels
 * or reset handler. The mDisposing flag stops a Close event that arrives while that queued work is
 * pending from disposing the presenter a second time.
 */
using System;
using System.Linq;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model;
using CyvoVia.Gourmania.View.Common;

namespace CyvoVia.Gourmania.Presentation.Common
{
    internal sealed class CheatsPresenter : Presenter<ICheatsView>
    {
        #region Fields

        /// <summary>
        /// Set once a command has been queued, so that OnClose leaves disposal to the queued work.
        /// </summary>
        private bool mDisposing;

        #endregion

        #region Methods

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Apply += OnApply;
            View.Close += OnClose;
        }

        private void OnApply(string pValue)
        {
            if (!Alive)
                return;

            // An empty or null entry just closes the window without running anything.
            if (!string.IsNullOrEmpty(pValue))
            {
                mDisposing = true;

                Model.Run(() =>
                {
                    // Checked again because the presenter may have been disposed between queuing
                    // and running.
                    if (!Alive)
                        return;

                    try
                    {
                        Log.Info(LogTag, pValue);

                        // For "money 500" the command is "money" and the args are ["500"].
                        // Repeated spaces produce empty entries, which then fail the
                        // single-argument checks below.
                        string[] lArgs = pValue.Split(' ');
                        string lCommand = lArgs[0].ToLowerInvariant();
                        lArgs = lArgs.Skip(1).ToArray();

                        ApplyCommand(lCommand, lArgs);
                    }
                    finally
                    {
                        // Disposal happens whether the command is unknown, succeeds or throws.
                        Dispose();
                    }
                });
            }
            else
            {
                Dispose();
            }
        }

        protected override void OnClose()
        {
            // Skipped while a command is queued, because the queued work disposes in its finally
            // block.
            if (!Alive || mDisposing)
                return;

            Dispose();
        }

        private void ApplyCommand(string pCommand, string[] pArgs)
        {
            // An unknown command has no effect. The command was lowercased, so "MONEY" also
            // matches.
            switch (pCommand)
            {
                case "money":
                    ApplyMoney(pArgs);
                    break;

                case "levels":
                    ApplyLevel(pArgs);
                    break;

                case "reset":
                    ApplyReset(pArgs);
                    break;
            }
        }

        private void ApplyMoney(string[] pArgs)
        {
            int lCount;
            // Exactly one positive integer argument is required, so "money 0", "money -5" and
            // "money 5 6" all do nothing.
            if (pArgs.Length != 1 || !int.TryParse(pArgs[0], out lCount) || lCount <= 0)
                return;

            UserData.GainItem(UserData.Items.All[3], lCount);
        }

        private void ApplyLevel(string[] pArgs)
        {
            int lLevels;
            if (pArgs.Length != 1 || !int.TryParse(pArgs[0], out lLevels) || lLevels <= 0)
                return;

            UserData.GainLevel(lLevels);
        }

        private void ApplyReset(string[] pArgs)
        {
            // Any arguments are ignored.
            UserData.Reset();
        }

        #endregion
    }
}
