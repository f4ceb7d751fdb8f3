namespace CyvoVia.Gourmania.Model.User.Fairs {
    /// <summary>
    /// State of a fair, stored as a number; an enabled fair lasts 7 days from its Time.
    /// </summary>
    public enum UserFairState {
        /// <summary>
        /// The value OnFairLoad resets to; such a fair is not displayed.
        /// </summary>
        Disabled,
        Normal,
        Special
    }
}
