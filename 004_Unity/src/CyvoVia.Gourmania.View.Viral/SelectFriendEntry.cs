/*
 * Displays one selectable friend in the friend picker, with an avatar loaded asynchronously from
 * the profile picture and the first name as its label. SelectFriendsWindow reads the Toggle on the
 * same GameObject to know whether this friend is checked.
 */
using System;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Viral;
using CyvoVia.Gourmania.View.Core;
using UnityEngine;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Viral
{
    sealed class SelectFriendEntry : ListEntry<IProfile>
    {
        public RawImage Avatar;
        public Text Name;
        public GameObject Check;

        /// <summary>
        /// Lazily cached Toggle lookup. NonSerialized keeps Unity from serializing the cache, so
        /// GetComponent fetches it on first access.
        /// </summary>
        [NonSerialized]
        private Toggle m_Toggle;
        public Toggle toggle
        {
            get
            {
                if (m_Toggle == null)
                {
                    m_Toggle = GetComponent<Toggle>();
                }
                return m_Toggle;
            }            
        }

        public override void OnChange()
        {
            if (Avatar != null && !string.IsNullOrEmpty(Entry.Picture))
                TextureManager.LoadTexture(Entry.Picture, delegate(Texture pTexture)
                {
                    if (pTexture != null && this != null)
                    {
                        Avatar.texture = pTexture;
                    }
                });
            if (Name != null)
                Name.text = Entry.FirstName;
        }
    }
}
