/*
 * Drives the area map scene. When the scene activates, it binds named children of the Path,
 * Episodes and Objects roots to level and episode data, then scrolls to the level in focus. A bus
 * prefab marks the current level. ShowProgress creates the bus and UpdateLevels drives it on, and
 * the path entry being carried is moved under the bus and back again. The mBusAnimate flag makes
 * one bus coroutine wait for the one before it. Entry clicks and the Escape key are passed on as
 * the Level, Episode and Quit events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using CyvoVia.Core;
using CyvoVia.Core.Unit;
using CyvoVia.Core.Unit.View.Unity;
using CyvoVia.Core.Unit.View.Unity.UGUI;
using CyvoVia.Gourmania.Model.User.Episodes;
using CyvoVia.Gourmania.Model.User.Friends;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.Model.User.Save;
using CyvoVia.Gourmania.View.Area;
using CyvoVia.Gourmania.View.Common;
using UnityEngine;
using UnityEngine.UI;
using Serialization = CyvoVia.Core.Serialization;

namespace CyvoVia.Gourmania.View.Area {
	internal sealed class AreaView : SceneView, IAreaView {
		public AreaView() {}

		public UserLevel Current { get; set; }
		public IDictionary<int, UserLevel> Levels { get; set; }
		public IDictionary<int, UserEpisode> Episodes { get; set; }
		public int FocusLevel { get; set; }

		public event Action<UserLevel> Level;
		public event Action<UserEpisode> Episode;
		public event Action Quit;

		/// <summary>
		/// The number is a constant, so the scene name is always "area_1".
		/// </summary>
		protected override string Scene { get { return "area_" + 1; } }

		/// <summary>
		/// Levels, Episodes and Current must be set before activation, because they are
		/// dereferenced here. This is the only place that fills mPathEntries.
		/// </summary>
		protected override void OnSceneActiveted() {
			base.OnSceneActiveted();
			
			{
				GameObject lPath = GameObject.Find("/Area Canvas/Area Scene/Path");
				mPathRoot = lPath.transform;
				GameObject lEpisodes = GameObject.Find("/Area Canvas/Area Scene/Episodes");
				mEpisodesRoot = lEpisodes.transform;
				GameObject lObjects = GameObject.Find("/Area Canvas/Area Scene/Objects");
				mObjectsRoot = lObjects.transform;
				GameObject lComingSoon = GameObject.Find("/Area Canvas/Area Scene/ComingSoon/Text");
				if (lComingSoon != null) {
					lComingSoon.GetComponent<TextMesh>().text = ViewUtils.Translate("coming_soon");
				}

				foreach (Transform lEntryTransform in mPathRoot) {
					// Children of Path whose name gives no positive number after "level_" are
					// skipped.
					int lLevelId = Serialization.Parse.Int(lEntryTransform.gameObject.name, "level_");
					if (lLevelId > 0) {
						AreaPathEntry lEntry = lEntryTransform.GetComponent<AreaPathEntry>();
						
						UserLevel lUserLevel = null;
						// A path entry with no matching level stays unavailable and is left out of
						// mPathEntries. It gets no click handler, never carries the bus, and gets
						// no friend avatar.
						if (Levels.TryGetValue(lLevelId, out lUserLevel)) {
							lEntry.Level = lUserLevel;
							lEntry.Avalible = lUserLevel.Id <= Current.Id;
							lEntry.Click += OnPathEntryClick;
							mPathEntries.Add(lLevelId, lEntry);
						} else {
							lEntry.Level = null;
							lEntry.Avalible = false;
						}

						lEntry.UpdateState();
					}
				}

				foreach (Transform tr in mEpisodesRoot) {
					// Names here go through int.Parse, so a child of Episodes not named
					// "episode_<number>" throws. An episode missing from Episodes still gets an
					// entry, with a null Episode.
					int lEpisodeOrder = int.Parse(tr.gameObject.name.Replace("episode_", string.Empty));
					if (lEpisodeOrder > 0) {
						AreaEpisodeEntry entry = tr.GetComponent<AreaEpisodeEntry>();
						UserEpisode lEpisode = null;
						Episodes.TryGetValue(lEpisodeOrder, out lEpisode);
						entry.Episode = lEpisode;
						entry.Click += OnEpisodeEntryClick;
						mEpisodeEntries.Add(lEpisodeOrder, entry);
						entry.UpdateState();
					}
				}
				
				// Only children with a BoxCollider2D are tracked, for culling in UpdateObjects.
				foreach (Transform lObject in mObjectsRoot) {
					BoxCollider2D lCollider = lObject.GetComponent<BoxCollider2D>();
					if (lCollider != null) {
						mObjects.Add(lCollider);
					}
				}

				UpdateEpisodes();
				{
					AreaPathEntry lPathEntry;
					// The scroll target is FocusLevel when it is positive, otherwise the current
					// level. If that level has no entry it falls back to level 1, and the lookup
					// throws if level 1 has no entry either.
					if (mPathEntries.TryGetValue(FocusLevel > 0 ? FocusLevel : Current.Id, out lPathEntry) == false) {
						lPathEntry = mPathEntries[1];
					}

					GameObject lAreaCanvas = GameObject.Find("/Area Canvas");
					mAreaScroll = lAreaCanvas.GetComponent<ScrollRect>();
					// The listener does nothing until ShowProgress sets mAnimationShow, so setting
					// the position on the next line culls nothing.
					mAreaScroll.onValueChanged.AddListener(UpdateObjects);
					mAreaScroll.normalizedPosition = UnityUtils.GetNormalizedPosition(mAreaScroll, lPathEntry.transform);
				}
			}
		}

		/// <summary>
		/// Exceptions thrown by subscribers are logged here instead of passing into the entry's
		/// click handling.
		/// </summary>
		private void OnPathEntryClick(UserLevel pLevel) {
			try {
				if (Level != null) {
					Level(pLevel);
				}
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}

		private void OnEpisodeEntryClick(UserEpisode pEpisode) {
			try {
				if (Episode != null) {
					Episode(pEpisode);
				}
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}

		public void ShowProgress(bool pProgress) {
			StartCoroutine(ShowProgressCoroutine(pProgress));
		}

		/// <summary>
		/// After one frame, this turns on object culling, culls once for the current camera, and
		/// creates the bus at the current level. When pProgress is true, the bus drives in from the
		/// previous level.
		/// </summary>
		private IEnumerator ShowProgressCoroutine(bool pProgress) {
			yield return null;
			
			mAnimationShow = true;
			UpdateObjects(Vector2.zero);

			StartCoroutine(CreateBus(Current.Id, pProgress));
		}

		private void Update() {
			if (IsSceneActiveted == false || Alive == false) {
				return;
			}
			
			if (Input.GetKeyUp(KeyCode.Escape)) {
				if (Quit != null) {
					Quit();
				}
			}
		}

		/// <summary>
		/// Before activation mPathRoot is null, so nothing happens. Only availability is
		/// recomputed; the Level bindings and click handlers set at activation stay as they are.
		/// </summary>
		public void UpdateLevels() {
			if (mPathRoot == null) {
				return;
			}

			foreach (Transform lEntryTransform in mPathRoot) {
				int lLevelId = Serialization.Parse.Int(lEntryTransform.gameObject.name, "level_");
				if (lLevelId > 0) {
					AreaPathEntry lEntry = lEntryTransform.GetComponent<AreaPathEntry>();
					
					UserLevel lUserLevel = null;
					if (Levels.TryGetValue(lLevelId, out lUserLevel)) {
						lEntry.Avalible = lUserLevel.Id <= Current.Id;
					} else {
						lEntry.Avalible = false;
					}
					
					lEntry.UpdateState();
				}
			}

			StartCoroutine(UpdateBus(Current.Id));

			UpdateEpisodes();
		}

		public void UpdateEpisodes() {
			if (IsSceneActiveted == false) {
				return;
			}

			foreach (Transform tr in mEpisodesRoot) {
				int lEpisodeOrder = int.Parse(tr.gameObject.name.Replace("episode_", string.Empty));
				if (lEpisodeOrder > 0) {
					AreaEpisodeEntry entry = tr.GetComponent<AreaEpisodeEntry>();
					entry.UpdateState();
					// An episode marker shows for any episode after the current one, and for the
					// current one while it is not yet available. With Current.Episode.Id 2
					// unavailable, episode_1 is hidden and episode_2 and episode_3 are shown.
					// UpdateClouds uses the same rule.
					tr.gameObject.SetActive(Current.Episode.Id < lEpisodeOrder || (Current.Episode.Id == lEpisodeOrder && Current.Episode.IsAvalible == false));
				}
			}
			
			UpdateClouds();
		}

		/// <summary>
		/// Only levels in mPathEntries are visited. A level with no friend has its avatar cleared,
		/// with angle 0.
		/// </summary>
		public void UpdateFriendLevels(IDictionary<int, UserFriend> pFriendLevels) {
			foreach (KeyValuePair<int, AreaPathEntry> lEntry in mPathEntries) {
				UserFriend lFriend = null;
				if (pFriendLevels.TryGetValue(lEntry.Key, out lFriend)) {
					lEntry.Value.UpdateAvatar(lFriend.Profile, GetAvatarAngle(lEntry.Key));
				} else {
					lEntry.Value.UpdateAvatar(null, 0);
				}
			}
		}

		private void UpdateClouds() {
			if (IsSceneActiveted == false) {
				return;
			}

			Transform lClouds = GameObject.Find("/Area Canvas/Area Scene/Clouds").transform;
			for (int j = 0; j < lClouds.childCount; j++) {
				Transform lCloud = lClouds.GetChild(j);
				int lEpisodeOrder = int.Parse(lCloud.name.Replace("clouds_", string.Empty));
				lCloud.gameObject.SetActive(Current.Episode.Id < lEpisodeOrder || (Current.Episode.Id == lEpisodeOrder && Current.Episode.IsAvalible == false));
			}
		}

		/// <summary>
		/// Each tracked object is active only while its collider box overlaps the main camera's
		/// orthographic bounds. The scroll position passed in is not used.
		/// </summary>
		private void UpdateObjects(Vector2 pPosition) {
			if (mAnimationShow == false) {
				return;
			}

			Bounds lCameraBounds = UnityUtils.OrthographicBounds(Camera.main);
			foreach (BoxCollider2D lCollider in mObjects) {
				Bounds lBounds = new Bounds(lCollider.transform.TransformPoint(lCollider.offset), lCollider.size);
				lCollider.gameObject.SetActive(lCameraBounds.Intersects(lBounds));
			}
		}

		/// <summary>
		/// Forward points to the previous level and back to the next one; a missing neighbour gives
		/// a zero vector, whose Atan2 is 0. Example on a straight path: forward 180, back 0,
		/// DeltaAngle(0,180)=180, offset 90, result 270. DeltaAngle(270,0) is 90, which is not
		/// below 90, so the avatar gets 270.
		/// </summary>
		private float GetAvatarAngle(int pLevel) {
			Vector3 lForward;
			Vector3 lBack;

			Vector3 lOrigin = mPathEntries[pLevel].transform.localPosition;
			if (mPathEntries.ContainsKey(pLevel - 1)) {
				Vector3 lForwardPosition = mPathEntries[pLevel - 1].transform.localPosition;
				lForward = (lForwardPosition - lOrigin).normalized;
			} else {
				lForward = Vector3.zero;
			}

			if (mPathEntries.ContainsKey(pLevel + 1)) {
				Vector3 lBackPosition = mPathEntries[pLevel + 1].transform.localPosition;
				lBack = (lBackPosition - lOrigin).normalized;
			} else {
				lBack = Vector3.zero;
			}

			float lForwardAngle = Mathf.Atan2(lForward.y, lForward.x) * Mathf.Rad2Deg;
			float lBackAngle = Mathf.Atan2(lBack.y, lBack.x) * Mathf.Rad2Deg;
			float lOffset = (360 - Mathf.DeltaAngle(lBackAngle, lForwardAngle)) / 2;
			float lResult = lForwardAngle + lOffset;
			if (Mathf.DeltaAngle(lResult, lBackAngle) < 90) {
				lResult = lBackAngle + lOffset;
			}

			return lResult;
		}

		private void PlaySound(AudioClip pClip) {
			if (pClip != null) {
				AudioSource lAudioSource = GetComponentInChildren<AudioSource>();
				if (lAudioSource != null) {
					lAudioSource.PlayOneShot(pClip);
				}
			}
		}

		/// <summary>
		/// Does nothing if the bus already exists or the level has no entry. The bus drives in only
		/// when pMove is set and the previous level has an entry. mBusAnimate stays true meanwhile,
		/// so UpdateBus waits.
		/// </summary>
		private IEnumerator CreateBus(int pLevel, bool pMove) {
			if (mPathEntries.ContainsKey(pLevel)) {
				pMove &= mPathEntries.ContainsKey(pLevel - 1);

				if (mBus == null) {
					mBusAnimate = true;
					if (pMove) {
						PlaySound(BusMoveSound);
					}

					GameObject lBusObject = Instantiate(BusPrefab);
					lBusObject.name = "Bus";
					mBus = lBusObject.transform;
					mBus.SetParent(mPathRoot.parent, false);
					
					SetBusDirection(pLevel);
					if (pMove) {
						SetBusPosition(pLevel - 1);
						yield return StartCoroutine(MoveBus(pLevel));
					} else {
						SetBusPosition(pLevel);
						EntryToBus(pLevel);
					}

					mBusAnimate = false;
				}
			}
		}

		/// <summary>
		/// Waits for any running bus animation, then moves only if the bus carries a level other
		/// than pLevel. When pLevel is the very next level, the bus drives there directly.
		/// Otherwise the scroll follows after a one-second delay, and the bus fades out toward the
		/// level after its own. It then jumps to pLevel-1 and drives in. For example, with the bus
		/// on 3 and Current at 7, it fades toward 4, jumps to 6 and drives to 7.
		/// </summary>
		private IEnumerator UpdateBus(int pLevel) {
			if (mPathEntries.ContainsKey(pLevel) == false) {
				yield break;
			}

			while (mBusAnimate) {
				yield return null;
			}
			
			if (mBusEntry != null && pLevel != mBusEntry.Level.Id && mBus != null) {
				mBusAnimate = true;

				PlaySound(BusMoveSound);

				bool lSibling = pLevel - mBusEntry.Level.Id == 1;
				if (lSibling == false) {
					mAreaScroll.DONormalizedPosition(mPathEntries[pLevel].transform, 1, false).SetDelay(1);
					SetBusDirection(mBusEntry.Level.Id + 1);
					yield return StartCoroutine(MoveBusFadeOut());
					SetBusPosition(pLevel - 1);
				}

				SetBusDirection(pLevel);
				yield return StartCoroutine(MoveBus(pLevel));

				mBusAnimate = false;
			}
		}

		/// <summary>
		/// Shrinks and hides the carried entry, then moves the bus one level on while fading its
		/// sprites to alpha 0. It then drops the entry back where the bus started and pops it in.
		/// If the next level has no entry, the target is the zero vector.
		/// </summary>
		private IEnumerator MoveBusFadeOut() {
			Vector3 lBusEntryPosition = mBus.localPosition;

			Transform lCurrentBusEntryTransform = mBusEntry.transform;
			lCurrentBusEntryTransform.DOScale(Vector3.zero, 0.5f);
			yield return new WaitForSeconds(0.5f);
			lCurrentBusEntryTransform.gameObject.SetActive(false);

			Vector3 lNextPosition;
			GetEntryPosition(mBusEntry.Level.Id + 1, out lNextPosition);
			Sequence lBusMove = DOTween.Sequence().Append(mBus.DOLocalMove(lNextPosition, BusMoveTime));
			{
				SpriteRenderer[] lRenderers = mBus.GetComponentsInChildren<SpriteRenderer>();
				foreach (SpriteRenderer lRenderer in lRenderers) {
					lBusMove.Join(lRenderer.DOFade(0, BusMoveTime));
				}
			}
			yield return lBusMove.WaitForCompletion();

			EntryFromBus(lBusEntryPosition);

			lCurrentBusEntryTransform.localScale = Vector3.zero;
			lCurrentBusEntryTransform.DOScale(Vector3.one, 1).SetEase(Ease.OutBack);
		}

		/// <summary>
		/// The target entry and the carried entry shrink together for 0.5 s and are hidden. The bus
		/// then moves to the target, fading its sprites back to alpha 1, which undoes a previous
		/// fade-out. The old entry is dropped where the bus started, the target is picked up, and
		/// both scale back in with an overshoot.
		/// </summary>
		private IEnumerator MoveBus(int pLevel) {
			Vector3 lBusEntryPosition = mBus.localPosition;

			Transform lCurrentEntryTransform = mPathEntries[pLevel].transform;
			Transform lCurrentBusEntryTransform = mBusEntry != null ? mBusEntry.transform : null;
			lCurrentEntryTransform.DOScale(Vector3.zero, 0.5f);
			if (lCurrentBusEntryTransform != null) {
				lCurrentBusEntryTransform.DOScale(Vector3.zero, 0.5f);
			}
			yield return new WaitForSeconds(0.5f);
			lCurrentEntryTransform.gameObject.SetActive(false);
			if (lCurrentBusEntryTransform != null) {
				lCurrentBusEntryTransform.gameObject.SetActive(false);
			}
			
			Vector3 lNextPosition;
			GetEntryPosition(pLevel, out lNextPosition);
			Sequence lBusMove = DOTween.Sequence().Append(mBus.DOLocalMove(lNextPosition, BusMoveTime));
			{
				SpriteRenderer[] lRenderers = mBus.GetComponentsInChildren<SpriteRenderer>();
				foreach (SpriteRenderer lRenderer in lRenderers) {
					lBusMove.Join(lRenderer.DOFade(1, BusMoveTime));
				}
			}
			yield return lBusMove.WaitForCompletion();

			if (mBusEntry != null) {
				// The bus stands on its carried entry's spot, so its start position is where that
				// entry goes back.
				EntryFromBus(lBusEntryPosition);
			}
			EntryToBus(pLevel);

			lCurrentEntryTransform.localScale = Vector3.zero;
			lCurrentEntryTransform.DOScale(Vector3.one, 1).SetEase(Ease.OutBack);
			if (lCurrentBusEntryTransform != null) {
				lCurrentBusEntryTransform.localScale = Vector3.zero;
				lCurrentBusEntryTransform.DOScale(Vector3.one, 1).SetEase(Ease.OutBack);
			}
		}

		/// <summary>
		/// Sorting order 50, against 10 for entries on the path, draws the carried entry above
		/// them. Callers release any previous carried entry first, because this overwrites
		/// mBusEntry.
		/// </summary>
		private void EntryToBus(int pLevel) {
			if (mPathEntries.ContainsKey(pLevel) == false) {
				return;
			}

			mBusEntry = mPathEntries[pLevel];
			mBusEntry.Current = true;
			mBusEntry.UpdateState();

			mBusEntry.gameObject.SetActive(true);
			UnityUtils.SetSortingOrder(mBusEntry.gameObject, 50);
			mBusEntry.transform.SetParent(mBus.Find("body/icon"), false);
			UnityUtils.Reset(mBusEntry.transform);
		}

		/// <summary>
		/// Puts the entry back under mPathRoot at the given position and clears mBusEntry, so the
		/// bus then carries nothing.
		/// </summary>
		private void EntryFromBus(Vector3 pPosition) {
			if (mBusEntry == null) {
				return;
			}
			
			mBusEntry.Current = false;
			mBusEntry.UpdateState();

			mBusEntry.gameObject.SetActive(true);
			UnityUtils.SetSortingOrder(mBusEntry.gameObject, 10);
			mBusEntry.transform.SetParent(mPathRoot, false);
			UnityUtils.Reset(mBusEntry.transform);
			mBusEntry.transform.localPosition = pPosition;
			mBusEntry = null;
		}

		private void SetBusPosition(int pLevel) {
			Vector3 lPosition;
			GetEntryPosition(pLevel, out lPosition);
			mBus.localPosition = lPosition;
		}
		
		private void SetBusDirection(int pLevel) {
			Animator lAnimator = mBus.GetComponent<Animator>();
			int lDirection = GetBusDirection(pLevel);
			lAnimator.SetInteger("Direction", lDirection);
		}

		/// <summary>
		/// Takes the direction from level-1 to level if that neighbour exists, otherwise from level
		/// to level+1. A carried level's own transform sits under the bus, so the bus position is
		/// used for it. With no neighbours, both points are zero and the result is 0.
		/// </summary>
		private int GetBusDirection(int pLevel) {
			Vector3 lPrevPosition;
			Vector3 lCurrentPosition;
			Vector3 lNextPosition;
			
			GetEntryPosition(pLevel, out lNextPosition);
			if (mBusEntry != null && mBusEntry.Level.Id == pLevel) {
				lNextPosition = mBus.localPosition;
			}
			
			if (GetEntryPosition(pLevel - 1, out lPrevPosition)) {
				if (mBusEntry != null && mBusEntry.Level.Id == pLevel - 1) {
					lPrevPosition = mBus.localPosition;
				}
				lCurrentPosition = lNextPosition;
			} else if (GetEntryPosition(pLevel + 1, out lCurrentPosition)) {
				if (mBusEntry != null && mBusEntry.Level.Id == pLevel + 1) {
					lCurrentPosition = mBus.localPosition;
				}
				lPrevPosition = lNextPosition;
			}

			return GetBusDirection(lPrevPosition, lCurrentPosition);
		}
		
		/// <summary>
		/// Splits the heading into 16 sectors counted clockwise from +x. Right gives 0 and down
		/// gives 4. Up is π/2, so 16*0.25=4 and (16-4)%16=12.
		/// </summary>
		private int GetBusDirection(Vector3 pFrom, Vector3 pTo) {
			Vector3 lForward = pTo - pFrom;
			lForward.Normalize();
			
			float lRad = Mathf.Atan2(lForward.y, lForward.x);
			if (lRad < 0) {
				lRad += 2 * Mathf.PI;
			}
			
			int lResult = Mathf.RoundToInt(BusDirections * (lRad / (2 * Mathf.PI)));
			return (BusDirections - lResult) % BusDirections;
		}
		
		/// <summary>
		/// Returns false and the zero vector when the level has no entry.
		/// </summary>
		private bool GetEntryPosition(int pLevel, out Vector3 pPosition) {
			AreaPathEntry lEntry;
			if (mPathEntries.TryGetValue(pLevel, out lEntry)) {
				pPosition = lEntry.transform.localPosition;
				return true;
			}
			pPosition = Vector3.zero;

			return false;
		}

		private const int BusDirections = 16;
		private const float BusMoveTime = 1.5f;
		
		private Transform mPathRoot;
		private Transform mEpisodesRoot;
		private Transform mObjectsRoot;
		private ScrollRect mAreaScroll;
		/// <summary>
		/// Stays false until ShowProgress, which keeps UpdateObjects from culling before then.
		/// </summary>
		private bool mAnimationShow;
		private readonly IDictionary<int, AreaPathEntry> mPathEntries = new Dictionary<int, AreaPathEntry>();
		private readonly IDictionary<int, AreaEpisodeEntry> mEpisodeEntries = new Dictionary<int, AreaEpisodeEntry>();
		private readonly IList<BoxCollider2D> mObjects = new List<BoxCollider2D>();

		/// <summary>
		/// True while a bus coroutine runs; UpdateBus polls it every frame.
		/// </summary>
		private bool mBusAnimate;
		private Transform mBus;
		/// <summary>
		/// The path entry currently held under the bus, or null.
		/// </summary>
		private AreaPathEntry mBusEntry;
		
		public GameObject BusPrefab;
		public AudioClip BusMoveSound;
	}
}
