/*
 * Asks the server about a set of friend ids and keeps, for each key of the answer's fids map, the
 * result of ParseLevels on that entry's levels map.
 */
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Core.Serialization;

namespace CyvoVia.Gourmania.Model.Network.Operations
{
    internal sealed class FriendsOperation : UserOperation
    {
        public FriendsOperation(string pId, string pKey, params string[] pFriends)
            : base("frnd", pId, pKey)
        {
            // Ids are joined with commas, so ids "1" and "2" become "1,2"; no ids give an empty
            // value.
            SetParameter("fids", string.Join(",", pFriends));
        }

        public IDictionary<string, IDictionary<int, int>> Friends { get; private set; }

        protected override void OnData(IDictionary<string, object> pData)
        {
            var friends = Convert.ToDictionary(pData, "fids");
            // Without a fids map in the answer, Friends stays null.
            if (friends != null)
                Friends = friends.ToDictionary(i => i.Key, i =>
                    ParseLevels(
                        Convert.ToDictionary(i.Value as IDictionary<string, object>, "levels")));
        }
    }
}
