/*
 * Bottom map panel: its button handlers raise Collections or Requests when anyone listens.
 */
using System;

namespace CyvoVia.Gourmania.View.Area {
	internal sealed class AreaBottomPanelView : View, IAreaBottomPanelView {
		public event Action Collections;
		public event Action Requests;

		public void OnCollections() {
			if (Collections != null) {
				Collections();
			}
		}

		public void OnRequests() {
			if (Requests != null) {
				Requests();
			}
		}
	}
}
