/*
 * Drives the fair map scene: it hands the fair to the view, opens a level's enter window when the
 * view reports a level or NeedEnterLevel is set, shows the finish window once every fair level is
 * finished, and switches to an AreaPresenter scene on quit. View work runs through Game.View.Run
 * and the rest through Model.Run, each action checking Alive first.
 */
using System;
using System.Linq;
using CyvoVia.Gourmania.Model.User.Fairs;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.Presentation.Common;
using CyvoVia.Gourmania.Presentation.Game;
using CyvoVia.Gourmania.Presentation.Level;
using CyvoVia.Gourmania.View.Area;

namespace CyvoVia.Gourmania.Presentation.Area
{
    internal sealed class AreaFairPresenter : ScenePresenter<IAreaFairView>
    {
        #region Fields

        private readonly UserFair mFair;

        #endregion

        #region Constructors

        public AreaFairPresenter(UserFair pFair)
        {
            mFair = pFair;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Level whose enter window opens once the fair map is shown (0 - none).
        /// </summary>
        public int NeedEnterLevel { get; set; }

        #endregion

        #region Methods

        protected override void OnCreate()
        {
            base.OnCreate();

            // the view's scene is named after the fair: it needs the fair before it is played, not once it has started
            Game.View.Run(() =>
            {
                if (!Alive)
                    return;

                View.Fair = mFair;
            });
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Level += OnLevel;
            View.Quit += OnQuit;
        }

        protected override void OnPlay()
        {
            base.OnPlay();

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                // An empty set of levels also counts as finished here; the finish and enter
                // windows can both be created in one run.
                if (mFair.Levels.Values.All(i => i.IsFinished))
                    Create(new FairFinishPresenter(mFair));

                // NeedEnterLevel is used as the key into UserData.Levels.All; 0 or less opens
                // nothing.
                if (NeedEnterLevel > 0)
                    OnLevel(UserData.Levels.All[NeedEnterLevel]);
            });
        }

        private void OnLevel(UserLevel pLevel)
        {
            if (!Alive)
                return;

            Create(new LevelEnterPresenter(pLevel));
        }

        private void OnQuit()
        {
            // Quitting is ignored while any window is queued, and checked again when the action
            // runs.
            if (!Alive || !Game.WindowQueue.IsEmpty)
                return;

            Model.Run(() =>
            {
                if (!Alive || !Game.WindowQueue.IsEmpty)
                    return;

                Parent<GamePresenter>().SwitchScene(this, new AreaPresenter());
            });
        }

        #endregion
    }
}
