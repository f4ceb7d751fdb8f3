/*
 * Top map panel with coins and lives. The presenter sets Currency, Lives and LifeTime and calls
 * UpdateValues. The coin figure snaps on the first call and tweens over half a second on later
 * calls. Update redraws the life timer every frame while a life is pending. UpdateLives is static
 * and takes the panel as an argument.
 */
using System;
using CyvoVia.Core;
using CyvoVia.Gourmania.View.Interface;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Area {
	internal sealed class AreaTopPanelView : View, IAreaTopPanelView {
		/// <summary>
		/// The lives count and the time to the next life (hidden while the lives are full).
		/// </summary>
		[Serializable]
		public class LivesPanelValues {
			public Text LivesText;
			public Text TimeText;
			public GameObject Full;
		}

		public LivesPanelValues LivesPanel;
		public TextValue CurrencyText;

		private bool mInitializeValues;

		public int Currency { get; set; }
		public int Lives { get; set; }
		/// <summary>
		/// When the next life comes, in seconds on the ViewUtils.Time clock; 0 means none is
		/// pending and the lives are full.
		/// </summary>
		public long LifeTime { get; set; }

		public event Action Bank;
		public event Action LivesAdd;

		public static void SetButtonToggle(GameObject pToggle, bool pOn) {
			Toggle lToggle = pToggle != null ? pToggle.GetComponent<Toggle>() : null;
			if (lToggle != null) {
				lToggle.isOn = pOn;
			}
		}

		public static void UpdateLives(LivesPanelValues pPanel, int pLives, long pLifeTime) {
			if (pPanel == null) {
				return;
			}
			if (pPanel.LivesText != null) {
				pPanel.LivesText.text = string.Format("{0}", pLives);
			}
			if (pPanel.TimeText != null) {
				pPanel.TimeText.gameObject.SetActive(pLifeTime > 0);
				// Remaining seconds, clamped at zero: with LifeTime 1000 and Time 940, the timer
				// shows one minute.
				pPanel.TimeText.text = ViewUtils.GetTimeString(TimeSpan.FromSeconds(Math.Max(0, pLifeTime - ViewUtils.Time)));
			}
			if (pPanel.Full != null) {
				pPanel.Full.SetActive(pLifeTime == 0);
			}
		}

		public void UpdateValues() {
			UpdateLives(LivesPanel, Lives, LifeTime);

			if (CurrencyText != null) {
				if (mInitializeValues) {
					// Stops a tween still running from an earlier call, so the new one starts from
					// the value shown now.
					CurrencyText.DOKill();
					UnityUtils.DOValue(CurrencyText, Currency, 0.5f);
				} else {
					CurrencyText.value = Currency;
				}
			}

			mInitializeValues = true;
		}

		private void Update() {
			// the time to the next life runs down
			if (Alive && LifeTime > 0) {
				UpdateLives(LivesPanel, Lives, LifeTime);
			}
		}

		public void OnBank() {
			if (Bank != null) {
				Bank();
			}
		}

		public void OnLivesAdd() {
			if (LivesAdd != null) {
				LivesAdd();
			}
		}
	}
}
