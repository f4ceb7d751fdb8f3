/*
 * A request record identified by friend id, status, type and data; only Friend can be assigned
 * after creation. Outgoing requests come from CreateLife and CreateEpisode, and received ones come
 * from CreateFromServer, which parses a colon-separated key. Equality and hashing use the same
 * four fields and leave Friend out, so setting Friend changes neither.
 */
using System;
using CyvoVia.Gourmania.Model.Viral;

namespace CyvoVia.Gourmania.Model.User.Requests {
    public sealed class UserRequest : IEquatable<UserRequest> {
        private UserRequest() {
        }

        public String FriendId { get; private set; }

        public IProfile Friend { get; set; }

        public UserRequestStatus Status { get; private set; }

        public UserRequestType Type { get; private set; }

        public Int32 Data { get; private set; }

        /// <summary>
        /// Outgoing life request with Data 1 and no FriendId.
        /// </summary>
        public static UserRequest CreateLife() {
            return new UserRequest {
                Status = UserRequestStatus.Out,
                Type = UserRequestType.RequestLife,
                Data = 1
            };
        }

        public static UserRequest CreateEpisode(Int32 pEpisode) {
            return new UserRequest {
                Status = UserRequestStatus.Out,
                Type = UserRequestType.RequestEpisode,
                Data = pEpisode
            };
        }

        /// <summary>
        /// With status Helped the key needs three parts, and Data comes from the third part while
        /// pValue is ignored. Other statuses need two parts and parse pValue. Key "abc:2" with
        /// value "5" gives FriendId abc, Type 2 and Data 5; "abc:2:7" as Helped gives Data 7. A
        /// wrong part count returns null, non-numeric parts make Int32.Parse throw, and the type
        /// number is cast without a range check.
        /// </summary>
        public static UserRequest CreateFromServer(String pKey, String pValue, UserRequestStatus pStatus) {
            var lKey = pKey.Split(':');
            if (pStatus == UserRequestStatus.Helped) {
                if (lKey.Length != 3) {
                    return null;
                }
                pValue = lKey[2];
            } else if (lKey.Length != 2) {
                return null;
            }
            return new UserRequest {
                FriendId = lKey[0],
                Status = pStatus,
                Type = (UserRequestType) Int32.Parse(lKey[1]),
                Data = Int32.Parse(pValue)
            };
        }

        public override int GetHashCode() {
            Int32 lResult = (FriendId != null ? FriendId.GetHashCode() : 0);
            lResult = (lResult*397) ^ (Int32) Status;
            lResult = (lResult*397) ^ (Int32) Type;
            lResult = (lResult*397) ^ Data;
            return lResult;
        }

        public override Boolean Equals(Object pOther) {
            if (ReferenceEquals(null, pOther)) {
                return false;
            }
            if (ReferenceEquals(this, pOther)) {
                return true;
            }
            return pOther is UserRequest && Equals((UserRequest) pOther);
        }

        public Boolean Equals(UserRequest pOther) {
            if (ReferenceEquals(null, pOther)) {
                return false;
            }
            if (ReferenceEquals(this, pOther)) {
                return true;
            }
            return String.Equals(FriendId, pOther.FriendId) && Status == pOther.Status && Type == pOther.Type && Data == pOther.Data;
        }

        /// <summary>
        /// Two nulls are equal, a single null is unequal, and otherwise Equals decides.
        /// </summary>
        public static Boolean operator ==(UserRequest pFirst, UserRequest pSecond) {
            if (ReferenceEquals(pFirst, pSecond)) {
                return true;
            }
            if (ReferenceEquals(pFirst, null)) {
                return false;
            }
            if (ReferenceEquals(pSecond, null)) {
                return false;
            }
            return pFirst.Equals(pSecond);
        }

        public static Boolean operator !=(UserRequest pFirst, UserRequest pSecond) {
            return !(pFirst == pSecond);
        }

        public override string ToString() {
            // Prints Friend rather than FriendId, so a request with no profile assigned shows an
            // empty friend.
            return String.Format("[{0}: Friend={1}, Type={2}, Data={3}]", GetType().Name, Friend, Type, Data);
        }
    }
}
