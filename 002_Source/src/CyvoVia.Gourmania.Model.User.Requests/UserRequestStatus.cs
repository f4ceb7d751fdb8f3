namespace CyvoVia.Gourmania.Model.User.Requests {
    /// <summary>
    /// State of a request; its number is the action "wish{N}" sent to the server.
    /// </summary>
    public enum UserRequestStatus {
        /// <summary>
        /// Sent by the player to friends (reqout).
        /// </summary>
        Out,
        /// <summary>
        /// A friend asks the player for help (reqin); answering it sends the help.
        /// </summary>
        Helping,
        /// <summary>
        /// A friend has helped the player (reqhlp); taking it gives the help.
        /// </summary>
        Helped,
        /// <summary>
        /// Number 3; inserting a member before it changes the action the server receives for it and
        /// for every later member.
        /// </summary>
        Requested
    }
}
