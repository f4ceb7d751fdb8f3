/*
 * Shows one tutorial step with its level mask and closes when the player continues.
 */
using CyvoVia.Gourmania.Model.Static.Levels;
using CyvoVia.Gourmania.Model.Static.Tutorials;
using CyvoVia.Gourmania.View.Game;

namespace CyvoVia.Gourmania.Presentation.Game
{
    internal sealed class TutorialPresenter : Presenter<ITutorialView>
    {
        private readonly TutorialStep mStep;
        /// <summary>
        /// Passed to the view together with the step; this presenter does not read it.
        /// </summary>
        private readonly LevelMask mMask;

        public TutorialPresenter(TutorialStep pStep, LevelMask pMask)
        {
            mStep = pStep;
            mMask = pMask;
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Step = mStep;
            View.Mask = mMask;

            View.Continue += OnContinue;
        }

        private void OnContinue()
        {
            if (!Alive)
                return;

            // Continue only closes this presenter; nothing else is updated here.
            Dispose();
        }
    }
}
