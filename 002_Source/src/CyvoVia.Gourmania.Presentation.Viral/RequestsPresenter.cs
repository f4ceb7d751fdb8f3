/*
 * Lists the user's incoming requests and sends a reply when the view asks for one. The list is
 * read on the model side and then handed to the view on the view side. This happens once when the
 * view is created and again after each change to the requests.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Gourmania.Model.User.Requests;
using CyvoVia.Gourmania.View.Viral;

namespace CyvoVia.Gourmania.Presentation.Viral
{
    /// <summary>
    ///     The incoming requests: each one answered with its own request back to its friend.
    /// </summary>
    internal sealed class RequestsPresenter : Presenter<IRequestsWindow>
    {
        #region Methods

        protected override void OnCreate()
        {
            base.OnCreate();

            UserData.Requests.Change += OnRequestsChange;
        }

        protected override void OnDestroy()
        {
            UserData.Requests.Change -= OnRequestsChange;

            base.OnDestroy();
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Send += OnSend;

            Model.Run(UpdateRequests);
        }

        private void OnSend(UserRequest pRequest)
        {
            if (!Alive)
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                // The incoming request itself is passed back; if this changes the requests, the
                // Change handler reloads the list.
                UserData.Requests.Request(pRequest);
            });
        }

        private void OnRequestsChange()
        {
            if (!Alive)
                return;

            Model.Run(UpdateRequests);
        }

        private void UpdateRequests()
        {
            if (!Alive)
                return;

            // A null InRequests becomes an empty list, so the view always receives a list.
            var lRequests = UserData.Requests.InRequests ?? new List<UserRequest>();

            Game.View.Run(() =>
            {
                if (!Alive)
                    return;

                View.UpdateRequests(lRequests);
            });
        }

        #endregion
    }
}
