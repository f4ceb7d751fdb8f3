namespace CyvoVia.Gourmania.Model.User.Requests {
    /// <summary>
    /// What a request asks for; its number travels in the server's request keys.
    /// </summary>
    public enum UserRequestType {
        /// <summary>
        /// A life; Data is the lives count.
        /// </summary>
        RequestLife,
        /// <summary>
        /// Help to open an episode; Data is the episode id.
        /// </summary>
        RequestEpisode,
        /// <summary>
        /// The numbers from here on also travel in the server's request keys, so members must not
        /// be reordered or inserted above them.
        /// </summary>
        RequestItem,
        RequestFair,
        RequestWakeUp,
        Invite,
        MoneyFromFriend,
        Gift,
        EpisodeHardmodeRank1,
        EpisodeHardmodeRank2,
        EpisodeHardmodeRank3,
        EpisodeOpenQuick
    }
}
