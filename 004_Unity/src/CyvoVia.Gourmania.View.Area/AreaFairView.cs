using System;
using CyvoVia.Gourmania.Model.User.Fairs;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.View.Common;
using UnityEngine;
using Serialization = CyvoVia.Core.Serialization;

namespace CyvoVia.Gourmania.View.Area {
	/// <summary>
	/// The map of a fair: its levels on the path, as the area map shows its own. The fair's scene names its path entries
	/// "level_N" by the level's place in the fair (the key of Fair.Levels, the number shown to the player), not by its id.
	/// </summary>
	internal sealed class AreaFairView : SceneView, IAreaFairView {
		public UserFair Fair { get; set; }

		public event Action<UserLevel> Level;
		public event Action Quit;

		protected override string Scene { get { return "fair_" + Fair.Id; } }

		protected override void OnSceneActiveted() {
			base.OnSceneActiveted();

			GameObject lPath = GameObject.Find("/Area Canvas/Area Scene/Path");
			if (lPath == null) {
				return;
			}

			foreach (Transform lEntryTransform in lPath.transform) {
				// Entries whose number is zero or less, that lack an AreaPathEntry, or whose place
				// is not in Fair.Levels keep their scene state and get no click handler.
				int lPlace = Serialization.Parse.Int(lEntryTransform.gameObject.name, "level_");
				AreaPathEntry lEntry = lEntryTransform.GetComponent<AreaPathEntry>();

				UserLevel lUserLevel = null;
				if (lEntry != null && lPlace > 0 && Fair.Levels.TryGetValue(lPlace, out lUserLevel)) {
					lEntry.Level = lUserLevel;
					// Places up to the current level's Id are open; with current Id 3, places 1 to
					// 3 open.
					lEntry.Avalible = lPlace <= Fair.CurrentLevel.Id;
					lEntry.Click += OnPathEntryClick;
					lEntry.UpdateState();
				}
			}
		}

		private void Update() {
			// Escape only acts while the scene is active and the view alive.
			if (IsSceneActiveted == false || Alive == false) {
				return;
			}

			if (Input.GetKeyUp(KeyCode.Escape)) {
				OnQuit();
			}
		}

		public void OnQuit() {
			if (Quit != null) {
				Quit();
			}
		}

		private void OnPathEntryClick(UserLevel pLevel) {
			if (Level != null) {
				Level(pLevel);
			}
		}
	}
}
