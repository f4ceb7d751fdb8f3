/*
 * Share window built from two score entries. On view creation it loads each profile's avatar and
 * name into the matching Friend and Me widgets, and on localization it writes Level into Label. Me
 * and Friend must be set before OnCreateView, because their Profile is read there without a null
 * check.
 */
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.User.Friends;
using CyvoVia.Gourmania.Model.Viral;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Viral
{
    sealed class ViralFriendBeatWindow : ViralShareWindow, IViralFriendBeatWindow
    {
        public Text Label;
        public RawImage FriendAvatar;
        public Text FriendName;
        public RawImage MeAvatar;
        public Text MeName;

        public UserLevelScore Me { get; set; }
        public UserLevelScore Friend { get; set; }
        public int Level { get; set; }
        
        protected override void OnCreateView()
        {
            base.OnCreateView();

            SetFriendInfo(FriendName, FriendAvatar, Friend.Profile);
            SetFriendInfo(MeName, MeAvatar, Me.Profile);
        }

        protected override void OnLocalize()
        {
            base.OnLocalize();

            Label.text = ViewUtils.TranslateFormat("level_name", Level);
        }

        private void SetFriendInfo(Text pName, RawImage pAvatar, IProfile pProfile)
        {
            if (pAvatar != null && !string.IsNullOrEmpty(pProfile.Picture))
                TextureManager.LoadTexture(pProfile.Picture, delegate(UnityEngine.Texture pTexture)
                {
                    // Guards against the window being destroyed before the asynchronous avatar
                    // load returns; a null texture leaves the previous image in place.
                    if (pTexture != null && this != null)
                    {
                        pAvatar.texture = pTexture;
                    }
                });
            if (pName != null)
            {
                pName.text = pProfile.Name;
            }
        }
    }
}
