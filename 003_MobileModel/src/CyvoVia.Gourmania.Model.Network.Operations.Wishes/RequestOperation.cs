/*
 * Builds a server request for the user's requests, with the action "wish" followed by the numeric
 * status, and parses the reply into a request list. The outgoing status sends type, data and
 * comma-joined friend ids as a data body, while any other status sends a single "fkey" parameter.
 * OnData fills mRequests from three reply sections, each mapped to a fixed status; mRequests stays
 * null until OnData runs.
 */
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Core;
using CyvoVia.Core.Serialization;
using CyvoVia.Gourmania.Model.User.Requests;

namespace CyvoVia.Gourmania.Model.Network.Operations.Wishes
{
    /// <summary>
    /// Запрашивает список входящих и исходящих заявок.
    /// </summary>
    internal sealed class RequestOperation : UserOperation
    {
        /// <summary>
        /// Входящие и исходящие заявки.
        /// </summary>
        private IList<UserRequest> mRequests;

        /// <summary>
        /// Создает объект для запроса списка входящих и исходящих заявок.
        /// </summary>
        public RequestOperation(string pId, string pKey, UserRequestStatus pStatus, UserRequestType pType, int pData, IList<string> pFriends)
            : base(string.Format("wish{0}", (int)pStatus), pId, pKey)
        {
            if (pStatus == UserRequestStatus.Out)
            {
                SetData(new Dictionary<string, object>() {
                    { "type", (int)pType },
                    { "data", pData },
                    { "fids", string.Join(",", pFriends.ToArray()) }
                });
            }
            else
            {
                // Each friend becomes "id:type:data"; for example, friends "a" and "b" with type 2
                // and data 5 give "a:2:5,b:2:5".
                var parameters = pFriends.Select(i => string.Format("{0}:{1}:{2}", i, (int)pType, pData));
                SetParameter("fkey", string.Join(",", parameters.ToArray()));
            }
        }

        /// <summary>
        /// Входящие и исходящие заявки.
        /// </summary>
        public IList<UserRequest> Requests { get { return mRequests.AsReadOnly(); } }

        protected override void OnData(IDictionary<string, object> pData)
        {
            // The base call runs first so the server time "tm" is read as well.
            base.OnData(pData);

            var user = pData.ToDictionary("user");

            // The list is recreated on each reply, so a repeated reply replaces the earlier
            // entries instead of adding to them.
            mRequests = new List<UserRequest>();

            var requests = user.ToDictionary<string, string>("reqout");
            // A section missing from the reply is null and is skipped.
            if (requests != null)
                foreach (var pair in requests)
                    mRequests.Add(UserRequest.CreateFromServer(pair.Key, pair.Value, UserRequestStatus.Out));

            // Entries under "reqin" get the Helping status.
            requests = user.ToDictionary<string, string>("reqin");
            if (requests != null)
                foreach (var pair in requests)
                    mRequests.Add(UserRequest.CreateFromServer(pair.Key, pair.Value, UserRequestStatus.Helping));

            // Entries under "reqhlp" get the Helped status.
            requests = user.ToDictionary<string, string>("reqhlp");
            if (requests != null)
                foreach (var pair in requests)
                    mRequests.Add(UserRequest.CreateFromServer(pair.Key, pair.Value, UserRequestStatus.Helped));
        }
    }
}
