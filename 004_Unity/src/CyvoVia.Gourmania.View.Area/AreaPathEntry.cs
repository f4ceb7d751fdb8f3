/*
 * Holds a level and the flags set by the map, and redraws them only when UpdateState is called.
 * Clicks raise Click only for an open entry that has a level.
 */
using System;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.Model.Viral;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Area {
	/// <summary>
	/// A level on the map's path: locked or open, its stars, the current mark and a friend's avatar beside it.
	/// </summary>
	internal sealed class AreaPathEntry : MonoBehaviour, IPointerClickHandler {
		public GameObject Lock;
		public GameObject CurrentMark;
		public GameObject[] Stars;
		public Transform AvatarPivot;
		public RawImage Avatar;

		public Action<UserLevel> Click;

		private bool mAvalible;
		private bool mCurrent;

		public UserLevel Level { get; set; }

		public bool Avalible {
			set { mAvalible = value; }
		}

		public bool Current {
			set { mCurrent = value; }
		}

		public void UpdateState() {
			if (Lock != null) {
				Lock.SetActive(!mAvalible);
			}
			if (CurrentMark != null) {
				CurrentMark.SetActive(mCurrent);
			}
			if (Stars != null) {
				for (int i = 0; i < Stars.Length; i++) {
					// Stars show only on an open level. With BestStars 2 and three star objects,
					// the first two are on and the third is off.
					Stars[i].SetActive(Level != null && mAvalible && i < Level.BestStars);
				}
			}
		}

		public void UpdateAvatar(IProfile pFriend, float pAngle) {
			if (AvatarPivot != null) {
				AvatarPivot.gameObject.SetActive(pFriend != null);
				AvatarPivot.eulerAngles = new Vector3(0, 0, pAngle);
			}
			if (Avatar != null && pFriend != null && !string.IsNullOrEmpty(pFriend.Picture)) {
				// The load may finish after this entry is destroyed. Unity's comparison of a
				// destroyed object to null makes the check skip such an entry.
				TextureManager.LoadTexture(pFriend.Picture, delegate(Texture pTexture) {
					if (pTexture != null && this != null) {
						Avatar.texture = pTexture;
					}
				});
			}
		}

		public void OnPointerClick(PointerEventData pEventData) {
			if (mAvalible && Level != null && Click != null) {
				Click(Level);
			}
		}
	}
}
