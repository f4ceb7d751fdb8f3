/*
 * Holds the live board for a level: a matrix of cells and play objects built from the Level
 * description, plus statistics and a CombinationFinder that reads the same matrix. Each entry
 * point (swap, boost, start, mega boom) builds a PlayFieldChangeSequence and hands it to Apply.
 * Apply loops over spreading dirt, destroying combinations, refilling and dropping objects, and
 * finding new combinations, and it reshuffles the board when no move is left. Objects are changed
 * in place and the matching changes are recorded, so every matrix write must happen before the
 * finder is queried again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Core;
using CyvoVia.Core.Math;
using CyvoVia.Gourmania.Model.Play.Combinations;
using CyvoVia.Gourmania.Model.Play.Boosts;
using CyvoVia.Gourmania.Model.Play.Objects;
using CyvoVia.Gourmania.Model.Static.Levels;
using CyvoVia.Gourmania.Model.Static.Levels.Elements;
using CyvoVia.Gourmania.Model.Static.Tutorials;

namespace CyvoVia.Gourmania.Model.Play.Field
{
	public sealed class PlayField
	{
		internal const string LogTag = "PlayField";

		private readonly Level mLevel;
		/// <summary>
		/// Shared with mCombinationFinder, so any write here is seen by the next Find or
		/// IsExistCandidate call.
		/// </summary>
		private readonly PlayFieldMatrix mMatrix;
		private readonly PlayFieldStatistics mStatistics;

		private readonly CombinationFinder mCombinationFinder;

		/// <summary>
		/// The matrix must exist before the finder is built over it, and InitializeObjects needs
		/// the finder to reject starting combinations, so this order is required.
		/// </summary>
		internal PlayField(Level pLevel)
		{
			mLevel = pLevel;
			mMatrix = new PlayFieldMatrix(mLevel.Size);

			mCombinationFinder = new CombinationFinder(mMatrix);

			InitializeObjects();

			mStatistics = new PlayFieldStatistics(mLevel);
		}

		public Level Level
		{
			get { return mLevel; }
		}

		public PlayFieldMatrix Matrix
		{
			get { return mMatrix; }
		}

		public PlayFieldStatistics Statistics
		{
			get { return mStatistics; }
		}

		#region public method

		/// <summary>
		/// Swaps two adjacent objects. If that forms at least one combination, it runs the cascade
		/// and counts a move; otherwise it swaps them back. Non-adjacent objects give an empty
		/// sequence.
		/// </summary>
		internal PlayFieldChangeSequence ApplySwap(PlayObject pFirst, PlayObject pSecond)
		{
			PlayFieldChangeSequence lChangeSequence = new PlayFieldChangeSequence();

			PlayFieldChange lSwapChange = Swap(pFirst, pSecond);
			if (lSwapChange != null)
			{
				lChangeSequence.Add(lSwapChange);

				// Both orders are tried, so either object may define the pair combination.
				Combination lEqualsCombination = pFirst.GetCombination(pSecond) ?? pSecond.GetCombination(pFirst);

				List<Combination> lCombinations = new List<Combination>();
				if (lEqualsCombination != null)
				{
					lCombinations.Add(lEqualsCombination);
				}

				// A pair combination led by a mixer suppresses the normal line search, so only the
				// mixer's combination is applied.
				if (lEqualsCombination == null || !(lEqualsCombination.MainObject is PlayObjectMixer))
				{
					lCombinations.AddRange(mCombinationFinder.Find(pFirst, pSecond));
				}

				if (lCombinations != null && lCombinations.Count > 0)
				{
					// Both flags false means the first pass resets increments, the mouse is
					// updated, and cell increments are applied at the end.
					Apply(lCombinations, lChangeSequence, false, false);
					lChangeSequence.IsMove = true;

					Statistics.OnMove();
				}
				else
				{
					// Swapping the same pair again undoes the first swap, so the sequence records
					// the move and its return.
					lChangeSequence.Add(Swap(pFirst, pSecond));
				}
			}

			return lChangeSequence;
		}

		/// <summary>
		/// Replaces as many random objects as there are moves left with element 99901. The
		/// originals are destroyed as Changed, so they are never collected. All the new objects'
		/// combinations then run through one cascade, without counting a move.
		/// </summary>
		internal PlayFieldChangeSequence ApplyMegaBoom()
		{
			PlayFieldChangeSequence lSequence = new PlayFieldChangeSequence();

			PlayFieldChange lChange = new PlayFieldChange();

			// With 5 moves left, this asks the matrix for 5 objects.
			List<PlayObject> lObjects = Matrix.GetRandomObjectsToGenerate(Statistics.MovesLeft, null).ToList();
			List<Combination> lCombinations = new List<Combination>();
			foreach (PlayObject lObject in lObjects)
			{
				lChange.Destroy(lObject, CombinationType.Changed);
				lObject.IsDestroyed = true;

				LevelElement lElement = LevelElements.GetElement(99901);
				PlayObject lBoostObject = CreateObject(lElement, lObject.Position);
				Matrix[lBoostObject.Position] = lBoostObject;

				lChange.CurveAdd(lBoostObject, Vector2i.Zero, lBoostObject.Position);

				Combination lCombination = lBoostObject.GetCombination(null);
				// The replaced originals are already destroyed and gone from the matrix, so they
				// are dropped from each combination.
				lCombination.Objects = lCombination.Objects.Where(i => !lObjects.Contains(i)).ToList();
				lCombinations.Add(lCombination);
			}
			lSequence.Add(lChange);

			Apply(lCombinations, lSequence, false, false);

			return lSequence;
		}

		/// <summary>
		/// Applies a boost's own combination with no partner. Because pItem is true, the first pass
		/// keeps increments, the mouse is not updated, cell increments are skipped and no move is
		/// counted. A null combination gives an empty sequence.
		/// </summary>
		internal PlayFieldChangeSequence ApplyBoost(PlayBoost pBoost)
		{
			PlayFieldChangeSequence lChangeSequence = new PlayFieldChangeSequence();

			Combination lCombination = pBoost.GetCombination(null);
			if (lCombination != null)
			{
				List<Combination> lCombinations = new List<Combination>();
				if (lCombination != null)
				{
					lCombinations.Add(lCombination);
				}

				Apply(lCombinations, lChangeSequence, true, false);
			}

			return lChangeSequence;
		}

		/// <summary>
		/// Passes no combinations. pStart forces at least one pass, which refills, drops, resolves
		/// matches and mixes if needed before play begins.
		/// </summary>
		internal PlayFieldChangeSequence ApplyStart()
		{
			PlayFieldChangeSequence lSequence = new PlayFieldChangeSequence();

			Apply(null, lSequence, false, true);

			return lSequence;
		}

		/// <summary>
		/// Each item id is handled on its own: 43 is only reported to statistics, 42 and 45 place
		/// one boost object, and 44 places three. Any other id throws, and a null list does
		/// nothing.
		/// </summary>
		internal void ApplyStartBoosts(IList<Static.Items.Item> pBoosts)
		{
			if (pBoosts == null)
			{
				return;
			}

			foreach (Static.Items.Item lItem in pBoosts)
			{
				switch (lItem.Id)
				{
					case 43:
						Statistics.OnBoost(lItem);
						break;

					case 42:
					case 45:
						GenerateBoost(lItem.Id, 1);
						break;

					case 44:
						GenerateBoost(lItem.Id, 3);
						break;

					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Returns the objects of one random candidate from the finder, or null when no candidate
		/// exists.
		/// </summary>
		internal IList<PlayObject> GetCandidate()
		{
			CombinationCandidate lCandidate = mCombinationFinder.GetRandomCandidate();
			if (lCandidate == null)
			{
				return null;
			}

			return lCandidate.Line;
		}

		#endregion

		#region apply methods

		/// <summary>
		/// pItem or pStart disables the first-pass increment reset and the mouse update. Each pass
		/// applies dirt, destroys the current combinations, refills and drops, then finds the next
		/// combinations. After the loop it applies cell effects and reports collected objects.
		/// </summary>
		private void Apply(IList<Combination> pCombinations, PlayFieldChangeSequence pChangeSequence, bool pItem, bool pStart)
		{
			bool lCanClearDestroyed = !pItem && !pStart;
			bool lCanEndDetect = !pItem && !pStart;

			// Forces the first pass at start, or when the sequence already holds changes such as
			// the swap.
			bool lHasCombinations = pStart || !pChangeSequence.IsEmpty;
			// If the sequence already swapped a mixer, the first pass skips DirtyInCells; every
			// later pass runs it.
			bool lCanDirty = !pChangeSequence.HasSwapped(LevelElementType.Mixer);

			if (pCombinations == null)
			{
				pCombinations = new List<Combination>();
			}

			// lCanEndDetect keeps the loop going for one extra pass after combinations run out.
			// For example, a swap forms a line: pass 1 destroys it and refills, and Find returns
			// nothing. Pass 2 then starts with an empty list, calls UpdateMouse and clears the
			// flag. It ends unless the refill or the mouse created new matches.
			while (pCombinations.Count > 0 || lHasCombinations || lCanEndDetect)
			{
				lHasCombinations = false;

				if (lCanDirty)
				{
					pChangeSequence.Add(DirtyInCells());
				}
				lCanDirty = true;

				DirtInCombinations(pCombinations, pChangeSequence);
				DestroyCombinations(pCombinations, pChangeSequence, lCanClearDestroyed);

				// The increment reset only applies to the first pass, the one holding the
				// combinations the caller supplied.
				lCanClearDestroyed = false;

				if (lCanEndDetect && pCombinations.Count == 0)
				{
					pChangeSequence.Add(UpdateMouse());

					lCanEndDetect = false;
				}


				// Alternates refilling from generator cells with dropping objects until neither
				// moves anything.
				PlayFieldChange lShiftChange = new PlayFieldChange();
				bool lAdded = true;
				while (lAdded)
				{
					lAdded = false;

					PlayFieldChange lAddChange = AddObjects();
					if (!lAddChange.IsEmpty)
					{
						// Only objects that were shifted keep the loop running; an AddObjects call
						// that adds nothing leaves lAdded false.
						if (lAddChange.Shifted.Count > 0)
						{
							lAdded = true;
						}

						lShiftChange.Merge(lAddChange);
					}


					// A straight fall is tried first. The diagonals are tried only when nothing
					// can fall straight, and each diagonal call moves one object, so straight
					// falls get priority again after every diagonal step.
					PlayFieldChange lShiftDownChange = ShiftDown(-Vector2i.Down);
					if (lShiftDownChange == null)
					{
						lShiftDownChange = ShiftDown(Vector2i.Left - Vector2i.Down);
						if (lShiftDownChange == null)
						{
							lShiftDownChange = ShiftDown(Vector2i.Right - Vector2i.Down);
						}
					}

					if (lShiftDownChange != null)
					{
						lAdded = true;
						lShiftChange.Merge(lShiftDownChange);
					}
				}
				pChangeSequence.Add(lShiftChange);

				// Combinations found anywhere on the board feed the next pass.
				pCombinations = mCombinationFinder.Find(null, null);
				if (pCombinations.Count == 0)
				{
					PlayFieldChange lMixerChange = null;

					// A mix happens only when there is neither a combination nor a candidate move.
					// The finder runs again afterwards because a mix can still leave combinations.
					if (!mCombinationFinder.IsExistCandidate())
					{
						lMixerChange = RandomMix();
					}

					if (lMixerChange != null)
					{
						pChangeSequence.Add(lMixerChange);

						pCombinations = mCombinationFinder.Find(null, null);
					}
				}
			}

			// Only plain moves apply cell increments when the cascade settles.
			if (!pItem && !pStart)
			{
				pChangeSequence.Add(IncrementInCells());
			}
			// Runs once more so objects that arrived during the cascade get the dirt state of
			// their cells.
			pChangeSequence.Add(DirtyInCells());
			// Must run last, because it reads every change already recorded in the sequence.
			CollectDestroyed(pChangeSequence);
		}

		private void CollectDestroyed(PlayFieldChangeSequence pSequence)
		{
			foreach (PlayFieldChange lChange in pSequence.FieldChanges)
			{
				foreach (KeyValuePair<PlayObject, CombinationType> lDestroyed in lChange.Destroyed)
				{
					if (IsNeedCollect(lDestroyed.Key, lDestroyed.Value))
					{
						Statistics.OnCollect(lDestroyed.Key);
					}
				}
			}
		}

		/// <summary>
		/// Changed and Mouse destructions never count, eggs count only at their max state, and
		/// dirty objects never count. Otherwise the level targets decide.
		/// </summary>
		private bool IsNeedCollect(PlayObject pObject, CombinationType pCombinationType)
		{
			if (pCombinationType == CombinationType.Changed || pCombinationType == CombinationType.Mouse)
			{
				return false;
			}


			if (pObject is PlayObjectEgg && pObject.State != pObject.MaxState)
			{
				return false;
			}

			if (pObject.IsDirty)
			{
				return false;
			}

			return Level.Targets.IsNeedObject(pObject.Type);
		}

		/// <summary>
		/// A null element returns null, and an unknown type throws. The object is not placed in the
		/// matrix; the caller does that. IsCollection is set only in Collection levels, for object
		/// types the targets list as collection objects.
		/// </summary>
		internal PlayObject CreateObject(LevelElement pElement, Vector2i pPosition)
		{
			PlayObject lObject = null;
			if (pElement != null)
			{
				lObject = PlayObjectFactory.Create(pElement.Type);
				if (lObject == null)
				{
					throw new ModelException("Object for " + pElement.Type + " not found");
				}

				lObject.Field = this;
				lObject.Position = pPosition;
				lObject.IsDirty = pElement.IsDirty;
				lObject.State = pElement.State;
				lObject.MaxState = pElement.MaxState;
				lObject.IsCollection = (Level.Type == LevelType.Collection) && Level.Targets.IsCollectionObject(pElement.Type);
			}

			return lObject;
		}

		/// <summary>
		/// Marks the old object destroyed and puts a new object of pType in its cell. No change is
		/// recorded, so callers must record one if it has to be shown.
		/// </summary>
		internal PlayObject ReplaceObject(LevelElementType pType, PlayObject pOld)
		{
			pOld.IsDestroyed = true;

			Vector2i lPosition = pOld.Position;
			Matrix[lPosition] = null;

			LevelElement lElement = LevelElements.GetElement((int) pType);
			PlayObject lObject = CreateObject(lElement, lPosition);
			Matrix[lPosition] = lObject;

			return lObject;
		}

		#endregion; apply methods

		#region initialize methods

		/// <summary>
		/// Fixed cells are filled first, and a missing element throws. Random cells are filled
		/// afterwards, so the combination checks see the whole fixed layout. Empty level cells get
		/// no PlayFieldCell at all.
		/// </summary>
		private void InitializeObjects()
		{
			List<PlayFieldCell> lRandoms = new List<PlayFieldCell>();
			for (var x = 0; x < Level.Size.x; x++)
			{
				for (var y = 0; y < Level.Size.y; y++)
				{
					Vector2i lPosition = new Vector2i(x, y);
					LevelCell lLevelCell = Level.GetCell(lPosition);
					if (lLevelCell.IsEmpty)
					{
						continue;
					}

					PlayFieldCell lCell = new PlayFieldCell(lLevelCell, lPosition);
					Matrix.SetCell(x, y, lCell);

					if (!lLevelCell.IsRandomGenerate)
					{
						if (lLevelCell.Element == null)
						{
							throw new ModelException("Element for " + lLevelCell.Object + " not found");
						}

						GenerateCellObject(lCell, lLevelCell.Element);
					}
					else
					{
						lRandoms.Add(lCell);
					}
				}
			}

			GenerateRandomObjects(lRandoms);
		}

		/// <summary>
		/// Tries up to 10 times. An attempt is accepted when every random cell got a non-combining
		/// object and a candidate move exists; otherwise the random cells are cleared and refilled.
		/// </summary>
		private void GenerateRandomObjects(IList<PlayFieldCell> pCells)
		{
			const int TRY_COUNT = 10;
			for (var retry = 0; retry < TRY_COUNT; retry++)
			{
				bool lAnyFailed = false;
				foreach (PlayFieldCell lCell in pCells)
				{
					lAnyFailed |= GenerateRandomCell(lCell);
				}

				// && binds tighter than ||, so the attempt with retry 9 is kept whatever its
				// result.
				if (!lAnyFailed && mCombinationFinder.IsExistCandidate() || retry == TRY_COUNT - 1)
				{
					return;
				}

				foreach (PlayFieldCell lCell in pCells)
				{
					Matrix[lCell.Position] = null;
				}
			}
		}

		/// <summary>
		/// Draws elements, excluding each one already tried, until the cell holds an object that
		/// forms no combination. A draw of 0 or less means no element is left, and true is returned
		/// to signal failure.
		/// </summary>
		private bool GenerateRandomCell(PlayFieldCell pCell)
		{
			HashSet<int> lExcludeElements = new HashSet<int>();
			while (Matrix[pCell.Position] == null || mCombinationFinder.IsCombination(Matrix[pCell.Position]))
			{
				int lElement = Level.GetElement(lExcludeElements, Matrix.GetObjectsCount);
				if (lElement > 0)
				{
					LevelElement lLevelElement = LevelElements.GetElement(lElement);
					GenerateCellObject(pCell, lLevelElement);
				}
				else
				{
					return true;
				}

				lExcludeElements.Add(lElement);
			}
			return false;
		}

		/// <summary>
		/// A dirt generator cell always makes the object dirty. Otherwise, an increment cell gives
		/// its increment to a needed common object and clears that object's dirt. Frozen state
		/// comes from the level cell.
		/// </summary>
		private void GenerateCellObject(PlayFieldCell pCell, LevelElement pElement)
		{
			LevelCell lLevelCell = Level.GetCell(pCell.Position);

			PlayObject lObject = CreateObject(pElement, pCell.Position);
			Matrix[pCell.Position] = lObject;

			if (lLevelCell.IsFrozen)
			{
				lObject.IsFrozen = lLevelCell.IsFrozen;
			}

			if (pCell.IsDirtGenerator)
			{
				lObject.IsDirty = true;
			}
			else if (pCell.Increment > 0 &&
					 Level.Targets.IsNeedObject(lObject.Type) &&
					 lObject.Type.IsCommon())
			{
				lObject.IsDirty = false;
				lObject.Increment += pCell.Increment;
			}
		}

		/// <summary>
		/// Each of the pCount rounds replaces one random object at a position the tutorial allows.
		/// No change is recorded.
		/// </summary>
		private void GenerateBoost(int pItem, int pCount)
		{
			for (int lCount = 0; lCount < pCount; lCount++)
			{
				LevelElementType lBoostType = LevelElements.GetBoostType(pItem);
				ReplaceObject(lBoostType, Matrix.GetRandomObjectToGenerate(o => Tutorial.IsValidGenerateBoost(Level.Id, pItem, o.Position)));
			}
		}

		#endregion; initialize methods

		#region change methods

		private bool CanSwap(PlayObject pFirst, PlayObject pSecond)
		{
			// Manhattan distance of exactly 1. For example, (2,3) and (3,3) gives 1 and is
			// allowed, while the diagonal (2,3) and (3,4) gives 2 and is refused.
			return Math.Abs(pFirst.Position.x - pSecond.Position.x) + Math.Abs(pFirst.Position.y - pSecond.Position.y) == 1;
		}

		private PlayFieldChange Swap(PlayObject pFirst, PlayObject pSecond)
		{
			if (CanSwap(pFirst, pSecond))
			{
				PlayFieldChange lChange = new PlayFieldChange();
				// Both shifts are recorded before the matrix swap, so they hold the positions from
				// before the swap.
				lChange.Shift(pFirst, pFirst.Position, pSecond.Position);
				lChange.Shift(pSecond, pSecond.Position, pFirst.Position);

				mMatrix.Swap(pFirst, pSecond);

				return lChange;
			}

			return null;
		}

		/// <summary>
		/// For each entry in AvalibleGenerate, a random element is placed at the key position. It
		/// is recorded as appearing at the entry's cell position and sliding to the key. A draw of
		/// 0 or less leaves that position empty.
		/// </summary>
		private PlayFieldChange AddObjects()
		{
			PlayFieldChange lChange = new PlayFieldChange();
			foreach (KeyValuePair<Vector2i, PlayFieldCell> lCell in Matrix.AvalibleGenerate)
			{
				var lType = Level.GetElement(null, Matrix.GetObjectsCount);
				if (lType > 0)
				{
					LevelElement lElement = LevelElements.GetElement(lType);
					PlayObject lObject = CreateObject(lElement, lCell.Key);
					Matrix[lCell.Key] = lObject;

					lChange.Add(lObject, lCell.Value.Position);
					lChange.Shift(lObject, lCell.Value.Position, lCell.Key);
				}
			}
			return lChange;
		}

		/// <summary>
		/// In any combination that holds a dirty object, every clean member becomes dirty and loses
		/// its increment. Boost and turbo-splinter combinations and empty ones are skipped.
		/// </summary>
		private void DirtInCombinations(IList<Combination> pCombinations, PlayFieldChangeSequence pChangeSequence)
		{
			PlayFieldChange lDirtyChange = new PlayFieldChange();
			foreach (Combination lCombination in pCombinations)
			{
				if (lCombination.MainObject is PlayBoost ||
					lCombination.MainObject is PlayObjectTurboSplinter ||
					lCombination.Objects == null ||
					lCombination.Objects.Count <= 0)
				{
					continue;
				}

				if (lCombination.Objects.Any(i => i.IsDirty))
				{
					foreach (PlayObject lObject in lCombination.Objects.Where(i => !i.IsDirty))
					{
						lObject.IsDirty = true;
						lDirtyChange.DirtyChange(lObject, lObject.IsDirty);

						if (lObject.Increment > 0)
						{
							lObject.Increment = 0;
							lDirtyChange.Increment(lObject, lObject.Increment);
						}
					}
				}
			}
			pChangeSequence.Add(lDirtyChange);
		}

		/// <summary>
		/// First handles each member: frozen objects are only unfrozen, and the rest get
		/// OnCombination and leave the matrix if destroyed. Then it adds the type-specific effects
		/// of each combination, and finally activates the neighbours of the handled objects.
		/// </summary>
		private void DestroyCombinations(IList<Combination> pCombinations, PlayFieldChangeSequence pChangeSequence, bool pResetIncrements)
		{
			PlayFieldChange lDestroyChange = new PlayFieldChange();
			PlayFieldChange lNewDestroyChange = new PlayFieldChange();
			List<PlayObject> lDestroyedObjects = new List<PlayObject>();
			foreach (Combination lCombination in pCombinations)
			{
				if (lCombination.Objects != null && lCombination.Objects.Count > 0)
				{
					HashSet<PlayObject> lExcludeObjects = new HashSet<PlayObject>();
					foreach (PlayObject lObject in lCombination.Objects)
					{
						// Eggs in non-boost combinations go to OnCombination even when frozen.
						bool lIsEggAnother = lObject is PlayObjectEgg && lCombination.Type != CombinationType.Boost;
						if (lObject.IsFrozen && !lIsEggAnother)
						{
							lObject.IsFrozen = false;
							lDestroyChange.FrozenChange(lObject, lObject.IsFrozen);

							lExcludeObjects.Add(lObject);
						}
						else
						{
							int lState = lObject.State;
							lObject.OnCombination(lCombination.MainObject == lObject || lCombination.Type == CombinationType.Boost);
							if (lObject.IsDestroyed)
							{
								Matrix[lObject.Position] = null;
								(lState != lObject.State ? lNewDestroyChange : lDestroyChange).Destroy(lObject, lCombination.Type);
							}

							if (lState != lObject.State)
							{
								lDestroyChange.StateChange(lObject, lObject.State);
							}

							lDestroyedObjects.Add(lObject);
						}
					}

					if (lExcludeObjects.Count > 0)
					{
						// Removing the unfrozen objects keeps the later animation target lists
						// from treating them as consumed.
						lCombination.Objects = lCombination.Objects.Where(iObject => !lExcludeObjects.Contains(iObject)).ToList();
					}
				}
			}

			// The reset comes before the type-specific increments, so increments added by Match4,
			// Cross and activation in this same pass survive.
			if (pResetIncrements)
			{
				pChangeSequence.Add(ResetIncrements());
			}

			foreach (Combination lCombination in pCombinations)
			{
				if (lCombination.Type.IsBossBonus() && lCombination.MainObject != null && Level.Targets.IsNeedObject(lCombination.MainObject.Type))
				{
					pChangeSequence.CombinationsCount++;
				}

				PlayFieldChange lChange = null;
				switch (lCombination.Type)
				{
					case CombinationType.Match5:
						lChange = DestroyMatch5Combination(lCombination);
						break;

					case CombinationType.Match4:
						lChange = DestroyMatch4Combination(lCombination);
						break;

					case CombinationType.Cross:
					case CombinationType.LType:
					case CombinationType.TType:
						lChange = DestroyCrossCombination(lCombination);
						break;

					case CombinationType.Object:
					case CombinationType.Boost:
						lChange = lCombination.MainObject.GetChange(lCombination);
						break;
				}

				// lChange is null for types not listed here, and for Match5 or Cross when their
				// conditions fail.
				lDestroyChange.MigrateDestroyed(lChange);
				pChangeSequence.Add(lChange);
			}

			pChangeSequence.Add(lDestroyChange);
			pChangeSequence.Add(lNewDestroyChange);

			// Only the first combination's type is checked: a list starting with a Boost
			// combination skips neighbour activation for all of them.
			if (pCombinations.Count > 0 && pCombinations[0].Type != CombinationType.Boost)
			{
				pChangeSequence.Add(NearActivateObjects(lDestroyedObjects));
			}
		}

		/// <summary>
		/// Only a clean color main object triggers this. It removes every unfrozen object on the
		/// board that the main object can match with, and the animation targets those outside the
		/// combination.
		/// </summary>
		private PlayFieldChange DestroyMatch5Combination(Combination pCombination)
		{
			PlayFieldChange lChange = null;
			if (pCombination.MainObject is PlayObjectColor && !pCombination.IsDirty)
			{
				lChange = new PlayFieldChange();
				foreach (PlayObject lObject in Matrix.Objects)
				{
					if (pCombination.MainObject.CanMatchWith(lObject) && !lObject.IsFrozen)
					{
						Matrix[lObject.Position] = null;
						lChange.Destroy(lObject, CombinationType.Match5);
					}
				}
				lChange.Animate(new PlayFieldAnimation
				{
					Position = pCombination.MainObject.Position,
					Type = PlayFieldAnimation.AnimationType.Match5,
					Data = new Dictionary<string, object>
					{
						{"to", lChange.Destroyed.Keys.Where(i => !pCombination.Objects.Contains(i)).Select(i => i.Position).ToList()}
					}
				});
			}

			return lChange;
		}

		/// <summary>
		/// Gives +1 to needed neighbours that can increment, and always returns a change for the
		/// animation.
		/// </summary>
		private PlayFieldChange DestroyMatch4Combination(Combination pCombination)
		{
			PlayFieldChange lChange = IncrementNear(pCombination, 1);
			if (lChange == null)
			{
				lChange = new PlayFieldChange();
			}

			lChange.Animate(new PlayFieldAnimation
			{
				Position = pCombination.MainObject.Position,
				Type = PlayFieldAnimation.AnimationType.Match4,
				Data = new Dictionary<string, object>
				{
					{"objects", pCombination.Objects},
					{"to", lChange.Incremented.Keys.Where(i => !pCombination.Objects.Contains(i)).Select(i => i.Position).ToList()}
				}
			});
			return lChange;
		}

		/// <summary>
		/// For a color main object only, it gives +3 to needed objects in the cross through the
		/// main object's position that are not part of the combination.
		/// </summary>
		private PlayFieldChange DestroyCrossCombination(Combination pCombination)
		{
			PlayFieldChange lChange = null;
			if (pCombination.MainObject is PlayObjectColor)
			{
				lChange = new PlayFieldChange();

				lChange.Animate(new PlayFieldAnimation
				{
					Position = pCombination.MainObject.Position,
					Type = PlayFieldAnimation.AnimationType.MatchCross,
				});

				lChange.Merge(IncrementCross(pCombination, 3));
			}
			return lChange;
		}

		/// <summary>
		/// Returns null when no neighbour qualifies.
		/// </summary>
		private PlayFieldChange IncrementNear(Combination pCombination, int pCount)
		{
			PlayFieldChange lChange = null;
			foreach (PlayObject lObject in Matrix.GetNearObjects(pCombination.Objects).Where(lObject => lObject.CanIncrement && Level.Targets.IsNeedObject(lObject.Type)))
			{
				if (lChange == null)
				{
					lChange = new PlayFieldChange();
				}

				lObject.Increment += pCount;
				lChange.Increment(lObject, lObject.Increment);
			}
			return lChange;
		}

		private PlayFieldChange IncrementCross(Combination pCombination, int pCount)
		{
			PlayFieldChange lChange = null;
			Vector2i lPosition = pCombination.MainObject.Position;
			IEnumerable<PlayObject> lCrossObjects = from lObject in Matrix.GetCross(lPosition)
				where lObject.CanIncrement && !pCombination.Objects.Contains(lObject) && Level.Targets.IsNeedObject(lObject.Type)
				select lObject;
			foreach (PlayObject lObject in lCrossObjects)
			{
				if (lChange == null)
				{
					lChange = new PlayFieldChange();
				}

				lObject.Increment += pCount;
				lChange.Increment(lObject, lObject.Increment);
			}
			return lChange;
		}

		/// <summary>
		/// Adds each cell's increment to its object. For example, a cell with increment 2 under an
		/// object at 1 leaves that object at 3.
		/// </summary>
		private PlayFieldChange IncrementInCells()
		{
			PlayFieldChange lChange = null;
			foreach (PlayFieldCell lCell in Matrix.Cells.Where(i => i.Increment > 0))
			{
				PlayObject lObject = Matrix[lCell.Position];
				if (lObject == null || !lObject.CanIncrement || !Level.Targets.IsNeedObject(lObject.Type))
				{
					continue;
				}

				if (lChange == null)
				{
					lChange = new PlayFieldChange();
				}

				lObject.Increment += lCell.Increment;
				lChange.Increment(lObject, lObject.Increment);
			}
			return lChange;
		}

		/// <summary>
		/// Only color objects are affected. A generator cell dirties a clean object and zeroes its
		/// increment; an increment cell cleans a dirty object. Returns null if nothing changed.
		/// </summary>
		private PlayFieldChange DirtyInCells()
		{
			PlayFieldChange lChange = null;
			foreach (PlayFieldCell lCell in Matrix.Cells.Where(i => i.Increment > 0 || i.IsDirtGenerator))
			{
				PlayObject lObject = Matrix[lCell.Position];
				if (!(lObject is PlayObjectColor))
				{
					continue;
				}

				if (lCell.IsDirtGenerator && !lObject.IsDirty)
				{
					if (lChange == null)
					{
						lChange = new PlayFieldChange();
					}

					lObject.IsDirty = true;
					lChange.DirtyChange(lObject, lObject.IsDirty);

					if (lObject.Increment > 0)
					{
						lObject.Increment = 0;
						lChange.Increment(lObject, lObject.Increment);
					}
				}
				else if (lCell.Increment > 0 && lObject.IsDirty)
				{
					if (lChange == null)
					{
						lChange = new PlayFieldChange();
					}

					lObject.IsDirty = false;
					lChange.DirtyChange(lObject, lObject.IsDirty);
				}
			}
			return lChange;
		}

		/// <summary>
		/// Returns null for levels without a mouse. An existing mouse loses one state per call and
		/// is destroyed at 0, for example 1 becomes 0 and the mouse is destroyed. With no mouse on
		/// the board, a random Common2 object is turned into element 112, recorded as Mouse so it
		/// is not collected.
		/// </summary>
		private PlayFieldChange UpdateMouse()
		{
			if (!Level.IsMouse)
			{
				return null;
			}

			PlayFieldChange lChange = new PlayFieldChange();
			PlayObjectMouse lMouse = Matrix.Objects.OfType<PlayObjectMouse>().FirstOrDefault();
			if (lMouse != null)
			{
				lMouse.State--;

				lChange.StateChange(lMouse, lMouse.State);
				if (lMouse.State <= 0)
				{
					lMouse.IsDestroyed = true;
					Matrix[lMouse.Position] = null;

					lChange.Destroy(lMouse, CombinationType.Unknown);
				}
			}
			else
			{
				PlayObject lObject = Matrix.GetRandomObjectsToGenerate(1, iObject => iObject.Type == LevelElementType.Common2).FirstOrDefault();
				if (lObject != null)
				{
					lObject.IsDestroyed = true;

					Vector2i lPosition = lObject.Position;
					Matrix[lPosition] = null;

					LevelElement lElement = LevelElements.GetElement(112);
					PlayObject lMouseObject = CreateObject(lElement, lPosition);
					Matrix[lPosition] = lMouseObject;

					lChange.Destroy(lObject, CombinationType.Mouse);
					lChange.Add(lMouseObject, lPosition);
				}
			}
			return lChange;
		}

		/// <summary>
		/// Zeroes every positive increment on the board, or returns null if there is none.
		/// </summary>
		private PlayFieldChange ResetIncrements()
		{
			PlayFieldChange lChange = null;
			foreach (PlayObject lObject in Matrix.Objects.Where(i => i.Increment > 0))
			{
				if (lChange == null)
				{
					lChange = new PlayFieldChange();
				}

				lObject.Increment = 0;
				lChange.Increment(lObject, lObject.Increment);
			}
			return lChange;
		}

		/// <summary>
		/// Nothing is activated if any destroyed object is a mixer. Cats are left out as sources of
		/// neighbours.
		/// </summary>
		private PlayFieldChange NearActivateObjects(IList<PlayObject> pDestroyed)
		{
			if (pDestroyed.Any(i => i is PlayObjectMixer))
			{
				return null;
			}

			IEnumerable<PlayObject> lObjects = Matrix.GetNearObjects(pDestroyed.Where(i => !(i is PlayObjectCat)));
			return ActivateObjects(lObjects.ToList());
		}

		/// <summary>
		/// Merges each object's own activation change, records any state change, and gives +1 to
		/// needed objects that can increment. Returns null when nothing happened.
		/// </summary>
		internal PlayFieldChange ActivateObjects(IList<PlayObject> pObjects)
		{
			PlayFieldChange lChange = null;
			foreach (PlayObject lObject in pObjects)
			{
				int lState = lObject.State;
				PlayFieldChange lActivateChange = lObject.OnActivate();
				if (lActivateChange != null)
				{
					if (lChange == null)
					{
						lChange = new PlayFieldChange();
					}

					lChange.Merge(lActivateChange);
				}

				if (lState != lObject.State)
				{
					if (lChange == null)
					{
						lChange = new PlayFieldChange();
					}
					lChange.StateChange(lObject, lObject.State);
				}

				if (lObject.CanIncrement && Level.Targets.IsNeedObject(lObject.Type))
				{
					if (lChange == null)
					{
						lChange = new PlayFieldChange();
					}

					lObject.Increment += 1;
					lChange.Increment(lObject, lObject.Increment);
				}
			}
			return lChange;
		}

		/// <summary>
		/// Straight falls move every movable object in one call. A diagonal call stops after the
		/// first object it moves. Returns null if nothing moved.
		/// </summary>
		private PlayFieldChange ShiftDown(Vector2i pDirection)
		{
			PlayFieldChange lChange = null;
			foreach (PlayObject lObject in Matrix.Objects)
			{
				if (!lObject.IsMovable)
				{
					continue;
				}

				Vector2i lNewPosition = GetShiftDownPosition(lObject, pDirection);
				if (lNewPosition != lObject.Position)
				{
					if (lChange == null)
					{
						lChange = new PlayFieldChange();
					}

					lChange.Shift(lObject, lObject.Position, lNewPosition);
					Matrix.Shift(lObject, lNewPosition);

					if (pDirection.x != 0)
					{
						break;
					}
				}
			}
			return lChange;
		}

		/// <summary>
		/// Steps along the direction while the next position is valid, has a cell and is empty, so
		/// a hole with no cell stops the fall. A straight fall over two empty cells moves two
		/// cells; a diagonal moves at most one cell.
		/// </summary>
		private Vector2i GetShiftDownPosition(PlayObject pObject, Vector2i pDirection)
		{
			Vector2i lNewPosition = pObject.Position;
			for (Vector2i lNext = pObject.Position + pDirection; mMatrix.IsValidPosition(lNext); lNext += pDirection)
			{
				PlayFieldCell lCell = Matrix.GetCell(lNext);
				PlayObject lNextObject = Matrix[lNext];
				if (lNextObject != null || lCell == null)
				{
					break;
				}

				lNewPosition = lNext;

				if (pDirection.x != 0)
				{
					break;
				}
			}
			return lNewPosition;
		}

		/// <summary>
		/// Every object is recorded moving to the board middle. Frozen, immovable and drop-down
		/// objects are recorded moving back to their own cells. The rest are shuffled among their
		/// original cells until a candidate exists and no combination is ready, and are then
		/// recorded moving from the middle to their new cells.
		/// </summary>
		private PlayFieldChange RandomMix()
		{
			PlayFieldChange lChange = new PlayFieldChange();

			List<PlayObject> lMoved = new List<PlayObject>();
			List<PlayFieldCell> lCells = new List<PlayFieldCell>();

			// An 8 by 8 board gives (4,4).
			Vector2i lMiddle = Level.Size / 2;
			foreach (PlayObject lObject in Matrix.Objects)
			{
				PlayFieldCell lCell = Matrix.GetCell(lObject.Position);

				lObject.Position = lMiddle;
				lChange.Shift(lObject, lCell.Position, lMiddle);

				if (!lObject.IsFrozen && lObject.IsMovable && !(lObject is PlayObjectDropDown))
				{
					lMoved.Add(lObject);
					lCells.Add(lCell);
				}
				else
				{
					lObject.Position = lCell.Position;
					lChange.Shift(lObject, lMiddle, lObject.Position);
				}
			}

			int retry;
			for (retry = 0; retry < 100; retry++)
			{
				lMoved = lMoved.Shuffle().ToList();
				for (int lIndex = 0; lIndex < lMoved.Count; lIndex++)
				{
					PlayObject lObject = lMoved[lIndex];
					lObject.Position = lCells[lIndex].Position;
					// lMoved and lCells have the same length, so each freed cell gets exactly one
					// object.
					Matrix[lObject.Position] = lObject;
				}

				if (mCombinationFinder.IsExistCandidate() && mCombinationFinder.Find(null, null).Count == 0)
				{
					break;
				}
			}

			// retry reaches 100 only when no shuffle met the condition; the last shuffle is then
			// kept.
			if (retry == 100)
			{
				if (!mCombinationFinder.IsExistCandidate())
				{
					Log.Warning(LogTag, "Candidates not found");
				}

				if (mCombinationFinder.Find(null, null).Count > 0)
				{
					Log.Warning(LogTag, "Mix with combinations");
				}
			}

			foreach (PlayObject lObject in lMoved)
			{
				lChange.Shift(lObject, lMiddle, lObject.Position);
			}

			return lChange;
		}

		#endregion; change methods
	}
}
