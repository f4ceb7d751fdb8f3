/*
 * Runs the window shown before a level starts. It fills the view with the level and the start
 * boosts and offers a rating widget when the view has one. On enter it checks lives, sends
 * unfought boss levels outside a fair through a boss-help step, then switches the game scene to a
 * new LevelPresenter. Work hops between Model.Run and Game.View.Run, and every queued callback
 * rechecks Alive because the presenter may be destroyed before it runs. The item-change
 * subscription lives from OnCreate to OnDestroy. The tutorial check waits until the window has
 * opened.
 */
using System;
using System.Linq;
using System.Threading;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.Model.Static.Levels;
using CyvoVia.Gourmania.Model.Static.Tutorials;
using CyvoVia.Gourmania.Model.User.Items;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.Presentation.Area;
using CyvoVia.Gourmania.Presentation.Game;
using CyvoVia.Gourmania.Presentation.Viral;
using CyvoVia.Gourmania.View.Level;

namespace CyvoVia.Gourmania.Presentation.Level
{
    internal sealed class LevelEnterPresenter : Presenter<ILevelEnterWindow>
    {
        private readonly UserLevel mLevel;

        public LevelEnterPresenter(UserLevel pLevel)
        {
            mLevel = pLevel;
        }

        protected override void OnCreate()
        {
            base.OnCreate();

            // Paired with the removal in OnDestroy; without it the item store would keep calling
            // into a destroyed presenter.
            UserData.Items.Change += OnItemsChange;
        }

        protected override void OnDestroy()
        {
            UserData.Items.Change -= OnItemsChange;

            base.OnDestroy();
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            // Deferred to the view dispatcher, and only created when the window exposes a rating
            // view.
            Game.View.Run(
                () =>
                    {
                        if (!Alive)
                            return;

                        var lView = View.RatingView;
                        if (lView != null)
                            Create(new ViralRatingPresenter(mLevel)
                                   {
                                       View = lView
                                   });
                    });

            View.Level = mLevel;
            // Maps each id in ItemConst.BoostsOnStart to the user's own item, keeping that order.
            View.Boosts = ItemConst.BoostsOnStart.Select(i => UserData.Items.All[i]).ToList();
            View.Enter += OnEnter;
            View.Boost += OnBoost;
        }

        protected override void OnWindowOpened()
        {
            base.OnWindowOpened();

            CheckTutorial();
        }

        private void OnEnter()
        {
            if (!Alive)
                return;

            // Ignores enter while another window sits above this one in the queue.
            if (!Game.WindowQueue.IsTopWindow(View))
                return;

            //Handle in model

            Model.Run(
                () =>
                    {
                        if (!Alive)
                            return;

                        //Lives
                        if (!UserData.IsEnoughLives())
                        {
                            Create(new LivesAddPresenter());
                            return;
                        }

                        Game.View.Run(CloseNow);

                        //Boss 
                        if (mLevel.Level.Type == LevelType.Boss
                            && mLevel.Fair == null)
                        {
                            var lPresenter = new BossHelpPresenter();
                            lPresenter.BossHelp += ToLevel;
                            lPresenter.Destroyed += pPresenter => Dispose();
                            Create(lPresenter);
                            return;
                        }

                        ToLevel(0);
                    });
        }

        private void OnBoost(UserItem pBoost)
        {
            // Only a boost whose count is 0 or less leads to the add presenter; a stocked boost
            // needs nothing here.
            if (pBoost.Count > 0)
                return;

            if (!Alive)
                return;

            Model.Run(
                () =>
                    {
                        if (!Alive)
                            return;

                        Create(new BoostAddPresenter(pBoost.Item));
                    });
        }

        private void OnItemsChange()
        {
            // Change may be raised from any context, so the refresh is queued to the view
            // dispatcher.
            Game.View.Run(() => View.UpdateBoosts());
        }

        private void ToLevel(int pBossHelp)
        {
            if (!Alive)
                return;

            Model.Run(
                () =>
                    {
                        if (!Alive)
                            return;

                        var lGame = Parent<GamePresenter>();
                        // Skips the switch when the game already holds a LevelPresenter, so a
                        // second call cannot start the level twice.
                        if (lGame.Child<LevelPresenter>() != null)
                            return;

                        lGame.SwitchScene(this, new LevelPresenter(mLevel, pBossHelp));
                    });
        }

        private void CheckTutorial()
        {
            // Only the first step that IsStepApproach accepts is shown.
            var lStep = Tutorial.Steps.FirstOrDefault(IsStepApproach);
            if (lStep != null)
            {
                Model.Run(
                    () =>
                        {
                            // This model callback does not return until the tutorial presenter is
                            // destroyed and sets the event.
                            var lEvent = new AutoResetEvent(false);

                            var lPresenter = new TutorialPresenter(lStep, null);
                            lPresenter.Destroyed += pPresenter => lEvent.Set();
                            Create(lPresenter);

                            lEvent.WaitOne();
                            lEvent.Close();
                        });
            }
        }

        private bool IsStepApproach(TutorialStep pStep)
        {
            // A step applies only to the user's current level, and to any level when its Level is
            // -1. For example, a step with Level 5 is rejected for level 7. It must also directly
            // follow Tutorial.Enter, and a BoostEnter step requires that boost not to be empty.
            if (mLevel != UserData.Levels.Current)
                return false;

            if (pStep.Level != -1
                && pStep.Level != mLevel.Id)
                return false;

            if (pStep.Previous != Tutorial.Enter)
                return false;

            switch (pStep.Type)
            {
                case TutorialStepType.BoostEnter:
                    return !UserData.Items.All[pStep.Boost].IsEmpty;
            }

            return true;
        }
    }
}
