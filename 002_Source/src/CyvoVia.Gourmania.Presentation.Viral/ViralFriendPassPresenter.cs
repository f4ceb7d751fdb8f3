/*
 * Share window for passing a friend on the map. It shows the player's own profile from Game.Viral
 * next to the friend and the level, and publishing posts the level with the friend's id.
 */
using CyvoVia.Gourmania.Model.Viral;
using CyvoVia.Gourmania.View.Viral;

namespace CyvoVia.Gourmania.Presentation.Viral
{
    /// <summary>
    ///     A friend on the map passed by the player's win.
    /// </summary>
    internal sealed class ViralFriendPassPresenter : ViralSharePresenter<IViralFriendPassWindow>
    {
        #region Fields

        private readonly IProfile mFriend;
        private readonly int mLevel;

        #endregion

        #region Constructors

        public ViralFriendPassPresenter(IProfile pFriend, int pLevel)
        {
            mFriend = pFriend;
            mLevel = pLevel;
        }

        #endregion

        #region Methods

        protected override void OnCreateView()
        {
            base.OnCreateView();

            // The player's side is read from Game.Viral when the view is created, not passed in.
            View.Me = Game.Viral.Me;
            View.Friend = mFriend;
            View.Level = mLevel;
        }

        protected override void Publish()
        {
            Game.Viral.PublishFriendPass(mLevel, mFriend.Id);
        }

        #endregion
    }
}
