/*
 * Share window pairing two profiles. On view creation SetFriendInfo fills the friend's and the
 * player's avatar and name from Friend and Me, which must be set beforehand. Avatars load
 * asynchronously and are applied only if the window still exists.
 */
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Viral;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Viral
{
    sealed class ViralFriendPassWindow : ViralShareWindow, IViralFriendPassWindow
    {
        public RawImage FriendAvatar;
        public Text FriendName;
        public RawImage MeAvatar;
        public Text MeName;

        public IProfile Me { get; set; }
        public IProfile Friend { get; set; }
        public int Level { get; set; }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            SetFriendInfo(FriendName, FriendAvatar, Friend);
            SetFriendInfo(MeName, MeAvatar, Me);
        }

        private void SetFriendInfo(Text pName, RawImage pAvatar, IProfile pProfile)
        {
            // Profiles without a picture URL keep whatever texture the RawImage already shows.
            if (pAvatar != null && !string.IsNullOrEmpty(pProfile.Picture))
                TextureManager.LoadTexture(pProfile.Picture, delegate(UnityEngine.Texture pTexture)
                {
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
