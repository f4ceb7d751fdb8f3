/*
 * Presents the level-lost window, reading the level and the field statistics from the owning
 * LevelPresenter. Retry and close both leave for the area map: the fair area when the level has a
 * Fair, otherwise the plain area. Retry also sets NeedEnterLevel to the level's id. Both paths run
 * through Model.Run, recheck Alive, and do nothing once an AreaPresenter already exists under the
 * game.
 */
using CyvoVia.Core;
using CyvoVia.Gourmania.Presentation.Area;
using CyvoVia.Gourmania.Presentation.Viral;
using CyvoVia.Gourmania.View.Level;

namespace CyvoVia.Gourmania.Presentation.Level
{
    internal sealed class LevelLosePresenter : Presenter<ILevelLoseWindow>
    {
        /// <summary>
        /// Every member below assumes this presenter was created under a LevelPresenter; otherwise
        /// the as cast yields null.
        /// </summary>
        private LevelPresenter Level
        {
            get
            {
                return Base as LevelPresenter;
            }
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            Game.View.Run(
                () =>
                    {
                        if (!Alive)
                            return;

                        var lView = View.RatingView;
                        // The rating widget is tied to the lost level, and is created only if the
                        // view exposes one.
                        if (lView != null)
                            Create(new ViralRatingPresenter(Level.Level)
                                   {
                                       View = lView
                                   });
                    });

            View.Retry += OnRetry;
            View.Statistics = Level.Field.Statistics;
        }

        private void OnRetry()
        {
            if (!Alive)
                return;

            Model.Run(
                () =>
                    {
                        if (!Alive)
                            return;

                        var lGame = Parent<GamePresenter>();
                        // Guards against a second switch, for example when both a retry and a
                        // close are queued.
                        if (lGame.Child<AreaPresenter>() != null)
                            return;

                        if (Level.Level.Fair != null)
                        {
                            var lArea = new AreaFairPresenter(Level.Level.Fair);
                            // Hands the lost level's id to the fair area, so the retry can go back
                            // into that level.
                            lArea.NeedEnterLevel = Level.Level.Id;
                            lGame.SwitchSceneAfterClose(this, lArea);
                        }
                        else
                        {
                            var lArea = new AreaPresenter();
                            lArea.NeedEnterLevel = Level.Level.Id;
                            lGame.SwitchSceneAfterClose(this, lArea);
                        }
                    });
        }

        /// <summary>
        /// Same route as retry but without NeedEnterLevel, so the area is not asked to reopen the
        /// level.
        /// </summary>
        protected override void OnClose()
        {
            if (!Alive)
                return;

            Model.Run(
                () =>
                    {
                        if (!Alive)
                            return;

                        var lGame = Parent<GamePresenter>();
                        if (lGame.Child<AreaPresenter>() != null)
                            return;

                        if (Level.Level.Fair != null)
                        {
                            var lArea = new AreaFairPresenter(Level.Level.Fair);
                            lGame.SwitchSceneAfterClose(this, lArea);
                        }
                        else
                        {
                            var lArea = new AreaPresenter();
                            lGame.SwitchSceneAfterClose(this, lArea);
                        }
                    });
        }
    }
}
