/*
 * Share window contract given the player's and a friend's profiles and a level number.
 */
using CyvoVia.Gourmania.Model.Viral;

namespace CyvoVia.Gourmania.View.Viral
{
    public interface IViralFriendPassWindow : IViralShareWindow
    {
        IProfile Me { set; }
        IProfile Friend { set; }
        int Level { set; }
    }
}
