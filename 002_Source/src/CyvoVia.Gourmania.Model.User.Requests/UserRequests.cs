/*
 * Keeps the request list and decides whether a new outgoing request may be sent. Sending is
 * abstract, and Load is an empty hook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Gourmania.Model.Viral;

namespace CyvoVia.Gourmania.Model.User.Requests {
    public abstract class UserRequests {
        private readonly UserData mUserData;

        protected UserRequests(UserData pUserData) {
            mUserData = pUserData;
        }

        public UserData UserData {
            get { return mUserData; }
        }

        public IList<UserRequest> Requests { get; protected set; }

        public IList<UserRequest> InRequests {
            // Builds a new filtered list on every read, and returns null while Requests is unset.
            get { return Requests == null ? null : Requests.Where(pI => pI.Status != UserRequestStatus.Out).ToList(); }
        }

        public Int32 InRequestsCount {
            get { return InRequests == null ? 0 : InRequests.Count; }
        }

        protected virtual void OnChange() {
            if (Change != null) {
                Change();
            }
        }

        public event Action Change;

        public virtual void Load() {
        }

        /// <summary>
        /// Sending to the player is refused. Otherwise it is allowed unless an outgoing request of
        /// the same type already targets that friend. Profiles compare by reference and Data is
        /// ignored, so an episode request for a different episode is also blocked.
        /// </summary>
        public Boolean IsSendAvalible(UserRequest pRequest, IProfile pFriend) {
            if (ReferenceEquals(UserData.Viral.Me, pFriend)) {
                return false;
            }

            return Requests == null
                       ? true
                       : !Requests.Where(pI => pI.Status == UserRequestStatus.Out)
                                   .Any(pI => pI.Type == pRequest.Type && ReferenceEquals(pI.Friend, pFriend));
        }

        public abstract void Request(UserRequest pRequest, params String[] pFriends);
    }
}
