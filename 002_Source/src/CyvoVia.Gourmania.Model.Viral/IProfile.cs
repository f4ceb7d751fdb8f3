namespace CyvoVia.Gourmania.Model.Viral
{
    /// <summary>
    /// A social network profile.
    /// </summary>
    public interface IProfile
    {
        string Id { get; }

        string Name { get; }

        string FirstName { get; }

        /// <summary>
        /// Avatar url.
        /// </summary>
        string Picture { get; }

        ProfileGender Gender { get; }
    }
}
