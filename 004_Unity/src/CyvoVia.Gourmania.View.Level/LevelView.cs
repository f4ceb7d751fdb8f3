/*
 * Drives the on-screen side of a match-style play field in Unity. When the scene activates, it
 * positions the field, camera and background, then builds one cell view per field cell and one
 * object view per play object, kept in two dictionaries keyed by the model instances. Model
 * updates arrive as PlayFieldChangeSequence batches through Change. Change starts a pool
 * pre-warming coroutine alongside a coroutine that replays each PlayFieldChange step by step with
 * DOTween. A shared Lock counter serialises these replays and blocks input while a boost is
 * previewed; taps and drags from object views become Swap events, and an idle timer raises
 * Highlight.
 */
using DG.Tweening;
using DG.Tweening.Core;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Play.Boosts;
using CyvoVia.Gourmania.Model.Play.Combinations;
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.Model.Static.Levels;
using CyvoVia.Gourmania.Model.Static.Levels.Elements;
using CyvoVia.Gourmania.View.Common;
using CyvoVia.Gourmania.View.Level.Objects;
using CyvoVia.Gourmania.View.Level.Panels;
using CyvoVia.Gourmania.View.Level.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CyvoVia.Gourmania.View.Level
{
	using CyvoVia.Core.Math;
	using CyvoVia.Gourmania.Model.Play.Objects;
	using Core = CyvoVia.Core;
	using Math = CyvoVia.Core.Math;

	internal sealed class LevelView : SceneView, ILevelView
	{
		/// <summary>
		/// Inspector-assigned sound set; the Match, Boom and Collect arrays are cycled round-robin
		/// by their getters, while the single clips are played directly.
		/// </summary>
		[System.Serializable]
		public class EffectClips
		{
			public AudioClip[] Match;
			public AudioClip[] Boom;

			public AudioClip[] Collect;

			public AudioClip[] CatOut;
			public AudioClip[] CatUp;

			public AudioClip MilkUp;
			public AudioClip MilkShoot;

			public AudioClip NotNeeded;

			public AudioClip AddMegaBoom;

			public AudioClip BoostBucket;
			public AudioClip BoostCooker;
			public AudioClip BoostOven;
			public AudioClip BoostPrimus;
			public AudioClip BoostScoop;
			public AudioClip BoostSplinter;
			public AudioClip BoostSuperFruit;

			/// <summary>
			/// Round-robin cursors are excluded from Unity serialization, so they start at zero on
			/// each load rather than being stored with the component.
			/// </summary>
			[System.NonSerialized]
			private int mCurrentMatch;
			[System.NonSerialized]
			private int mCurrentBoom;
			[System.NonSerialized]
			private int mCurrentCollect;

			public AudioClip GetMatch()
			{
				// Post-increment then modulo walks the array in order: with three clips,
				// successive calls return indices 0, 1, 2, 0. The array needs at least one clip,
				// because a modulo by zero length throws.
				return this.Match[mCurrentMatch++ % this.Match.Length];
			}

			public AudioClip GetBoom()
			{
				return this.Boom[mCurrentBoom++ % this.Boom.Length];
			}

			public AudioClip GetCollect()
			{
				return this.Collect[mCurrentCollect++ % this.Collect.Length];
			}
		}

		/// <summary>
		/// Base seconds per cell of movement; also reused as the fade-in length of new objects, the
		/// per-column stagger of the win sweep, and the overlap before a landing bounce.
		/// </summary>
		private const float ShiftTime = 0.12f;
		/// <summary>
		/// Duration of the arced flight that brings curve-added objects onto the field.
		/// </summary>
		private const float CurveAddTime = 0.75f;
		private const string LogTag = "LevelView";
		/// <summary>
		/// Combined with HighlightCoroutine, a hint fires 5 seconds after the last player action or
		/// replay end. After each hint, mLastActionTime is pushed 5 seconds into the future, so
		/// idle repeats come every 10 seconds.
		/// </summary>
		private const float DelayActionsHighlightTime = 5f;
		private const float DelayRepeatHighlightTime = 5f;

		public PlayField Field { get; set; }
		internal LevelTargetsPanelView TargetsPanel { get; set; }
		public PlayObject SelectObject { get; private set; }
		public GameObjectPool Pool { get; private set; }

		/// <summary>
		/// Most recent animation replayed in the current sequence; DestroyObject reads it to
		/// stagger removals along a splinter line. It is cleared when the sequence finishes.
		/// </summary>
		private PlayFieldAnimation mLastAnimation;
		/// <summary>
		/// Maps each model object to its view; AddObject and RemoveObject keep this map and the
		/// view event subscriptions in step.
		/// </summary>
		private IDictionary<PlayObject, LevelObjectView> mObjects;
		private IDictionary<PlayFieldCell, LevelCellView> mCells;
		private Transform mLevelField;
		private Transform mObjectsParent;
		private Transform mEffectsParent;
		/// <summary>
		/// Marker transforms placed at the field's top-left and bottom-right corners in field-local
		/// space.
		/// </summary>
		private Transform mTopLeft;
		private Transform mRightBottom;
		/// <summary>
		/// Boost currently previewed; while it is set, taps move the boost instead of selecting or
		/// swapping.
		/// </summary>
		private PlayBoost mBoost;
		private LevelCamera mCamera;
		private float mLastActionTime;

		/// <summary>
		/// A counter rather than a flag, so a boost preview and change replays can each hold it.
		/// Any value above zero blocks new replays, taps, drags and idle hints.
		/// </summary>
		private int Lock { get; set; }
		private bool GameStarted { get; set; }

		public Sprite BackSpriteNormal;
		public Sprite BackSpriteCollection;
		public Sprite[] BackSpriteFairs;

		public EffectClips EffectsSounds;

		public event Action Highlight;

		public event Action Back;

		public event Action<PlayObject, PlayObject> Swap;

		protected override String Scene { get { return "level"; } }

		protected override void Awake()
		{
			base.Awake();

			// The pool lives on the same GameObject and supplies every object view, effect and
			// particle created below.
			this.Pool = this.GetComponent<GameObjectPool>();
		}

		private void Update()
		{
			if (!this.Alive)
				return;

			// Escape raises Back only while the view is alive and something has subscribed.
			if (Input.GetKeyUp(KeyCode.Escape) && this.Back != null)
				this.Back();
		}

		/// <summary>
		/// Field must be assigned before activation, since every step here reads it. The scene
		/// needs a root "/Level Field" with "Objects", "Effects" and "Back" children and a
		/// LevelBack component, plus a LevelCamera with a "Back" child holding a SpriteRenderer.
		/// </summary>
		protected override void OnSceneActiveted()
		{
			base.OnSceneActiveted();

			GameObject levelField = GameObject.Find("/Level Field");

			if (levelField == null)
				throw new Exception("Incorrect level scene");

			this.mLevelField = levelField.transform;
			this.mObjectsParent = this.mLevelField.Find("Objects");
			this.mEffectsParent = this.mLevelField.Find("Effects");

			// These two lines put the centre of cell (0, 0) at the top-left of a grid centred on
			// the field origin. For a 9x9 level: (0.5, 8.5) minus (4.5, 4.5) gives (-4, 4), and
			// ToLocal then places cell (8, 8) at (4, -4).
			this.mObjectsParent.localPosition = new Vector3(0.5f, this.Field.Level.Size.y - 0.5f, 0);
			this.mObjectsParent.localPosition -= (Vector3)this.Field.Level.Size.ToUnity() / 2;
			// Effects share the objects' origin, so ToLocal cell positions can be used for both
			// parents.
			this.mEffectsParent.localPosition = this.mObjectsParent.localPosition;
			this.mTopLeft = new GameObject("Top Left").transform;
			this.mRightBottom = new GameObject("Right Bottom").transform;
			this.mTopLeft.SetParent(this.mLevelField, false);
			this.mRightBottom.SetParent(this.mLevelField, false);
			// For a 9x9 level, top-left becomes (0, 9) minus (4.5, 4.5) = (-4.5, 4.5), and
			// bottom-right becomes (4.5, -4.5).
			this.mTopLeft.localPosition = new Vector3(0, this.Field.Level.Size.y);
			this.mTopLeft.localPosition -= (Vector3)this.Field.Level.Size.ToUnity() / 2;
			this.mRightBottom.localPosition = new Vector3(this.Field.Level.Size.x, 0);
			this.mRightBottom.localPosition -= (Vector3)this.Field.Level.Size.ToUnity() / 2;

			LevelBack back = this.mLevelField.GetComponentInChildren<LevelBack>();
			back.Generate(this.Field.Level.Back);

			Vector3 pivot = this.mLevelField.localPosition;
			// The camera pivot is offset from the level centre toward the occupied bounds of the
			// matrix. For example, Size.x 9 with MinX 1 and MaxX 6 gives 4.5 - 8/2 = 0.5. The y
			// formula has the opposite sign because rows grow downward on screen.
			pivot.x = this.Field.Level.Size.x / 2f - (this.Field.Matrix.MinX + this.Field.Matrix.MaxX + 1) / 2f;
			pivot.y = (this.Field.Matrix.MinY + this.Field.Matrix.MaxY + 1) / 2f - this.Field.Level.Size.y / 2f;

			this.mCamera = FindObjectOfType<LevelCamera>();

			SpriteRenderer backCollectionBack = this.mCamera.transform.Find("Back").GetComponent<SpriteRenderer>();
			backCollectionBack.sprite = this.GetBackSprite();

			this.mCamera.Initialize(this.Field.Level.Size, pivot);

			// Cells are built before objects. The idle-hint coroutine starts last, so its timer
			// counts from a fully built field.
			this.InitializeCells();
			this.InitializeObjects();

			this.StartCoroutine(this.HighlightCoroutine());
		}

		public void StartGame()
		{
			this.GameStarted = true;
		}

		/// <summary>
		/// If the view is not alive, nothing runs and pFinish is never called. CacheObjects
		/// pre-warms the pool in parallel, while ChangeObjects waits for the Lock and calls pFinish
		/// only after the whole sequence has been replayed.
		/// </summary>
		public void Change(PlayFieldChangeSequence pChangeSequence, Action pFinish)
		{
			if (!this.Alive)
				return;

			this.StartCoroutine(this.CacheObjects(pChangeSequence));
			this.StartCoroutine(this.ChangeObjects(pChangeSequence, pFinish));
		}

		public void WinCollect(Action pFinish)
		{
			if (!this.Alive)
				return;

			this.StartCoroutine(this.WinCollectObjects(pFinish));
		}

		private IEnumerator ChangeObjects(PlayFieldChangeSequence pChangeSequence, Action pFinish)
		{
			// Polls each frame until no other replay or boost preview holds the Lock, then takes
			// it for the duration of this sequence.
			while (this.Lock > 0)
				yield return null;

			this.Lock++;

			// Within each change, the steps run in a fixed order and each step is awaited before
			// the next. Animations run first so mLastAnimation is set before DestroyObjects reads
			// it. AddedObjects calls SetShiftStart on the change before ShiftObjects reads
			// Shifted.
			foreach (PlayFieldChange iChange in pChangeSequence.FieldChanges)
			{
				if (iChange.Animations.Count > 0)
					yield return this.StartCoroutine(this.AnimateObjects(iChange));

				if (iChange.Incremented.Count > 0)
					yield return this.StartCoroutine(this.IncrementObjects(iChange));

				if (iChange.StateChanged.Count > 0)
					yield return this.StartCoroutine(this.StateChangeObjects(iChange));

				if (iChange.DirtyChanged.Count > 0)
					yield return this.StartCoroutine(this.DirtyChangeObjects(iChange));

				if (iChange.FrozenChanged.Count > 0)
					yield return this.StartCoroutine(this.FrozenChangeObjects(iChange));

				if (iChange.CellChanged.Count > 0)
					yield return this.StartCoroutine(this.CellChangeObjects(iChange));

				if (iChange.Destroyed.Count > 0)
					yield return this.StartCoroutine(this.DestroyObjects(iChange));

				if (iChange.CurveAdded.Count > 0)
					yield return this.StartCoroutine(this.CurveAddedObjects(iChange));

				if (iChange.Added.Count > 0)
					yield return this.StartCoroutine(this.AddedObjects(iChange));

				if (iChange.Shifted.Count > 0)
					yield return this.StartCoroutine(this.ShiftObjects(iChange));
			}

			// Releasing the Lock, clearing mLastAnimation and resetting the action time keep the
			// next sequence's destruction from staggering. They also make the idle hint count from
			// the end of playback.
			this.Lock--;
			this.mLastAnimation = null;
			this.mLastActionTime = Time.time;

			if (pFinish != null)
				pFinish();
		}

		private IEnumerator WinCollectObjects(Action pFinish)
		{
			while (this.Lock > 0)
				yield return null;

			this.Lock++;

			GameObject lAnimation = this.Pool.Create("level_complete");
			// Release is scheduled up front, so the effect returns to the pool 2 seconds after
			// creation whether or not the collect sweep is finished.
			this.Pool.Release(lAnimation, 2f);
			lAnimation.transform.SetParent(this.mEffectsParent, false);
			lAnimation.transform.Reset();
			lAnimation.transform.localPosition = new Vector3(6.5f, -7f);

			Transform lAnchor = lAnimation.transform.Find("anchor");
			// The "anchor" child of the effect is the point every remaining object flies to.
			Tween lTween = this.WinCollect(lAnchor);

			yield return lTween.WaitForCompletion();

			this.Lock--;

			if (pFinish != null)
				pFinish();
		}

		/// <summary>
		/// Mirrors every object in the matrix with a pooled view and copies its alive, sorting,
		/// increment, frozen, state and dirty values straight from the model.
		/// </summary>
		private void InitializeObjects()
		{
			this.mObjects = new Dictionary<PlayObject, LevelObjectView>();

			foreach (PlayObject levelObject in this.Field.Matrix.Objects)
			{
				GameObject levelObjectView = this.CreateLevelObjectView(levelObject, levelObject.Position);
				LevelObjectView objectView = levelObjectView.GetComponent<LevelObjectView>();
				objectView.Create(levelObject);
				objectView.UpdateAlive(true);
				objectView.UpdateSorting(levelObject.Position);
				objectView.UpdateIncrement(levelObject.Increment);
				objectView.UpdateFrozen(levelObject.IsFrozen);
				objectView.SetState(levelObject.State);
				objectView.SetDirty(levelObject.IsDirty);

				// Registers the view and its input events; a PlayObject that is already registered
				// makes Dictionary.Add throw.
				this.AddObject(objectView);
			}
		}

		/// <summary>
		/// Cell views are added as components onto existing background children named "Cell [x,
		/// y]". Each such child must exist under "Back", otherwise Find returns null and reading
		/// gameObject throws.
		/// </summary>
		private void InitializeCells()
		{
			Transform background = this.mLevelField.Find("Back");

			this.mCells = new Dictionary<PlayFieldCell, LevelCellView>();

			foreach (PlayFieldCell fieldCell in this.Field.Matrix.Cells)
			{
				string fieldCellName = string.Format("Cell [{0}, {1}]", fieldCell.Position.x, fieldCell.Position.y);
				GameObject backgroundCell = background.Find(fieldCellName).gameObject;
				LevelCellView viewCell = backgroundCell.AddComponent<LevelCellView>();

				viewCell.Create(this.Pool, fieldCell);
				// The initial values are applied with false as the second argument, whereas
				// CellChangeObjects passes true for changes made during play.
				viewCell.UpdateIncrement(fieldCell.Increment, false);
				viewCell.UpdateDirty(fieldCell.IsDirtGenerator, false);

				this.mCells.Add(fieldCell, viewCell);
			}
		}

		/// <summary>
		/// Pooled instances carry leftovers from their previous use, such as a disabled collider
		/// from DestroyObject, the UI layer from MoveToInterface, zero scale, or running tweens.
		/// Everything is reset here before the view is placed at its cell.
		/// </summary>
		private GameObject CreateLevelObjectView(PlayObject pObject, Vector2i pPosition)
		{
			string prefabName = this.GetPrefabName(pObject.Type);
			GameObject gameObject = this.Pool.Create(prefabName);

			if (gameObject == null)
				throw new Exception("Not found view " + prefabName);

			gameObject.SetLayer(Core.UnityUtils.LayerDefault);
			gameObject.SetSortingLayer("Default");

			Collider2D collider = gameObject.GetComponent<Collider2D>();

			if (collider != null)
				collider.enabled = true;

			Transform gameObjectTransform = gameObject.transform;
			// Kills tweens left from the previous life before repositioning, so an old tween
			// cannot pull the object away from its new cell.
			gameObjectTransform.DOKill();
			gameObjectTransform.SetParent(this.mObjectsParent, false);
			gameObjectTransform.localPosition = ToLocal(pPosition);
			gameObjectTransform.localRotation = Quaternion.identity;
			gameObjectTransform.localScale = Vector3.one;


			return gameObject;
		}

		/// <summary>
		/// Used for objects that appear during play. Position, state and dirty flag come from the
		/// AddedData snapshot rather than the object, and the targets panel is notified. With pFade
		/// set, every sprite starts transparent and fades in over ShiftTime, optionally delayed.
		/// </summary>
		private LevelObjectView CreateLevelObjectView(PlayObject pObject, PlayFieldChange.AddedData pAddedData, Boolean pFade, Single pFadeDelay)
		{
			GameObject lGameObject = this.CreateLevelObjectView(pObject, pAddedData.Position);
			LevelObjectView lObjectView = lGameObject.GetComponent<LevelObjectView>();

			lObjectView.Create(pObject);
			lObjectView.UpdateAlive(true);
			lObjectView.UpdateSorting(pAddedData.Position);
			lObjectView.SetState(pAddedData.State);
			lObjectView.SetDirty(pAddedData.IsDirty);

			this.AddObject(lObjectView);

			if (this.TargetsPanel != null)
				this.TargetsPanel.OnAdded(pObject);

			if (pFade)
			{
				foreach (SpriteRenderer iRenderer in lGameObject.GetComponentsInChildren<SpriteRenderer>())
				{
					iRenderer.color = new Color(1, 1, 1, 0);

					Tweener lFadeTween = iRenderer.DOFade(1, ShiftTime);

					// The delay lets AddedObjects make objects that land lower appear first.
					if (pFadeDelay > 0)
						lFadeTween.SetDelay(pFadeDelay);
				}
			}

			return lObjectView;
		}

		/// <summary>
		/// Collection targets in collection levels share a per-level prefab, and MegaBoom has a
		/// fixed prefab. Every other type maps to its numeric enum value; for example, value 7
		/// gives "level_object_7". CacheObjects relies on this same mapping to count pooled
		/// instances.
		/// </summary>
		private string GetPrefabName(LevelElementType pType)
		{
			if (this.Field.Level.Type == LevelType.Collection && this.Field.Level.Targets.IsCollectionObject(pType))
				return String.Format("level_object_coll_{0}", this.Field.Level.Id);

			if (pType == LevelElementType.MegaBoom)
				return "super_boom";

			return String.Format("level_object_{0}", (Int32)pType);
		}

		private void AddObject(LevelObjectView pView)
		{
			pView.Select += this.OnLevelObjectSelect;

			if (pView is LevelMovableObjectView)
				((LevelMovableObjectView)pView).Drag += this.OnLevelObjectDrag;

			this.mObjects.Add(pView.Object, pView);
		}

		/// <summary>
		/// Unsubscribing matters because views go back to the pool and are re-added later; a stale
		/// subscription would fire the handlers twice.
		/// </summary>
		private void RemoveObject(LevelObjectView pView)
		{
			pView.Select -= this.OnLevelObjectSelect;

			if (pView is LevelMovableObjectView)
				((LevelMovableObjectView)pView).Drag -= this.OnLevelObjectDrag;

			this.mObjects.Remove(pView.Object);
		}

		/// <summary>
		/// A null object returns null silently, while a missing entry logs a warning and also
		/// returns null. Callers skip null results.
		/// </summary>
		private LevelObjectView GetObjectView(PlayObject pObject)
		{
			if (pObject == null)
				return null;

			LevelObjectView result = null;

			if (!this.mObjects.TryGetValue(pObject, out result))
				Core.Log.Warning(LogTag, "Missing object view");

			return result;
		}

		private LevelCellView GetCellView(PlayFieldCell pCell)
		{
			if (pCell == null)
				return null;

			LevelCellView result = null;

			if (!this.mCells.TryGetValue(pCell, out result))
				Core.Log.Warning(LogTag, "Missing cell view");

			return result;
		}

		/// <summary>
		/// Uses PlayOneShot on the camera's AudioSource, so overlapping effects do not cut each
		/// other off.
		/// </summary>
		private void PlayEffect(AudioClip pClip)
		{
			AudioSource audioSource = this.mCamera.GetComponent<AudioSource>();

			if (audioSource != null)
				audioSource.PlayOneShot(pClip);
		}

		#region Boosts

		/// <summary>
		/// The selection is cleared before mBoost is set, so the normal selection highlight is
		/// removed with its own type. The Lock taken here stays held until HideBoost. For a local
		/// boost, the first affected object is then preselected, highlighted as a boost.
		/// </summary>
		public void ShowBoost(PlayBoost pBoost)
		{
			this.SelectLevelObject(null);

			this.mBoost = pBoost;

			this.Lock++;

			if (!this.mBoost.IsGlobal)
			{
				IList<PlayObject> affecteds = this.mBoost.Affected;

				if (affecteds != null && affecteds.Count > 0)
					this.SelectLevelObject(affecteds[0]);
			}
		}

		/// <summary>
		/// The selection is cleared while mBoost is still set, so the boost highlights are removed
		/// with the boost type. Every ShowBoost needs exactly one HideBoost; otherwise Lock stays
		/// positive and later replays wait forever.
		/// </summary>
		public void HideBoost(Boolean pApply)
		{
			this.SelectLevelObject(null);

			this.mBoost = null;

			this.Lock--;
		}

		#endregion

		#region Hight Light

		public void HighlightObjects(IList<PlayObject> pObjects)
		{
			this.StartCoroutine(this.HighlightSelectCoroutine(pObjects));
		}

		/// <summary>
		/// Hints the given objects one after another, 0.1 seconds apart; this runs regardless of
		/// the Lock.
		/// </summary>
		private IEnumerator HighlightSelectCoroutine(IList<PlayObject> pObjects)
		{
			foreach (PlayObject iObject in pObjects)
			{
				LevelObjectView lView = this.GetObjectView(iObject);

				if (lView == null)
					continue;

				this.HintObject(lView, iObject.Position);

				yield return new WaitForSeconds(0.1f);
			}
		}

		private IEnumerator HighlightCoroutine()
		{
			// Starting the action time 5 seconds ahead delays the first hint to 10 seconds after
			// activation.
			this.mLastActionTime = Time.time + DelayRepeatHighlightTime;

			while (this.Alive)
			{
				float lDelayTime = 0f;

				// The wait is recomputed in a loop because taps, drags and replay ends move
				// mLastActionTime forward while this coroutine sleeps.
				while ((lDelayTime = this.mLastActionTime + DelayActionsHighlightTime - Time.time) > 0f)
					yield return new WaitForSeconds(lDelayTime);

				// While a replay or boost holds the Lock, this re-checks once a second instead of
				// hinting.
				if (this.Lock > 0)
				{
					yield return new WaitForSeconds(1f);
					continue;
				}

				if (this.Highlight != null)
					this.Highlight();

				this.mLastActionTime = Time.time + DelayRepeatHighlightTime;
			}
		}

		#endregion

		/// <summary>
		/// The per-position animation lists are flattened and played in order. Most cases await
		/// their effect, but the splinter and oven cases return at once, so the next animation or
		/// the destruction step starts immediately.
		/// </summary>
		private IEnumerator AnimateObjects(PlayFieldChange pChange)
		{
			IDictionary<Vector2i, IList<PlayFieldAnimation>> animations = pChange.Animations;

			foreach (PlayFieldAnimation iAnimation in animations.SelectMany(i => i.Value))
			{
				switch (iAnimation.Type)
				{
					case PlayFieldAnimation.AnimationType.Match5:
						yield return this.StartCoroutine(this.AnimateMatch5(iAnimation));
						break;
					case PlayFieldAnimation.AnimationType.Match4:
						yield return this.StartCoroutine(this.AnimateMatch4(iAnimation));
						break;
					case PlayFieldAnimation.AnimationType.MatchCross:
						this.Shake();
						this.AddEffect("match_cross", iAnimation.Position);
						yield return new WaitForSeconds(0.7f);
						break;
					case PlayFieldAnimation.AnimationType.MegaBoom:
						yield return this.StartCoroutine(this.AnimateMegaBoom(iAnimation));
						break;
					case PlayFieldAnimation.AnimationType.TurboSplinterHorizontal:
						this.PlayEffect(this.EffectsSounds.BoostSplinter);
						// Horizontal line effects are placed at column 3 of the animation's row
						// and vertical ones at row 3 of its column. The oven, cooker and primus
						// effects use the fixed cell (3, 3).
						this.AddEffect("boost_turbosplinter_hor", new Vector2i(3, iAnimation.Position.y));
						break;
					case PlayFieldAnimation.AnimationType.TurboSplinterVertical:
						this.PlayEffect(this.EffectsSounds.BoostSplinter);
						this.AddEffect("boost_turbosplinter_vert", new Vector2i(iAnimation.Position.x, 3));
						break;
					case PlayFieldAnimation.AnimationType.Oven:
						this.PlayEffect(this.EffectsSounds.BoostOven);
						this.AddEffect("boost_oven", new Vector2i(3, 3));
						break;
					case PlayFieldAnimation.AnimationType.SuperFruit:
						this.PlayEffect(this.EffectsSounds.BoostSuperFruit);
						yield return this.StartCoroutine(this.AnimateMatch4(iAnimation));
						break;
					case PlayFieldAnimation.AnimationType.Mixer:
						this.AddEffect("mixer", iAnimation.Position);
						yield return new WaitForSeconds(0.6f);
						break;
					case PlayFieldAnimation.AnimationType.BoostScoop:
						this.PlayEffect(this.EffectsSounds.BoostScoop);
						this.AddEffect("boost_scoop", iAnimation.Position);
						yield return new WaitForSeconds(0.8f);
						break;
					case PlayFieldAnimation.AnimationType.BoostSplinter:
						this.PlayEffect(this.EffectsSounds.BoostSplinter);
						this.AddEffect("boost_splinter", new Vector2i(3, iAnimation.Position.y));
						break;
					case PlayFieldAnimation.AnimationType.BoostCooker:
						this.PlayEffect(this.EffectsSounds.BoostCooker);
						this.AddEffect("boost_cooker", new Vector2i(3, 3));

						// Spreads increment particles over about one second: with four incremented
						// objects, each particle leaves 0.25 seconds after the previous one,
						// flying from cell (3, 3) to that object's cell.
						foreach (PlayObject iObject in pChange.Incremented.Keys)
						{
							yield return new WaitForSeconds(1f / pChange.Incremented.Count);

							this.MoveIncrement(ToLocal(new Vector2i(3, 3)), ToLocal(iObject.Position));
						}

						yield return new WaitForSeconds(0.5f);
						break;
					case PlayFieldAnimation.AnimationType.BoostBucket:
						this.PlayEffect(this.EffectsSounds.BoostBucket);
						this.AddEffect("boost_bucket", iAnimation.Position);
						yield return new WaitForSeconds(0.5f);
						break;
					case PlayFieldAnimation.AnimationType.BoostPrimus:
						this.PlayEffect(this.EffectsSounds.BoostPrimus);
						this.AddEffect("boost_primus", new Vector2i(3, 3));
						yield return new WaitForSeconds(0.8f);
						break;
				}

				// Recorded after each case, so when the loop ends it holds the last animation of
				// this change.
				this.mLastAnimation = iAnimation;
			}
		}

		/// <summary>
		/// Shakes the field, waits 0.5 seconds, then sends one particle to each "to" position. The
		/// extra second of waiting happens only when at least one particle was launched.
		/// </summary>
		private IEnumerator AnimateMatch5(PlayFieldAnimation pAnimation)
		{
			this.Shake();

			this.AddEffect("match_5", pAnimation.Position);

			yield return new WaitForSeconds(0.5f);

			// The "as" cast yields null when the entry is not a list of positions, which ends the
			// coroutine early.
			IList<Vector2i> lTargetPositions = pAnimation.Data != null ? pAnimation.Data["to"] as IList<Vector2i> : null;

			if (lTargetPositions == null)
				yield break;

			foreach (Vector2i iTargetPosition in lTargetPositions)
			{
				this.MoveParticle(ToLocal(pAnimation.Position), ToLocal(iTargetPosition), false);
			}

			if (lTargetPositions.Count > 0)
			{
				yield return new WaitForSeconds(1);
			}
		}

		private IEnumerator AnimateMatch4(PlayFieldAnimation pAnimation)
		{
			// Puts a glow on every object listed under "objects", then runs the shared Match4
			// shake and particles.
			IList<PlayObject> lObjects = Core.Serialization.Convert.ToList<PlayObject>(pAnimation.Data, "objects");

			if (lObjects != null)
			{
				foreach (PlayObject iObject in lObjects)
					this.AddEffect("glow", iObject.Position);
			}

			this.Match4(pAnimation);

			yield return new WaitForSeconds(0.3f);
		}

		/// <summary>
		/// Fires the bomb view's "Explode" animator trigger. The 0.3 second wait happens only when
		/// both the object and its view are found.
		/// </summary>
		private IEnumerator AnimateMegaBoom(PlayFieldAnimation pAnimation)
		{
			PlayObject lObject = pAnimation.Data["object"] as PlayObject;
			LevelObjectView lObjectView = this.GetObjectView(lObject);

			if (lObject != null && lObjectView != null)
			{
				lObjectView.GetComponentInChildren<Animator>().SetTrigger("Explode");
				this.Match4(pAnimation);

				yield return new WaitForSeconds(0.3f);
			}
		}

		private IEnumerator DestroyObjects(PlayFieldChange pChange)
		{
			// The three callbacks close over flags shared by every DestroyObject coroutine started
			// for this change. Each clears its flag after checking it, so each callback plays at
			// most one sound per change.
			Boolean lNeedEffect = false, lNeedCollect = false;

			Action lMatchNeeded = () =>
			{
				if (lNeedEffect)
					this.PlayEffect(this.EffectsSounds.GetMatch());

				lNeedEffect = false;
			};

			Action lMatchNotNeeded = () =>
			{
				if (lNeedEffect)
					this.PlayEffect(this.EffectsSounds.NotNeeded);

				lNeedEffect = false;
			};

			Action lCollect = () =>
			{
				if (lNeedCollect)
					this.PlayEffect(this.EffectsSounds.GetCollect());

				lNeedCollect = false;
			};

			// All destructions start in parallel and this step ends at once, so ChangeObjects
			// moves on while the objects are still animating out.
			foreach (var iDestroyed in pChange.Destroyed)
				this.StartCoroutine(this.DestroyObject(this.GetObjectView(iDestroyed.Key), iDestroyed.Value, lMatchNeeded, lMatchNotNeeded, lCollect));

			yield break;
		}

		private IEnumerator DestroyObject(LevelObjectView pView, CombinationType pCombinationType, Action pMatchNeeded, Action pMatchNotNeeded, Action pCollect)
		{
			// The collider is disabled first so a dying view can no longer be tapped or dragged.
			Collider2D lCollider = pView.GetComponent<Collider2D>();

			if (lCollider != null)
				lCollider.enabled = false;

			if (this.mLastAnimation != null && (this.mLastAnimation.Type == PlayFieldAnimation.AnimationType.BoostSplinter || this.mLastAnimation.Type == PlayFieldAnimation.AnimationType.TurboSplinterHorizontal))
			{
				// After a horizontal splinter, removal waits 0.3 seconds per column index; an
				// object in column 4 waits 1.2 seconds, producing a sweep from the left. The
				// vertical case sweeps by row.
				yield return new WaitForSeconds(0.3f * pView.Object.Position.x);
			}
			else if (this.mLastAnimation != null && this.mLastAnimation.Type == PlayFieldAnimation.AnimationType.TurboSplinterVertical)
			{
				yield return new WaitForSeconds(0.3f * pView.Object.Position.y);
			}

			// Objects counted toward a level target fly to the panel, and the rest shrink away in
			// place. Either way the view is destroyed at the end.
			if (this.IsNeedMoveToPanel(pView.Object, pCombinationType))
			{
				if (pMatchNeeded != null)
					pMatchNeeded();

				if (pView.Object is PlayObjectCat)
					this.PlayEffect(this.EffectsSounds.CatOut.Random());

				Transform lTarget = null;

				if (this.TargetsPanel != null)
				{
					GameObject lTargetObject = this.TargetsPanel.Content.GetTarget((Int32)pView.Object.Type);

					lTarget = lTargetObject != null ? lTargetObject.transform : null;
				}

				if (lTarget != null)
				{
					// The spin direction is random, and one full turn takes 1.2 to 6.2 seconds.
					// The spin loops indefinitely after a 0.3 second delay while the object flies.
					float lRandomRotate = (UnityEngine.Random.value > 0.5f) ? 360f : -360f;
					Vector3 lRotate = new Vector3(0f, 0f, lRandomRotate);
					float lDelay = 1.2f + UnityEngine.Random.value * 5f;

					pView.transform.DOLocalRotate(lRotate, lDelay, RotateMode.FastBeyond360).SetDelay(0.3f).SetLoops(-1);

					Tween lTween = this.MoveToInterface(pView, lTarget, 1);

					yield return lTween.WaitForCompletion();
				}

				// The panel is told of the collection even when no target icon was found and the
				// flight was skipped.
				if (this.TargetsPanel != null)
					this.TargetsPanel.OnCollect(pView.Object);

				if (pCollect != null)
					pCollect();
			}
			else
			{
				if (pMatchNotNeeded != null)
					pMatchNotNeeded();

				// DOKill(true) completes running tweens, such as a landing bounce, so scale and
				// position reach their end values before the shrink starts.
				pView.transform.DOKill(true);
				pView.UpdateAlive(false);

				// Objects removed as Mouse are lifted to the Overlay sorting layer for 0.3 seconds
				// before vanishing.
				if (pCombinationType == CombinationType.Mouse)
				{
					pView.gameObject.SetSortingLayer("Overlay");

					yield return new WaitForSeconds(0.3f);
				}

				if (pView.Object.Type != LevelElementType.MegaBoom)
				{
					// A random start of up to 0.2 seconds keeps pieces from vanishing in lockstep.
					// A MegaBoom skips the shrink and waits 0.8 seconds instead.
					float lDelay = UnityEngine.Random.value * 0.2f;
					Tweener lDestroyTween = pView.transform.DOScale(0, 0.3F).SetDelay(lDelay);

					yield return lDestroyTween.WaitForCompletion();
				}
				else
				{
					yield return new WaitForSeconds(0.8f);
				}
			}

			pView.Destroy();
		}

		/// <summary>
		/// Applies the new counts with no wait, so the next step follows in the same frame.
		/// </summary>
		private IEnumerator IncrementObjects(PlayFieldChange pChange)
		{
			foreach (KeyValuePair<PlayObject, Int32> iIncrement in pChange.Incremented)
			{
				LevelObjectView lObjectView = this.GetObjectView(iIncrement.Key);

				if (lObjectView == null)
					continue;

				lObjectView.UpdateIncrement(iIncrement.Value);
			}

			yield break;
		}

		private IEnumerator StateChangeObjects(PlayFieldChange pChange)
		{
			foreach (KeyValuePair<PlayObject, Int32> iState in pChange.StateChanged)
			{
				LevelObjectView lObjectView = this.GetObjectView(iState.Key);

				if (lObjectView == null)
					continue;

				lObjectView.UpdateState(iState.Value);

				if (iState.Key is PlayObjectCat)
					this.PlayEffect(this.EffectsSounds.CatUp.Random());
				else if (iState.Key is PlayObjectMilk)
					this.PlayEffect(iState.Value == 1 ? this.EffectsSounds.MilkShoot : this.EffectsSounds.MilkUp);
			}

			yield return new WaitForSeconds(0.1f);
		}

		private IEnumerator DirtyChangeObjects(PlayFieldChange pChange)
		{
			foreach (KeyValuePair<PlayObject, Boolean> iDirty in pChange.DirtyChanged)
			{
				LevelObjectView lObjectView = this.GetObjectView(iDirty.Key);

				if (lObjectView == null)
					continue;

				lObjectView.UpdateDirty(iDirty.Value);
			}

			// One shared pause for the whole batch, 0.5 seconds here and 0.2 seconds for frost,
			// gives the view updates time to show.
			yield return new WaitForSeconds(0.5f);
		}

		private IEnumerator FrozenChangeObjects(PlayFieldChange pChange)
		{
			foreach (KeyValuePair<PlayObject, Boolean> iFrozen in pChange.FrozenChanged)
			{
				LevelObjectView lObjectView = this.GetObjectView(iFrozen.Key);

				if (lObjectView == null)
					continue;

				lObjectView.UpdateFrozen(iFrozen.Value);
			}

			yield return new WaitForSeconds(0.2f);
		}

		private IEnumerator CellChangeObjects(PlayFieldChange pChange)
		{
			foreach (PlayFieldCell iCell in pChange.CellChanged)
			{
				LevelCellView lCellView = this.GetCellView(iCell);

				if (lCellView == null)
					continue;

				// Passes true, unlike the initial setup, and moves on without waiting.
				lCellView.UpdateIncrement(iCell.Increment, true);
				lCellView.UpdateDirty(iCell.IsDirtGenerator, true);
			}

			yield break;
		}

		private IEnumerator AddedObjects(PlayFieldChange pChange)
		{
			// Each added object is paired with its shift target; lMaxY is the largest target row.
			// Max would throw on an empty set, but this step only runs when Added is not empty.
			IDictionary<PlayObject, Vector2i> lShifts = pChange.Added.ToDictionary(i => i.Key, i => pChange.GetShiftTarget(i.Key));
			Int32 lMaxY = lShifts.Values.Max(i => i.y);

			foreach (var iCopy in pChange.Added)
			{
				Vector2i lShiftFrom = lShifts[iCopy.Key];

				// When shifts exist, an object whose spawn cell differs from its target is moved
				// above the field and the new start is recorded for ShiftObjects. For example,
				// with spawn y 0, target y 2 and lMaxY 4: y = 0 - (4 - 2 + 1) = -3.
				if (pChange.Shifted.Count > 0 && iCopy.Value.Position != lShiftFrom)
				{
					Vector2i lNewPosition = iCopy.Value.Position;
					lNewPosition.y -= lMaxY - lShiftFrom.y + 1;

					iCopy.Value.Position = lNewPosition;
					pChange.SetShiftStart(iCopy.Key, lNewPosition);
				}

				// The fade delay is (lMaxY - target.y) * ShiftTime; with the numbers above, that
				// is 2 * 0.12 = 0.24 s. Objects landing lowest fade in first. MegaBoom is not
				// faded.
				LevelObjectView lObjectView = this.CreateLevelObjectView(iCopy.Key, iCopy.Value, iCopy.Key.Type != LevelElementType.MegaBoom, (lMaxY - lShiftFrom.y) * ShiftTime);

				// With no falling to animate, new objects pop in from 0.2 scale with an elastic
				// ease instead.
				if (pChange.Shifted.Count == 0)
				{
					lObjectView.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
					lObjectView.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutElastic);
				}
			}

			yield break;
		}

		private IEnumerator CurveAddedObjects(PlayFieldChange pChange)
		{
			if (pChange.CurveAdded.Any(i => i.Key is PlayObjectMegaBoom))
				this.PlayEffect(this.EffectsSounds.AddMegaBoom);

			foreach (KeyValuePair<PlayObject, PlayFieldChange.CurveAddedData> iObject in pChange.CurveAdded)
			{
				LevelObjectView lObjectView = null;

				// A view that already exists is snapped to its destination; otherwise a faded-in
				// view is created. Each call below returns after a random 0–0.2 second stagger
				// while its tweens keep running.
				if (!this.mObjects.TryGetValue(iObject.Key, out lObjectView))
				{
					lObjectView = this.CreateLevelObjectView(iObject.Key, iObject.Value, true, 0);
				}
				else
				{
					lObjectView.transform.localPosition = ToLocal(iObject.Value.Position);
				}

				yield return this.StartCoroutine(this.CurveAddedObject(lObjectView, iObject.Value.From, iObject.Value.Position));
			}

			yield return new WaitForSeconds(0.2f);
		}

		/// <summary>
		/// Builds an arced entry for one object, with a scale pulse to 1.5 and back. A MegaBoom
		/// flies from the panel's moves text on the UI layer; everything else flies from pFrom on
		/// the Overlay sorting layer. Both paths end by snapping to pTo.
		/// </summary>
		private IEnumerator CurveAddedObject(LevelObjectView pObjectView, Vector2i pFrom, Vector2i pTo)
		{
			Transform lViewTransform = pObjectView.transform;
			Sequence lSequence = DOTween.Sequence().SetTarget(lViewTransform);

			TweenCallback lSortingLayerUIAction = () => pObjectView.gameObject.SetLayer(Core.UnityUtils.LayerUI);

			TweenCallback lResetLayerAction = () =>
			{
				pObjectView.gameObject.SetLayer(Core.UnityUtils.LayerDefault);
				lViewTransform.localPosition = ToLocal(pTo);
			};

			TweenCallback lSortingLayerOverlayAction = () => pObjectView.gameObject.SetSortingLayer("Overlay");

			TweenCallback lSortingLayerDefaultAction = () =>
			{
				pObjectView.gameObject.SetSortingLayer("Default");
				lViewTransform.localPosition = ToLocal(pTo);
				pObjectView.UpdateSorting(pTo);
			};

			// Waffle irons are pushed far back in sorting order and start after a 0.5 second
			// pause.
			if (pObjectView.Object is PlayObjectWaffleIron)
			{
				pObjectView.gameObject.SetSortingOrder(-100);
				lSequence.AppendInterval(0.5f);
			}

			if (pObjectView.Object is PlayObjectMegaBoom)
			{
				lSequence.AppendCallback(lSortingLayerUIAction);
				// The MegaBoom starts from world origin when there is no targets panel.
				lSequence.Append(this.PathObject(lViewTransform, this.TargetsPanel != null ? this.TargetsPanel.Content.MovesText.transform.position : Vector3.zero, lViewTransform.position, CurveAddTime).OnComplete(lResetLayerAction));
			}
			else
			{
				lSequence.AppendCallback(lSortingLayerOverlayAction);
				// pFrom is converted to world space through the parent because PathObject works in
				// world positions.
				lSequence.Append(this.PathObject(lViewTransform, lViewTransform.parent.TransformPoint(ToLocal(pFrom)), lViewTransform.position, CurveAddTime).OnComplete(lSortingLayerDefaultAction));
			}

			lSequence.Join(lViewTransform.DOScale(1.5f, 0.375f).SetLoops(2, LoopType.Yoyo));
			// The landing bounce starts ShiftTime before the flight ends, so the squash meets the
			// arrival.
			this.DownObject(pObjectView, pTo).SetDelay(lSequence.Duration() - ShiftTime);

			yield return new WaitForSeconds(UnityEngine.Random.value * 0.2f);
		}

		private IEnumerator ShiftObjects(PlayFieldChange pChange)
		{
			Single lMaxShiftTime = 0;

			// Special case for the first change of a sequence made only of two shifts, one of them
			// a mixer, when the sequence contains a Mixer animation. The mixer slides onto its
			// partner's cell and both shrink away instead of falling normally.
			Boolean lNeedSpecialAnimation = pChange.IsOnlyShifted && pChange.Shifted.Count == 2 && pChange.Shifted.Keys.Any(i => i is PlayObjectMixer) && pChange.Sequence.HasAnimation(PlayFieldAnimation.AnimationType.Mixer) && pChange.Sequence.FieldChanges[0] == pChange;

			foreach (KeyValuePair<PlayObject, IList<Vector2i>> iShift in pChange.Shifted)
			{
				LevelObjectView lObjectView = this.GetObjectView(iShift.Key);

				if (lObjectView == null)
					continue;

				Transform lTransform = lObjectView.transform;
				Single lShiftTime = 0;

				// Objects may still be mid-tween from a curve add or a landing, so tweens are
				// killed and layers reset before the new movement starts.
				lTransform.DOKill();
				lObjectView.gameObject.SetLayer(Core.UnityUtils.LayerDefault);
				lObjectView.gameObject.SetSortingLayer("Default");

				if (lNeedSpecialAnimation)
				{
					if (iShift.Key is PlayObjectMixer)
					{
						lObjectView.gameObject.SetSortingLayer("Overlay");
						this.ShiftObject(lObjectView, iShift.Value[1], ShiftTime);
					}

					lShiftTime = ShiftTime;

					lTransform.DOScale(Vector3.zero, 0.2f).SetDelay(ShiftTime);
				}
				else
				{
					// The horizontal squash during the fall is undone by the first step of
					// DownObject.
					lTransform.localScale = new Vector3(0.8f, 1, 1);

					Sequence lShiftSequence = this.ShiftObject(lObjectView, iShift.Value);
					lShiftTime = lShiftSequence.Duration();

					this.DownObject(lObjectView, iShift.Value[iShift.Value.Count - 1]).SetDelay(lShiftSequence.Duration() - ShiftTime);
				}

				lMaxShiftTime = Mathf.Max(lMaxShiftTime, lShiftTime);
			}

			// Waits for the longest single movement so the next change starts only after every
			// object has landed.
			yield return new WaitForSeconds(lMaxShiftTime);
		}

		#region Caching

		/// <summary>
		/// Pre-creates the pooled instances the sequence will need, spread over frames, so spawning
		/// during playback can reuse them. The first yield defers this work by one frame.
		/// </summary>
		private IEnumerator CacheObjects(PlayFieldChangeSequence pChangeSequence)
		{
			yield return null;

			IDictionary<LevelElementType, Int32> lNeeded = new Dictionary<LevelElementType, Int32>().AsDefaultable();
			IDictionary<LevelElementType, Int32> lNeededTemp = new Dictionary<LevelElementType, Int32>().AsDefaultable();
			List<GameObject> lObjects = new List<GameObject>();

			foreach (PlayFieldChange iChange in pChangeSequence.FieldChanges)
			{
				// Per change, the net new instances of each type are counted: additions minus
				// destructions, never below zero. These counts are then summed over all changes.
				// For example, adding 3 and destroying 5 of one type counts 0; a later change
				// adding 2 raises the total to 2.
				foreach (KeyValuePair<PlayObject, PlayFieldChange.CurveAddedData> iAdded in iChange.CurveAdded)
				{
					lNeededTemp[iAdded.Key.Type]++;
				}

				foreach (KeyValuePair<PlayObject, PlayFieldChange.AddedData> iAdded in iChange.Added)
				{
					lNeededTemp[iAdded.Key.Type]++;
				}

				foreach (KeyValuePair<PlayObject, CombinationType> iDestroyed in iChange.Destroyed)
				{
					if (lNeededTemp[iDestroyed.Key.Type] > 0)
						lNeededTemp[iDestroyed.Key.Type]--;
				}

				foreach (KeyValuePair<LevelElementType, Int32> iTemp in lNeededTemp)
				{
					lNeeded[iTemp.Key] += iTemp.Value;
				}

				lNeededTemp.Clear();
			}

			foreach (KeyValuePair<LevelElementType, Int32> iNeeded in lNeeded)
			{
				String lPrefabName = this.GetPrefabName(iNeeded.Key);
				// Only the shortfall beyond what the pool already holds is created; with 2 needed
				// and 1 pooled, one instance is made.
				Int32 lCount = iNeeded.Value - this.Pool.GetPooledCount(lPrefabName);

				while (lCount > 0)
				{
					GameObject lObject = this.Pool.Create(lPrefabName);

					// A prefab the pool cannot create ends pre-warming for that type.
					if (lObject == null)
						break;

					lObject.SetActive(false);
					lObject.transform.SetParent(this.mObjectsParent, false);
					lObject.transform.Reset();

					lObjects.Add(lObject);

					lCount--;

					yield return null;
				}

				// Each type's batch is parked inactive under Objects and released back to the pool
				// before the next type is processed.
				if (lObjects.Count > 0)
				{
					foreach (GameObject iObject in lObjects)
						this.Pool.Release(iObject);

					lObjects.Clear();
				}
			}
		}

		#endregion

		#region Animators

		/// <summary>
		/// Changed and Mouse removals never fly to the panel, and neither do eggs below their
		/// maximum state or dirty objects. Everything else flies only if the level targets need its
		/// type.
		/// </summary>
		private Boolean IsNeedMoveToPanel(PlayObject pObject, CombinationType pCombinationType)
		{
			if (pCombinationType == CombinationType.Changed || pCombinationType == CombinationType.Mouse)
				return false;

			if (pObject is PlayObjectEgg && pObject.State != pObject.MaxState)
				return false;

			if (pObject.IsDirty)
				return false;

			return Field.Level.Targets.IsNeedObject(pObject.Type);
		}

		private Tween ShiftObject(LevelObjectView pView, Vector2i pPosition, Single pTime)
		{
			// Sorting is updated on arrival so the draw order matches the final row.
			return pView.transform.DOLocalMove(ToLocal(pPosition), pTime).OnComplete(() => pView.UpdateSorting(pPosition));
		}

		/// <summary>
		/// Index 0 is skipped because it is the start cell, where the view already is. Each segment
		/// takes ShiftTime ±0.02 s times the distance covered; falling 3 cells in one segment takes
		/// about 0.36 s.
		/// </summary>
		private Sequence ShiftObject(LevelObjectView pView, IList<Vector2i> pPositions)
		{
			Sequence lSequence = DOTween.Sequence().SetTarget(pView.transform);

			for (Int32 i = 1; i < pPositions.Count; i++)
			{
				Vector2i iPosition = pPositions[i];
				Single lShiftTime = ShiftTime + (UnityEngine.Random.value - 0.5f) * 0.04f;

				lShiftTime *= Vector2i.Distance(pPositions[i - 1], iPosition);

				lSequence.Append(this.ShiftObject(pView, iPosition, lShiftTime));
			}

			return lSequence;
		}

		/// <summary>
		/// Pops the view to 1.2, flies it along an arc for 1–1.3 seconds while shrinking to 0.8,
		/// then shrinks it to nothing. pTimeScale divides every duration, so the 1.6 used by the
		/// win sweep plays faster.
		/// </summary>
		private Tween MoveToInterface(LevelObjectView pView, Transform pTarget, Single pTimeScale)
		{
			Transform lViewTransform = pView.transform;
			Sequence lSequence = DOTween.Sequence().SetTarget(lViewTransform);

			lSequence.Append(lViewTransform.DOScale(1.2f, 0.3f / pTimeScale));
			// These sorting changes run immediately when the tween is built, not when the sequence
			// reaches them.
			pView.gameObject.SetSortingLayer("Overlay");
			pView.gameObject.SetSortingOrder(-20);
			lSequence.Append(this.PathObject(lViewTransform, lViewTransform.position, pTarget.position, (1 + UnityEngine.Random.value * 0.3f) / pTimeScale));
			// The switch to the UI layer happens when the joined shrink finishes, 0.5 seconds into
			// the flight at scale 1.
			lSequence.Join(lViewTransform.DOScale(0.8f, 0.5f / pTimeScale).OnComplete(() =>
			{
				pView.gameObject.SetLayer(Core.UnityUtils.LayerUI);
				pView.gameObject.SetSortingLayer("Default");
				pView.gameObject.SetSortingOrder(20);
			}));
			lSequence.Append(lViewTransform.DOScale(0f, 0.2f / pTimeScale));

			return lSequence;
		}

		/// <summary>
		/// Restores full scale over ShiftTime, then squashes to 0.8 height while dipping 0.1 below
		/// the cell and rebounds. Callers delay it so the squash meets the landing.
		/// </summary>
		private Tween DownObject(LevelObjectView pView, Vector2i pPosition)
		{
			Transform lViewTransform = pView.transform;
			Sequence lSequence = DOTween.Sequence().SetTarget(lViewTransform);
			Vector3 lPosition = ToLocal(pPosition);

			lSequence.Append(lViewTransform.DOScale(1f, ShiftTime));
			lSequence.Append(lViewTransform.DOScaleY(0.8f, 0.15f));
			lSequence.Join(lViewTransform.DOLocalMoveY(lPosition.y - 0.1f, 0.15f));
			lSequence.Append(lViewTransform.DOScaleY(1f, 0.15f));
			lSequence.Join(lViewTransform.DOLocalMoveY(lPosition.y, 0.15f));

			return lSequence;
		}

		/// <summary>
		/// A squash-and-stretch hop lasting 0.65 seconds that always ends exactly at the cell's
		/// position.
		/// </summary>
		private Tween HintObject(LevelObjectView pView, Vector2i pPosition)
		{
			Transform lViewTransform = pView.transform;
			Vector3 lPosition = ToLocal(pPosition);
			Sequence lSequence = DOTween.Sequence().SetTarget(lViewTransform);

			lSequence.Append(lViewTransform.DOScale(new Vector3(1.05f, 0.9f, 1f), 0.1f));
			lSequence.Append(lViewTransform.DOScale(new Vector3(0.85f, 1.3f, 1f), 0.15f));
			lSequence.Join(lViewTransform.DOLocalMoveY(lPosition.y + 0.15f, 0.15f));
			lSequence.Append(lViewTransform.DOScale(new Vector3(1.15f, 0.8f, 1f), 0.2f));
			lSequence.Join(lViewTransform.DOLocalMoveY(lPosition.y - 0.1f, 0.2f));
			lSequence.Append(lViewTransform.DOScale(1f, 0.2f));
			lSequence.Join(lViewTransform.DOLocalMove(lPosition, 0.2f));

			return lSequence;
		}

		/// <summary>
		/// Catmull-Rom path through a midpoint raised 2 units above the higher endpoint, capped at
		/// world y 5. From y -3 to y 1, the middle y is min(3, 5) = 3.
		/// </summary>
		private Tween PathObject(Transform pTransform, Vector3 pFrom, Vector3 pTo, Single pTime)
		{
			Vector3 lMiddle = (pFrom + pTo) / 2;

			lMiddle.y = Mathf.Min(Mathf.Max(pFrom.y, pTo.y) + 2, 5);

			// The jump to pFrom happens when this method is called, even if the returned tween is
			// queued behind other steps.
			pTransform.position = pFrom;

			return pTransform.DOPath(new[] { lMiddle, pTo }, pTime, PathType.CatmullRom, PathMode.Full3D);
		}

		/// <summary>
		/// Objects are swept column by column: every object in column x starts at x * ShiftTime.
		/// Each view is unregistered first so no further lookups or input reach it.
		/// </summary>
		private Tween WinCollect(Transform pAnchor)
		{
			Sequence lSequence = DOTween.Sequence();

			for (Int32 x = 0; x < Field.Matrix.Size.x; x++)
			{
				for (Int32 y = 0; y < Field.Matrix.Size.y; y++)
				{
					PlayObject iObject = Field.Matrix[x, y];

					if (iObject == null)
						continue;

					LevelObjectView lView = this.GetObjectView(iObject);

					if (lView == null)
						continue;

					this.RemoveObject(lView);

					Tween lTween = this.MoveToInterface(lView, pAnchor, 1.6F);

					lSequence.Insert(x * ShiftTime, lTween);
					// Duration is read right after each insert, so a view's destroy delay covers
					// every tween inserted so far, including its own.
					lView.Destroy(lSequence.Duration());
				}
			}

			return lSequence;
		}

		#endregion

		#region Other

		/// <summary>
		/// Resolves the selected model objects to views, skipping any without a view.
		/// </summary>
		private IEnumerable<LevelObjectView> Selected
		{
			get
			{
				if (this.mSelected == null)
					yield break;

				foreach (PlayObject iObject in this.mSelected)
				{
					LevelObjectView lLevelObjectView;

					if (!this.mObjects.TryGetValue(iObject, out lLevelObjectView))
						continue;

					yield return lLevelObjectView;
				}
			}
		}

		private IList<PlayObject> mSelected;

		/// <summary>
		/// In boost mode, the boost is moved to the tapped cell and kept there only if it then
		/// reports affected objects; otherwise it returns to its old position. That path returns
		/// before the Lock check, because the boost itself holds the Lock.
		/// </summary>
		private void OnLevelObjectSelect(PlayObject pObject)
		{
			if (!this.GameStarted)
				return;

			if (this.mBoost != null)
			{
				if (!this.mBoost.IsGlobal)
				{
					Vector2i lOldPosition = this.mBoost.Position;

					this.mBoost.ChangePosition(pObject.Position);

					if (this.mBoost.Affected != null)
						this.SelectLevelObject(pObject);
					else
						this.mBoost.ChangePosition(lOldPosition);
				}

				return;
			}

			if (this.Lock > 0)
				return;

			// Tapping a non-selectable object counts as tapping nothing, which clears any
			// selection.
			if (pObject != null && !pObject.IsSelectable)
				pObject = null;

			// Even a deselecting tap counts as an action and postpones the idle hint.
			this.mLastActionTime = Time.time;

			// The first tap selects. A second tap on a different object raises Swap, and any
			// second tap clears the selection; tapping the same object again just deselects it.
			if (this.SelectObject != null)
			{
				if (!ReferenceEquals(this.SelectObject, pObject) && pObject != null && this.Swap != null)
					this.Swap(this.SelectObject, pObject);

				this.SelectLevelObject(null);
			}
			else
			{
				this.SelectLevelObject(pObject);
			}
		}

		/// <summary>
		/// A drag cancels any tap selection and raises Swap only when both ends are selectable
		/// objects.
		/// </summary>
		private void OnLevelObjectDrag(PlayObject pFirst, PlayObject pSecond)
		{
			if (!this.GameStarted)
				return;

			if (this.mBoost != null || this.Lock > 0)
				return;

			if (this.SelectObject != null)
				this.SelectLevelObject(null);

			if (pFirst != null && !pFirst.IsSelectable)
				pFirst = null;

			if (pSecond != null && !pSecond.IsSelectable)
				pSecond = null;

			if (pFirst == null || pSecond == null)
				return;

			this.mLastActionTime = Time.time;

			if (this.Swap != null)
				this.Swap(pFirst, pSecond);
		}

		private void SelectLevelObject(PlayObject pObject)
		{
			// The highlight type depends on mBoost, so highlights are removed with the same type
			// they were applied with; this is why ShowBoost and HideBoost order their steps around
			// it.
			LevelObjectSelectType lType = this.mBoost != null ? LevelObjectSelectType.Boost : LevelObjectSelectType.Selected;

			foreach (LevelObjectView iView in this.Selected)
				iView.UpdateSelect(lType, false);

			if (pObject != null && (pObject.IsSelectable || lType == LevelObjectSelectType.Boost))
			{
				this.SelectObject = pObject;
				// In boost mode, the whole affected list is highlighted, and non-selectable
				// objects are allowed.
				this.mSelected = this.mBoost != null ? this.mBoost.Affected : new[] { pObject };

				foreach (LevelObjectView iView in this.Selected)
					iView.UpdateSelect(lType, true);
			}
			else
			{
				this.SelectObject = null;
				this.mSelected = null;
			}
		}

		/// <summary>
		/// A normal particle travels for 0.7 seconds, leaves a glow on arrival and trails a line; a
		/// MegaBoom particle travels for 0.3 seconds. Both then expand to scale 3 while fading over
		/// 0.6 seconds and go back to the pool after the full sequence, for example 1.3 s.
		/// </summary>
		private void MoveParticle(Vector3 pFrom, Vector3 pTo, Boolean pMegaBoom)
		{
			Single lTime = pMegaBoom ? 0.3f : 0.7f;
			Transform lParticle = this.Pool.Create("particle").transform;
			SpriteRenderer lSprite = lParticle.GetComponent<SpriteRenderer>();

			lParticle.DOKill();
			lSprite.DOKill();

			lParticle.SetParent(this.mEffectsParent, false);
			lParticle.localPosition = pFrom;
			lParticle.localScale = new Vector3(0.2f, 0.2f, 0.2f);
			lSprite.color = Color.white;

			Sequence lSequence = DOTween.Sequence();
			lSequence.Append(lParticle.DOLocalMove(pTo, lTime));
			lSequence.Join(lParticle.DOScale(1, lTime).OnComplete(() =>
			{
				if (!pMegaBoom)
					this.AddEffect("glow", pTo);
			}));
			lSequence.Append(lParticle.DOScale(3, 0.6f));
			lSequence.Join(lSprite.DOFade(0.1f, 0.6F));

			if (!pMegaBoom)
			{
				Transform lLine = Pool.Create("trace_line").transform;

				lLine.SetParent(lParticle, false);

				Pool.Release(lLine.gameObject, lSequence.Duration());
			}

			Pool.Release(lParticle.gameObject, lSequence.Duration());
		}

		private void MoveIncrement(Vector3 pFrom, Vector3 pTo)
		{
			Single lTime = 1 + UnityEngine.Random.value * 0.3f;
			Transform lParticle = this.Pool.Create("particle").transform;
			SpriteRenderer lSprite = lParticle.GetComponent<SpriteRenderer>();

			lParticle.DOKill();
			lSprite.DOKill();

			lParticle.SetParent(this.mEffectsParent, false);
			// Starts slightly offset and fully transparent, then arcs for 1–1.3 seconds with a
			// scale pulse while fading in over 0.4 seconds.
			lParticle.localPosition = pFrom + new Vector3(0.2f, -0.2f);
			lParticle.localScale = new Vector3(0.2f, 0.2f, 0.2f);
			lSprite.color = new Color(1, 1, 1, 0);

			Sequence lSequence = DOTween.Sequence();

			// The target is converted to world space because PathObject works in world positions.
			lSequence.Append(this.PathObject(lParticle, lParticle.position, lParticle.parent.TransformPoint(pTo), lTime));
			lSequence.Join(lParticle.DOScale(1.5f, lTime / 2).SetLoops(2, LoopType.Yoyo));
			lSequence.Join(lSprite.DOFade(1, 0.4F));
			lSequence.Append(lParticle.DOScale(3, 0.6f));
			lSequence.Join(lSprite.DOFade(0.1f, 0.6F));

			Pool.Release(lParticle.gameObject, lSequence.Duration());
		}

		/// <summary>
		/// Shakes the field, shows the effect and sends fast MegaBoom-style particles to each "to"
		/// position without waiting.
		/// </summary>
		private void Match4(PlayFieldAnimation pAnimation)
		{
			this.Shake();

			this.AddEffect("match_4", pAnimation.Position);

			IList<Vector2i> lTargetPositions = pAnimation.Data != null ? pAnimation.Data["to"] as IList<Vector2i> : null;

			if (lTargetPositions != null)
			{
				foreach (Vector2i iTargetPosition in lTargetPositions)
				{
					this.MoveParticle(ToLocal(pAnimation.Position), ToLocal(iTargetPosition), true);
				}
			}
		}

		private void Shake()
		{
			this.PlayEffect(this.EffectsSounds.GetBoom());

			// Shakes the whole field root for 0.6 seconds with strength 0.2, vibrato 30 and
			// randomness 180, after playing the next Boom clip.
			this.mLevelField.DOShakePosition(0.6F, 0.2f, 30, 180f);
		}

		public GameObject AddEffect(String pName, Vector2i pPosition)
		{
			return this.AddEffect(pName, ToLocal(pPosition));
		}

		/// <summary>
		/// Returns null, leaving nothing placed, when the pool cannot create the named effect.
		/// </summary>
		public GameObject AddEffect(String pName, Vector3 pPosition)
		{
			GameObject lEffect = this.Pool.Create(pName);

			if (lEffect != null)
			{
				lEffect.transform.SetParent(this.mEffectsParent, false);
				lEffect.transform.localPosition = pPosition;
			}

			return lEffect;
		}

		private Sprite GetBackSprite()
		{
			if (this.Field.Level.FairLevel != null)
			{
				// Fair ids are 1-based: id 1 picks index 0. An id out of range or an empty slot
				// falls through to the collection or normal background.
				var lFairId = this.Field.Level.FairLevel.Fair.Id - 1;

				if (this.BackSpriteFairs != null && lFairId >= 0 && lFairId < this.BackSpriteFairs.Length && this.BackSpriteFairs[lFairId] != null)
					return this.BackSpriteFairs[lFairId];
			}

			if (this.Field.Level.Type == LevelType.Collection)
				return this.BackSpriteCollection;

			return this.BackSpriteNormal;
		}

		/// <summary>
		/// Rows grow downward on screen, so y is negated: cell (2, 3) becomes local (2, -3).
		/// </summary>
		private static Vector3 ToLocal(Vector2i pPosition)
		{
			return new Vector3(pPosition.x, -pPosition.y);
		}

		#endregion
	}
}
