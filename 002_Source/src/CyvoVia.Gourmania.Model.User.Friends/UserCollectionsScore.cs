/*
 * One row of the collections rating built by UserFriends.GetCollectionsRating: a profile, its
 * place counted from 1, and its medal counts.
 */
using System;
using System.Linq;
using CyvoVia.Gourmania.Model.Viral;

namespace CyvoVia.Gourmania.Model.User.Friends {
    public sealed class UserCollectionsScore {
        public UserCollectionsScore() {
        }

        public IProfile Profile { get; set; }

        public Int32 Place { get; set; }

        public Int32[] Medals { get; set; }

        public override string ToString() {
            // Medals must be set; if it is null, Select throws ArgumentNullException.
            String lMedals = String.Join(",", Medals.Select(pI => pI.ToString()).ToArray());
            return String.Format("[User={0}, Place={1}, Medals={2}]", Profile, Place, lMedals);
        }
    }
}
