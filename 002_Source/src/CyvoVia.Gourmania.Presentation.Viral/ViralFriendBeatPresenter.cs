/*
 * Share window for beating a friend's score on a level. It shows both scores and the level, and
 * publishing sends the level with the friend's profile id.
 */
using System;
using CyvoVia.Gourmania.Model.User.Friends;
using CyvoVia.Gourmania.View.Viral;

namespace CyvoVia.Gourmania.Presentation.Viral
{
    /// <summary>
    ///     A friend beaten on a level by the player's new score.
    /// </summary>
    internal sealed class ViralFriendBeatPresenter : ViralSharePresenter<IViralFriendBeatWindow>
    {
        #region Fields

        /// <summary>
        /// Both scores are kept as given and are used only for display.
        /// </summary>
        private readonly UserLevelScore mMe;
        private readonly UserLevelScore mFriend;
        private readonly int mLevel;

        #endregion

        #region Constructors

        public ViralFriendBeatPresenter(UserLevelScore pMe, UserLevelScore pFriend, int pLevel)
        {
            mMe = pMe;
            mFriend = pFriend;
            mLevel = pLevel;
        }

        #endregion

        #region Methods

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Me = mMe;
            View.Friend = mFriend;
            View.Level = mLevel;
        }

        protected override void Publish()
        {
            // mFriend.Profile must be set; only its Id is posted, not the scores.
            Game.Viral.PublishFriendBeat(mLevel, mFriend.Profile.Id);
        }

        #endregion
    }
}
