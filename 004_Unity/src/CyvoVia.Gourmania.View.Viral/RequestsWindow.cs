/*
 * Shows the player's pending requests as a list of RequestEntry rows keyed by request, with a
 * placeholder when the list is empty. UpdateRequests rebuilds the rows through the Refresh helper
 * and passes it OnSend as the row callback. OnSend forwards the request to Send listeners, then
 * removes and destroys its row.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.User.Requests;
using CyvoVia.Gourmania.View.Core;
using UnityEngine;

namespace CyvoVia.Gourmania.View.Viral
{
    sealed class RequestsWindow : Window, IRequestsWindow
    {
        public GameObject EmptyList;
        public Transform RequestsLayout;
        public GameObject RequestEntryPrefab;

        private readonly IDictionary<UserRequest, RequestEntry> mRequests = new Dictionary<UserRequest, RequestEntry>();

        public event Action<UserRequest> Send;

        public void UpdateRequests(IList<UserRequest> pRequests)
        {
            if (RequestsLayout != null && RequestEntryPrefab != null)
            {
                mRequests.Refresh(pRequests, RequestEntryPrefab, RequestsLayout, OnSend);
            }
            if (EmptyList != null)
                EmptyList.SetActive(mRequests.Count == 0);
        }

        /// <summary>
        /// Listeners are notified before the row is removed. A request that is not in the
        /// dictionary only raises the event.
        /// </summary>
        private void OnSend(UserRequest pRequest)
        {
            if (Send != null)
            {
                Send(pRequest);
            }
            RequestEntry entry;
            if (mRequests.TryGetValue(pRequest, out entry))
            {
                mRequests.Remove(pRequest);
                DestroyImmediate(entry.gameObject);
                if (EmptyList != null)
                    EmptyList.SetActive(mRequests.Count == 0);
            }
        }
    }
}
