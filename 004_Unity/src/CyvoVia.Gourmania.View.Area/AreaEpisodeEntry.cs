using System;
using CyvoVia.Gourmania.Model.User.Episodes;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CyvoVia.Gourmania.View.Area {
	/// <summary>
	/// The lock of an episode on the map, with the friends' help it has.
	/// </summary>
	internal sealed class AreaEpisodeEntry : MonoBehaviour, IPointerClickHandler {
		public TextMesh FriendsText;

		public Action<UserEpisode> Click;

		public UserEpisode Episode { get; set; }

		public void UpdateState() {
			if (FriendsText != null) {
				// Shows the count of friends helping; without an episode the text is cleared.
				FriendsText.text = Episode != null ? string.Format("{0}", Episode.FriendsHelpCount) : string.Empty;
			}
		}

		public void OnPointerClick(PointerEventData pEventData) {
			// A lock with no episode ignores clicks.
			if (Episode != null && Click != null) {
				Click(Episode);
			}
		}
	}
}
