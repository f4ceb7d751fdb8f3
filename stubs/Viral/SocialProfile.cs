// Stands in for a profile of the social network's sign-in SDK (IProfile): the player or a friend, as its settings give it.
using CyvoVia.Gourmania.Model.Viral;

namespace CyvoVia.Gourmania.Stubs
{
    public sealed class SocialProfile : IProfile
    {
        public SocialProfile()
        {
            Id = string.Empty;
            Name = string.Empty;
            FirstName = string.Empty;
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public string FirstName { get; set; }

        public string Picture { get; set; }

        public ProfileGender Gender { get; set; }
    }
}
