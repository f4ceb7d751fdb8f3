/*
 * Window for a boost item: on create it reports the item to Achievements.OpenBoost when
 * achievements exist, and the view shows the item with the user's current count. Share checks the
 * internet, logs in to the social service if needed, publishes the boost and closes the window
 * only after that publish call.
 */
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.Presentation.Viral;
using CyvoVia.Gourmania.View.Game;

namespace CyvoVia.Gourmania.Presentation.Game
{
    internal sealed class BoostOpenPresenter : LoggedChangePresenter<IBoostOpenWindow>
    {
        #region Fields

        private readonly Item mItem;

        #endregion

        #region Constructors

        public BoostOpenPresenter(Item pItem)
        {
            mItem = pItem;
        }

        #endregion

        #region Methods

        protected override void OnCreate()
        {
            base.OnCreate();

            if (Game.Achievements != null)
                Game.Achievements.OpenBoost(mItem);
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Share += OnShare;
            View.Item = mItem;
            View.ItemCount = UserData[mItem].Count;

            OpenNow();
        }

        private void OnShare()
        {
            if (!Alive)
                return;

            var lGame = Parent<GamePresenter>();
            if (!lGame.CheckInternet())
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                if (!Game.Viral.IsLogged)
                {
                    // The model is captured into a local, and the user-data login is queued on it
                    // instead of running inline.
                    var lModel = Model;

                    if (Game.Viral.Login())
                    {
                        lModel.Run(lModel.UserData.Login);
                    }
                }

                // If login failed or the presenter died, nothing is published and the window stays
                // open.
                if (!Alive || !Game.Viral.IsLogged)
                    return;

                Game.Viral.PublishOpenBoost(mItem.Id);

                Dispose();
            });
        }

        #endregion
    }
}
