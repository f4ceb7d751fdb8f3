using System.Collections.Generic;
using System.Linq;
using CyvoVia.Gourmania.Model.Static.Levels;
using CyvoVia.Gourmania.Model.User.Friends;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.Presentation.Area;
using CyvoVia.Gourmania.Presentation.Viral;
using CyvoVia.Gourmania.View.Level;

namespace CyvoVia.Gourmania.Presentation.Level
{
    /// <summary>
    /// Shown after a level is won, as a child of the LevelPresenter. The checks compare the state
    /// before the win, passed in, with UserData after it.
    /// </summary>
    internal sealed class LevelWinPresenter : Presenter<ILevelWinWindow>
    {
        private readonly UserLevel mNextLevel;
        private readonly IList<UserLevelScore> mLevelRating;

        /// <param name="pNextLevel"> The current level before the win. </param>
        /// <param name="pLevelRating"> The friends' rating of the level before the win. </param>
        public LevelWinPresenter(UserLevel pNextLevel, IList<UserLevelScore> pLevelRating)
        {
            mNextLevel = pNextLevel;
            mLevelRating = pLevelRating;
        }

        /// <summary>
        /// Null unless the parent is a LevelPresenter; every use below relies on that parent.
        /// </summary>
        private LevelPresenter Level
        {
            get
            {
                return Base as LevelPresenter;
            }
        }

        protected override void OnCreate()
        {
            base.OnCreate();

            // Each check runs later through Model.Run, so each one first returns if the presenter
            // was disposed in the meantime.
            Model.Run(CheckFriendBeat);
            Model.Run(CheckFriendPass);
            Model.Run(CheckRecord);
            Model.Run(CheckEpisodeComplete);
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            Game.View.Run(
                () =>
                    {
                        if (!Alive)
                            return;

                        // The rating view comes with this window's view. Handing it over as View
                        // keeps the child from creating its own.
                        var lView = View.RatingView;
                        if (lView != null)
                            Create(new ViralRatingPresenter(Level.Level)
                                   {
                                       View = lView
                                   });
                    });

            View.Statistics = Level.Field.Statistics;
        }

        protected override void OnClose()
        {
            // Nothing to switch when the window is already disposed. The same check runs again
            // when the queued work runs.
            if (!Alive)
                return;

            Model.Run(
                () =>
                    {
                        if (!Alive)
                            return;

                        var lGame = Parent<GamePresenter>();
                        // An area that is already open means the scene has been switched
                        // elsewhere, so it is left alone.
                        if (lGame.Child<AreaPresenter>() != null)
                            return;

                        if (Level.Level.Fair != null)
                        {
                            lGame.SwitchSceneAfterClose(this, new AreaFairPresenter(Level.Level.Fair));
                        }
                        else
                        {
                            var lArea = new AreaPresenter();
                            // True when the win moved the current level on from pNextLevel.
                            lArea.IsProgress = UserData.Levels.Current != mNextLevel;
                            // SwitchSceneAfterClose disposes this presenter and then the whole
                            // level scene.
                            lGame.SwitchSceneAfterClose(this, lArea);
                        }
                    });
        }

        /// <summary>
        ///     The best friend that was above the player on this level before the win and is below now.
        /// </summary>
        private void CheckFriendBeat()
        {
            // Without the rating from before the win there is nothing to compare. Both ratings
            // must hold the player's own entry, or First throws.
            if (!Alive || mLevelRating == null)
                return;

            var lMe = UserData.Friends.GetLevelRating(Level.Level.Id).First(i => i.Profile == Game.Viral.Me);
            var lMeBefore = mLevelRating.First(i => i.Profile == Game.Viral.Me);
            // Only friends strictly between the old and new best scores qualify, and the highest
            // of them is chosen. E.g. old 1000, new 5000: friends at 2000 and 4000 qualify and
            // 4000 is chosen; a friend at exactly 5000 is not.
            var lFriend = mLevelRating.Where(i => i.BestScore > lMeBefore.BestScore && i.BestScore < lMe.BestScore)
                .OrderByDescending(i => i.BestScore)
                .FirstOrDefault();

            if (lFriend != null)
                Create(new ViralFriendBeatPresenter(lMe, lFriend, Level.Level.Id));
        }

        /// <summary>
        ///     The friend whose place on the map (the level after the last one played) the win moved the current level past.
        /// </summary>
        private void CheckFriendPass()
        {
            if (!Alive || mNextLevel == null)
                return;

            // Friends from the old current level up to, but not including, the new one; the
            // highest is chosen. E.g. old 10, new 12: friends on 10 and 11 qualify, and 11 is
            // chosen.
            var lFriend = UserData.Friends.GetFriendLevels()
                .Where(i => i.Key >= mNextLevel.Id && i.Key < UserData.Levels.Current.Id)
                .OrderByDescending(i => i.Key)
                .FirstOrDefault();

            // When nothing matches, FirstOrDefault on pairs gives a default pair whose Value is
            // null.
            if (lFriend.Value != null)
                Create(new ViralFriendPassPresenter(lFriend.Value.Profile, lFriend.Key));
        }

        /// <summary>
        ///     The win beat the player's best score on the level: a new record on a level finished before, a better medal
        ///     (more stars) on a collection level.
        /// </summary>
        private void CheckRecord()
        {
            if (!Alive || mLevelRating == null)
                return;

            var lLevel = Level.Level;
            var lBefore = mLevelRating.First(i => i.Profile == Game.Viral.Me).BestScore;

            // A record counts only when the old score already earned a star, so a first completion
            // is not a record.
            if (lLevel.BestScore > lBefore && lLevel.Level.GetStars(lBefore) > 0)
                Create(new ViralNewRecordPresenter());

            // Compared with the stars of the old score, not with a stored star count.
            if (lLevel.Level.Type == LevelType.Collection && lLevel.BestStars > lLevel.Level.GetStars(lBefore))
                Create(new ViralNewCollectionPresenter());
        }

        /// <summary>
        ///     The win of the current level that moved it to the next episode.
        /// </summary>
        private void CheckEpisodeComplete()
        {
            if (!Alive || mNextLevel == null)
                return;

            // The episode reported is that of the current level before the win.
            if (UserData.Levels.Current.Episode != mNextLevel.Episode)
                Create(new ViralEpisodeCompletePresenter(mNextLevel.Episode.Id));
        }
    }
}
