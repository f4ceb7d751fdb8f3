using System;
using System.Collections.Generic;

namespace CyvoVia.Gourmania.Model.Viral
{
    /// <summary>
    /// The social network: sign-in, the player's profile and friends, posts and requests.
    /// </summary>
    public interface IViral
    {
        bool IsLogged { get; }

        /// <summary>
        /// The player's profile; never null, its Id is empty until InfoUpdate.
        /// </summary>
        IProfile Me { get; }

        /// <summary>
        /// The player's id on the game server.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// The network's access token.
        /// </summary>
        string Key { get; }

        /// <summary>
        /// Friends by id.
        /// </summary>
        IDictionary<string, IProfile> Friends { get; }

        /// <summary>
        /// Raised when the login state changes.
        /// </summary>
        event Action Logged;

        /// <summary>
        /// Signs in, blocking; true when signed in.
        /// </summary>
        bool Login();

        /// <summary>
        /// Signs out.
        /// </summary>
        void Logout();

        /// <summary>
        /// Refreshes Me and Friends, blocking.
        /// </summary>
        void InfoUpdate();

        /// <summary>
        /// The profile of the id, the same instance as in Friends for a friend.
        /// </summary>
        IProfile GetProfile(string pId);

        void PublishDailyAward(int pDay);

        void PublishOpenBoost(int pItemId);

        void PublishFriendBeat(int pLevel, string pFriendId);

        void PublishFriendPass(int pLevel, string pFriendId);

        void PublishNewRecord();

        void PublishNewCollection();

        void PublishEpisodeComplete(int pEpisode);

        /// <summary>
        /// Sends an app request to the friends; true when sent.
        /// </summary>
        bool Request(string pMessage, string[] pFriends);

        /// <summary>
        /// Opens the invite dialog; the number of friends invited.
        /// </summary>
        int Invite(string pMessage);
    }
}
