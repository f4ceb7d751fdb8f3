/*
 * Share window contract given the player's and a friend's level scores and a level number.
 */
using CyvoVia.Gourmania.Model.User.Friends;

namespace CyvoVia.Gourmania.View.Viral
{
    public interface IViralFriendBeatWindow : IViralShareWindow
    {
        UserLevelScore Me { set; }
        UserLevelScore Friend { set; }
        int Level { set; }
    }
}
