// Stands in for the game server that NetworkClient and the operations of 003 speak to (auth.php and mobile.php:
// sync, frnd, wish<N>): HTTP on 127.0.0.1, AMF3 both ways, every user kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using CyvoVia.Core;
using CyvoVia.Core.Serialization;

namespace CyvoVia.Gourmania.Stubs
{
    public sealed class GameServer : IDisposable
    {
        private const string Secret = "secret";

        private sealed class User
        {
            public string AuthKey;
            public readonly Dictionary<int, int> Items = new Dictionary<int, int> { { 3, 38 } };
            public readonly Dictionary<int, string> Levels = new Dictionary<int, string>();
            public readonly Dictionary<string, string> Episodes = new Dictionary<string, string>();
            public readonly Dictionary<string, string> RequestsOut = new Dictionary<string, string>();
            public readonly Dictionary<string, string> RequestsIn = new Dictionary<string, string>();
            public readonly Dictionary<string, string> RequestsHelped = new Dictionary<string, string>();
        }

        private readonly HttpListener mListener = new HttpListener();
        private readonly Func<string, string> mTokenOwner;
        private readonly Dictionary<string, User> mUsers = new Dictionary<string, User>();

        /// <summary>
        /// Starts the server on http://127.0.0.1:pPort/. pTokenOwner tells whose social-network token it is
        /// (what the real server asks the social network), null when nobody's.
        /// </summary>
        public GameServer(int pPort, Func<string, string> pTokenOwner)
        {
            mTokenOwner = pTokenOwner;
            Address = string.Format("http://127.0.0.1:{0}/", pPort);
            mListener.Prefixes.Add(Address);
            mListener.Start();
            new Thread(Listen) { IsBackground = true, Name = "Game Server" }.Start();
        }

        public string Address { get; private set; }

        public void Dispose()
        {
            mListener.Close();
        }

        private void Listen()
        {
            while (mListener.IsListening)
            {
                HttpListenerContext lContext;
                try
                {
                    lContext = mListener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                object lAnswer;
                try
                {
                    lAnswer = Answer(lContext.Request);
                }
                catch (Exception lException)
                {
                    lAnswer = Error(lException.Message);
                }

                byte[] lData;
                AmfSerializer.Serialize(lAnswer, out lData);
                try
                {
                    lContext.Response.ContentType = "application/x-amf";
                    lContext.Response.ContentLength64 = lData.Length;
                    lContext.Response.OutputStream.Write(lData, 0, lData.Length);
                    lContext.Response.Close();
                }
                catch (HttpListenerException)
                {
                    // The client has gone; the next one is still served.
                }
            }
        }

        private object Answer(HttpListenerRequest pRequest)
        {
            var lParameters = new Dictionary<string, string>();
            foreach (var lPair in pRequest.Url.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var lParts = lPair.Split(new[] { '=' }, 2);
                lParameters[Uri.UnescapeDataString(lParts[0])] = Uri.UnescapeDataString(lParts[1]);
            }

            // The signature as NetworkClient computes it: "key=value" over the sorted keys, then the secret.
            var lSignature = string.Concat(lParameters.Keys.Where(i => i != "sig").OrderBy(i => i).Select(i => i + "=" + lParameters[i]).ToArray());
            if (!lParameters.ContainsKey("sig") || Utils.Hash(lSignature + Secret) != lParameters["sig"])
                return Error("Invalid signature");

            IDictionary<string, object> lBody = null;
            if (pRequest.HasEntityBody)
                using (var lStream = new MemoryStream())
                {
                    pRequest.InputStream.CopyTo(lStream);
                    lBody = AmfSerializer.Deserialize(lStream.ToArray()) as IDictionary<string, object>;
                }

            switch (pRequest.Url.AbsolutePath.TrimStart('/'))
            {
                case "auth.php":
                    return Auth(Get(lParameters, "oauth_token"));
                case "mobile.php":
                    return Mobile(lParameters, lBody);
                default:
                    return Error("Unknown entry");
            }
        }

        private object Auth(string pToken)
        {
            var lId = string.IsNullOrEmpty(pToken) ? null : mTokenOwner(pToken);
            if (string.IsNullOrEmpty(lId))
                return Error("Invalid token");

            var lUser = GetUser(lId);
            if (lUser.AuthKey == null)
                lUser.AuthKey = Guid.NewGuid().ToString("N");
            return new Dictionary<string, object> { { "akey", lUser.AuthKey } };
        }

        private object Mobile(IDictionary<string, string> pParameters, IDictionary<string, object> pBody)
        {
            User lUser;
            if (!mUsers.TryGetValue(Get(pParameters, "uid"), out lUser) || lUser.AuthKey == null || lUser.AuthKey != Get(pParameters, "auth_key"))
                return Error("Invalid auth key");

            var lAction = Get(pParameters, "action");
            if (lAction == "sync")
                return Sync(lUser, pBody);
            if (lAction == "frnd")
                return Friends(Get(pParameters, "fids"));
            if (lAction.StartsWith("wish"))
                return Wish(Get(pParameters, "uid"), lUser, pBody, Get(pParameters, "fkey"));
            return Error("Unknown action");
        }

        private object Sync(User pUser, IDictionary<string, object> pBody)
        {
            foreach (var lPair in GetMap(pBody, "items"))
            {
                int lCount;
                pUser.Items.TryGetValue(int.Parse(lPair.Key), out lCount);
                pUser.Items[int.Parse(lPair.Key)] = lCount + System.Convert.ToInt32(lPair.Value);
            }

            foreach (var lPair in GetMap(pBody, "levels"))
            {
                var lId = int.Parse(lPair.Key);
                string lStored;
                if (!pUser.Levels.TryGetValue(lId, out lStored) || GetScore(lStored) < GetScore(lPair.Value.ToString()))
                    pUser.Levels[lId] = lPair.Value.ToString();
            }

            foreach (var lPair in GetMap(pBody, "episodes"))
                pUser.Episodes[lPair.Key] = lPair.Value.ToString();

            var lAnswer = Requests(pUser);
            var lData = (IDictionary<string, object>)lAnswer["user"];
            lData["items"] = pUser.Items.ToDictionary(i => i.Key.ToString(), i => (object)i.Value);
            lData["levels"] = pUser.Levels.ToDictionary(i => i.Key.ToString(), i => (object)i.Value);
            lData["episodes"] = pUser.Episodes.ToDictionary(i => i.Key, i => (object)i.Value);
            return lAnswer;
        }

        private object Friends(string pFriends)
        {
            // Only friends asked for, and only those with levels: the client takes an empty map for an error.
            var lFriends = new Dictionary<string, object>();
            foreach (var lId in pFriends.Split(','))
            {
                User lFriend;
                if (mUsers.TryGetValue(lId, out lFriend) && lFriend.Levels.Count > 0)
                    lFriends[lId] = new Dictionary<string, object> { { "levels", lFriend.Levels.ToDictionary(i => i.Key.ToString(), i => (object)i.Value) } };
            }
            return new Dictionary<string, object> { { "tm", Utils.UnixTime }, { "fids", lFriends } };
        }

        /// <summary>
        /// A body {type, data, fids} sends a new request to friends; fkey "friend:type:data" answers a request
        /// that came in from that friend (it goes to the friend as helped), or takes one the friend answered.
        /// </summary>
        private object Wish(string pId, User pUser, IDictionary<string, object> pBody, string pKeys)
        {
            if (pBody != null)
            {
                var lKey = string.Format("{0}:{1}", pId, pBody["type"]);
                var lData = pBody["data"].ToString();
                foreach (var lFriendId in pBody["fids"].ToString().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    GetUser(lFriendId).RequestsIn[lKey] = lData;
                    pUser.RequestsOut[string.Format("{0}:{1}", lFriendId, pBody["type"])] = lData;
                }
            }

            foreach (var lKey in (pKeys ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var lParts = lKey.Split(':');
                var lFriendKey = lParts[0] + ":" + lParts[1];
                if (pUser.RequestsIn.Remove(lFriendKey))
                {
                    var lFriend = GetUser(lParts[0]);
                    lFriend.RequestsOut.Remove(string.Format("{0}:{1}", pId, lParts[1]));
                    lFriend.RequestsHelped[string.Format("{0}:{1}:{2}", pId, lParts[1], lParts[2])] = lParts[2];
                }
                else if (!pUser.RequestsHelped.Remove(lKey))
                    return Error("Unknown request");
            }

            return Requests(pUser);
        }

        private static Dictionary<string, object> Requests(User pUser)
        {
            return new Dictionary<string, object>
            {
                { "tm", Utils.UnixTime },
                { "user", new Dictionary<string, object>
                    {
                        { "reqout", pUser.RequestsOut.ToDictionary(i => i.Key, i => (object)i.Value) },
                        { "reqin", pUser.RequestsIn.ToDictionary(i => i.Key, i => (object)i.Value) },
                        { "reqhlp", pUser.RequestsHelped.ToDictionary(i => i.Key, i => (object)i.Value) }
                    }
                }
            };
        }

        private User GetUser(string pId)
        {
            User lUser;
            if (!mUsers.TryGetValue(pId, out lUser))
                mUsers.Add(pId, lUser = new User());
            return lUser;
        }

        private static int GetScore(string pLevel)
        {
            return int.Parse(pLevel.Split(':')[1]);
        }

        private static IDictionary<string, object> GetMap(IDictionary<string, object> pData, string pKey)
        {
            return (IDictionary<string, object>)pData[pKey];
        }

        private static string Get(IDictionary<string, string> pParameters, string pKey)
        {
            string lValue;
            return pParameters.TryGetValue(pKey, out lValue) ? lValue : null;
        }

        private static Dictionary<string, object> Error(string pMessage)
        {
            return new Dictionary<string, object> { { "error", pMessage } };
        }
    }
}
