/*
 * Lets the player pick friends for one request. On the model side, friends from Game.Viral are
 * filtered by IsSendAvalible for this request and then given to the view. After an internet check,
 * the chosen friends' ids are sent with the request and the window disposes itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Gourmania.Model.User.Requests;
using CyvoVia.Gourmania.Model.Viral;
using CyvoVia.Gourmania.View.Viral;

namespace CyvoVia.Gourmania.Presentation.Viral
{
    /// <summary>
    ///     Choice of the friends a request goes to.
    /// </summary>
    internal sealed class SelectFriendsPresenter : Presenter<ISelectFriendsWindow>
    {
        #region Fields

        private readonly UserRequest mRequest;

        #endregion

        #region Constructors

        public SelectFriendsPresenter(UserRequest pRequest)
        {
            mRequest = pRequest;
        }

        #endregion

        #region Methods

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Request = mRequest;
            View.Send += OnSend;

            Model.Run(UpdateFriends);
        }

        private void UpdateFriends()
        {
            if (!Alive)
                return;

            // Only friends the request can still be sent to are offered; if none qualify, the view
            // gets an empty list.
            IList<IProfile> lFriends = Game.Viral.Friends.Values.Where(i => UserData.Requests.IsSendAvalible(mRequest, i)).ToList();

            Game.View.Run(() =>
            {
                if (!Alive)
                    return;

                View.UpdateFriends(lFriends);
            });
        }

        private void OnSend(IList<IProfile> pFriends)
        {
            if (!Alive)
                return;

            var lGame = Parent<GamePresenter>();
            if (!lGame.CheckInternet())
                return;

            // The ids are copied into an array before the action is queued, so later changes to
            // pFriends do not reach it.
            string[] lFriends = pFriends.Select(i => i.Id).ToArray();

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                UserData.Requests.Request(mRequest, lFriends);

                Dispose();
            });
        }

        #endregion
    }
}
