/*
 * Shows the friends' rating for one level. The rating is computed on the model side from
 * UserData.Friends for the level's Id and pushed to the view on the view side. This happens once
 * when the view is created and again after each friends change.
 */
using System;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.View.Viral;

namespace CyvoVia.Gourmania.Presentation.Viral
{
    /// <summary>
    ///     The friends' rating of a level, on a view that its window hands in.
    /// </summary>
    internal sealed class ViralRatingPresenter : Presenter<IViralRatingView>
    {
        #region Fields

        private readonly UserLevel mLevel;

        #endregion

        #region Constructors

        public ViralRatingPresenter(UserLevel pLevel)
        {
            mLevel = pLevel;
        }

        #endregion

        #region Methods

        protected override void OnCreate()
        {
            base.OnCreate();

            // Removed in OnDestroy; until then every friends change recomputes the rating.
            UserData.Friends.Change += OnFriendsChange;
        }

        protected override void OnDestroy()
        {
            UserData.Friends.Change -= OnFriendsChange;

            base.OnDestroy();
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            Model.Run(UpdateRating);
        }

        private void OnFriendsChange()
        {
            if (!Alive)
                return;

            Model.Run(UpdateRating);
        }

        private void UpdateRating()
        {
            if (!Alive)
                return;

            // Only the computed rating is carried into the view action; the level is fixed at
            // construction.
            var lRating = UserData.Friends.GetLevelRating(mLevel.Id);

            Game.View.Run(() =>
            {
                if (!Alive)
                    return;

                View.UpdateRating(lRating);
            });
        }

        #endregion
    }
}
