using CyvoVia.Gourmania.Model.User.Friends;

namespace CyvoVia.Gourmania.View.Viral
{
    public interface IViralFriendBeatWindow : IWindow
    {
        UserLevelScore Me { set; }
        UserLevelScore Friend { set; }
        int Level { set; }
    }
}
