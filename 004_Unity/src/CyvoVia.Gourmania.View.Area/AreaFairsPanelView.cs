/*
 * On view creation, builds one button per fair from FairPrefab under FairsLayout, showing the
 * fair's sprite. A click raises Fair with that fair. Fairs must be set before the view is created.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.User.Fairs;
using UnityEngine;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Area {
	internal sealed class AreaFairsPanelView : View, IAreaFairsPanelView {
		public Transform FairsLayout;
		public GameObject FairPrefab;

		public IList<UserFair> Fairs { get; set; }

		public event Action<UserFair> Fair;

		protected override void OnCreateView() {
			base.OnCreateView();

			if (FairsLayout == null || FairPrefab == null) {
				return;
			}

			foreach (UserFair lFair in Fairs) {
				GameObject lEntry = Instantiate(FairPrefab);
				lEntry.name = FairPrefab.name + " " + lFair.Id;
				lEntry.transform.SetParent(FairsLayout, false);

				Image lImage = lEntry.GetComponentInChildren<Image>();
				if (lImage != null) {
					lImage.sprite = ViewUtils.GetFairSprite(lFair.Id);
				}

				// A separate copy per pass, so each click listener keeps its own fair.
				UserFair lClicked = lFair;
				lEntry.AddClickListener(() => OnFair(lClicked));
			}
		}

		private void OnFair(UserFair pFair) {
			if (Fair != null) {
				Fair(pFair);
			}
		}
	}
}
