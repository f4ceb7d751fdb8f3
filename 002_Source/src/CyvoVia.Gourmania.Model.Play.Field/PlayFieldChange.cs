/*
 * Records everything that happened on the play field during one step: object moves as position
 * paths, destructions with their combination type, additions, increments, state, frozen and dirty
 * values, animations grouped by cell, and changed cells. Game logic fills a change through the
 * internal recording methods. It may fold several changes together with Merge, or move
 * destructions from one change to another with MigrateDestroyed. Readers see the collections only
 * through the AsReadOnly views. A change counts as empty when every collection is empty, and
 * PlayFieldChangeSequence uses this to skip it.
 */
namespace CyvoVia.Gourmania.Model.Play.Field
{
	using System.Collections.Generic;
	using System.Linq;

	using CyvoVia.Core;
	using CyvoVia.Core.Math;
	using CyvoVia.Gourmania.Model.Play.Combinations;
	using CyvoVia.Gourmania.Model.Play.Objects;

	public sealed class PlayFieldChange
	{
		/// <summary>
		/// Snapshot of a newly placed object; State and IsDirty are copied from the object when it
		/// is recorded, so later changes to the object do not alter them.
		/// </summary>
		public class AddedData
		{
			public Vector2i Position { get; set; }

			public int State { get; internal set; }

			public bool IsDirty { get; internal set; }
		}

		/// <summary>
		/// Addition that also records the position the object comes from (From) besides its target
		/// Position.
		/// </summary>
		public class CurveAddedData : AddedData
		{
			public Vector2i From { get; internal set; }
		}

		/// <summary>
		/// Per object, the positions it moved through in this change: the first entry is where it
		/// started and the last is where it ends up.
		/// </summary>
		private readonly IDictionary<PlayObject, IList<Vector2i>> mShifted = new Dictionary<PlayObject, IList<Vector2i>>();

		private readonly IDictionary<PlayObject, CombinationType> mDestroyed = new Dictionary<PlayObject, CombinationType>();

		private readonly IDictionary<PlayObject, AddedData> mAdded = new Dictionary<PlayObject, AddedData>();

		private readonly IDictionary<PlayObject, CurveAddedData> mCurveAdded = new Dictionary<PlayObject, CurveAddedData>();

		/// <summary>
		/// Per object increment; Increment overwrites the recorded value, while Merge adds values
		/// for the same object together.
		/// </summary>
		private readonly IDictionary<PlayObject, int> mIncremented = new Dictionary<PlayObject, int>();

		private readonly IDictionary<PlayObject, int> mStateChanged = new Dictionary<PlayObject, int>();

		private readonly IDictionary<PlayObject, bool> mFrozenChanged = new Dictionary<PlayObject, bool>();

		private readonly IDictionary<PlayObject, bool> mDirtyChanged = new Dictionary<PlayObject, bool>();

		/// <summary>
		/// Animations keyed by cell, with Vector2i.Comparer deciding key equality so animations at
		/// equal coordinates share one list.
		/// </summary>
		private readonly IDictionary<Vector2i, IList<PlayFieldAnimation>> mAnimations = new Dictionary<Vector2i, IList<PlayFieldAnimation>>(Vector2i.Comparer);

		private readonly IList<PlayFieldCell> mCellChanged = new List<PlayFieldCell>();

		internal PlayFieldChange()
		{		
		}

		public IDictionary<PlayObject, IList<Vector2i>> Shifted
		{
			get { return mShifted.AsReadOnly(); }
		}

		public IDictionary<PlayObject, CombinationType> Destroyed
		{
			get { return mDestroyed.AsReadOnly(); }
		}

		public IDictionary<PlayObject, AddedData> Added
		{
			get { return mAdded.AsReadOnly(); }
		}

		public IDictionary<PlayObject, CurveAddedData> CurveAdded
		{
			get { return mCurveAdded.AsReadOnly(); }
		}

		public IDictionary<PlayObject, int> Incremented
		{
			get { return mIncremented.AsReadOnly(); }
		}

		public IDictionary<PlayObject, int> StateChanged
		{
			get { return mStateChanged.AsReadOnly(); }
		}

		public IDictionary<PlayObject, bool> FrozenChanged
		{
			get { return mFrozenChanged.AsReadOnly(); }
		}

		public IDictionary<PlayObject, bool> DirtyChanged
		{
			get { return mDirtyChanged.AsReadOnly(); }
		}

		public IDictionary<Vector2i, IList<PlayFieldAnimation>> Animations
		{
			get { return mAnimations.AsReadOnly(); }
		}

		public IList<PlayFieldCell> CellChanged
		{
			get { return mCellChanged.AsReadOnly(); }
		}

		public PlayFieldChangeSequence Sequence { get; internal set; }

		/// <summary>
		/// One bit per collection that holds entries, from bit 0 for shifts up to bit 9 for changed
		/// cells; a change with shifts and destructions gives 0x3. Sequence does not take part in
		/// the mask.
		/// </summary>
		private int EmptyMask
		{
			get
			{
				int vResult = 0;

				if (mShifted.Count != 0)
				{
					vResult |= 0x00000001;
				}
				if (mDestroyed.Count != 0)
				{
					vResult |= 0x00000002;
				}
				if (mAdded.Count != 0)
				{
					vResult |= 0x00000004;
				}
				if (mCurveAdded.Count != 0)
				{
					vResult |= 0x00000008;
				}
				if (mIncremented.Count != 0)
				{
					vResult |= 0x00000010;
				}
				if (mStateChanged.Count != 0)
				{
					vResult |= 0x00000020;
				}
				if (mFrozenChanged.Count != 0)
				{
					vResult |= 0x00000040;
				}
				if (mDirtyChanged.Count != 0)
				{
					vResult |= 0x00000080;
				}
				if (mAnimations.Count != 0)
				{
					vResult |= 0x00000100;
				}
				if (mCellChanged.Count != 0)
				{
					vResult |= 0x00000200;
				}

				return vResult;
			}
		}

		public bool IsEmpty
		{
			get { return EmptyMask == 0; }
		}

		/// <summary>
		/// True only when shifts are the sole content; shifts plus destructions give 0x3, so this
		/// is false.
		/// </summary>
		public bool IsOnlyShifted
		{
			get { return EmptyMask == 0x00000001; }
		}

		/// <summary>
		/// Folds another change into this one and does nothing for null. Paths for the same object
		/// are concatenated, so [A,B] merged with [B,C] gives [A,B,B,C]. Increments are summed,
		/// e.g. 2 and 3 give 5. Incoming state, frozen and dirty values replace existing ones.
		/// </summary>
		internal void Merge(PlayFieldChange pChange)
		{
			if (pChange == null)
			{
				return;
			}

			foreach (var i in pChange.mShifted)
			{
				IList<Vector2i> vShifted = null;
				if (!mShifted.TryGetValue(i.Key, out vShifted))
				{
					mShifted.Add(i.Key, vShifted = new List<Vector2i>());
				}

				vShifted.AddRange(i.Value);
			}

			mDestroyed.AddRange(pChange.mDestroyed);
			mAdded.AddRange(pChange.mAdded);
			mCurveAdded.AddRange(pChange.mCurveAdded);

			foreach (var i in pChange.mIncremented)
			{
				var vIncrement = 0;
				mIncremented.TryGetValue(i.Key, out vIncrement);
				mIncremented[i.Key] = vIncrement + i.Value;
			}
			foreach (var i in pChange.mStateChanged)
			{
				mStateChanged[i.Key] = i.Value;
			}
			foreach (var i in pChange.mFrozenChanged)
			{
				mFrozenChanged[i.Key] = i.Value;
			}
			foreach (var i in pChange.mDirtyChanged)
			{
				mDirtyChanged[i.Key] = i.Value;
			}

			// Animations are re-added one at a time through Animate, so they are regrouped under
			// this change's position keys.
			foreach (var i in pChange.mAnimations.Values.SelectMany(a => a))
			{
				Animate(i);
			}
			mCellChanged.AddRange(pChange.mCellChanged);
		}

		/// <summary>
		/// Moves the destroyed entries of pChange into this change and then empties them in
		/// pChange. The copy has to come before the Clear, and afterwards pChange no longer reports
		/// those destructions.
		/// </summary>
		internal void MigrateDestroyed(PlayFieldChange pChange)
		{
			if (pChange == null)
			{
				return;
			}

			mDestroyed.AddRange(pChange.mDestroyed);

			pChange.mDestroyed.Clear();
		}

		/// <summary>
		/// The first shift of an object stores both pFrom and pTo, and later shifts append only
		/// pTo, so A to B followed by B to C yields [A,B,C]. The pFrom of later calls is ignored.
		/// </summary>
		internal void Shift(PlayObject pObject, Vector2i pFrom, Vector2i pTo)
		{
			IList<Vector2i> vShifted = null;
			if (!mShifted.TryGetValue(pObject, out vShifted))
			{
				mShifted.Add(pObject, vShifted = new List<Vector2i>());
			}
			if (vShifted.Count == 0)
			{
				vShifted.Add(pFrom);
			}
			vShifted.Add(pTo);
		}

		/// <summary>
		/// Overwrites the recorded combination type if the object was already destroyed in this
		/// change.
		/// </summary>
		internal void Destroy(PlayObject pObject, CombinationType pType)
		{
			mDestroyed[pObject] = pType;
		}

		/// <summary>
		/// Dictionary.Add throws if the same object is added twice within one change.
		/// </summary>
		internal void Add(PlayObject pObject, Vector2i pPosition)
		{
			mAdded.Add(pObject, new AddedData
			                    {
			                    	Position = pPosition,
			                    	State = pObject.State,
			                    	IsDirty = pObject.IsDirty
			                    });
		}

		/// <summary>
		/// Works like Add but also stores the starting position pFrom, and it throws on a duplicate
		/// object as well.
		/// </summary>
		internal void CurveAdd(PlayObject pObject, Vector2i pFrom, Vector2i pTo)
		{
			mCurveAdded.Add(pObject, new CurveAddedData
			                         {
			                         	From = pFrom,
			                         	Position = pTo,
			                         	State = pObject.State,
			                         	IsDirty = pObject.IsDirty
			                         });
		}

		/// <summary>
		/// Replaces any earlier increment for the object in this change instead of adding to it.
		/// </summary>
		internal void Increment(PlayObject pObject, int pIncrement)
		{
			mIncremented[pObject] = pIncrement;
		}

		internal void StateChange(PlayObject pObject, int pState)
		{
			mStateChanged[pObject] = pState;
		}

		internal void FrozenChange(PlayObject pObject, bool pIsFrozen)
		{
			mFrozenChanged[pObject] = pIsFrozen;
		}

		internal void DirtyChange(PlayObject pObject, bool pIsDirty)
		{
			mDirtyChanged[pObject] = pIsDirty;
		}

		/// <summary>
		/// Appends to the list for the animation's position and creates that list on first use, so
		/// several animations on one cell keep the order in which they were added.
		/// </summary>
		internal void Animate(PlayFieldAnimation pAnimation)
		{
			IList<PlayFieldAnimation> vAnimations = null;
			if (!mAnimations.TryGetValue(pAnimation.Position, out vAnimations))
			{
				mAnimations.Add(pAnimation.Position, vAnimations = new List<PlayFieldAnimation>());
			}

			vAnimations.Add(pAnimation);
		}

		internal void CellChange(PlayFieldCell pCell)
		{
			mCellChanged.Add(pCell);
		}

		/// <summary>
		/// Returns the last position of the object's recorded path, or its current Position when it
		/// did not shift in this change.
		/// </summary>
		public Vector2i GetShiftTarget(PlayObject pObject)
		{
			IList<Vector2i> vShifted;
			if (mShifted.TryGetValue(pObject, out vShifted))
			{
				return vShifted[vShifted.Count - 1];
			}

			return pObject.Position;
		}

		/// <summary>
		/// Replaces the first entry of the recorded path; does nothing for an object that has no
		/// path.
		/// </summary>
		public void SetShiftStart(PlayObject pObject, Vector2i pStart)
		{
			IList<Vector2i> vShifted;
			if (mShifted.TryGetValue(pObject, out vShifted))
			{
				vShifted[0] = pStart;
			}
		}

		/// <summary>
		/// Builds a one-line summary such as [Shifted: 2, Added: 1]. Each destroyed type is listed
		/// once. A single animation is shown by its type instead of a count, and an empty change
		/// prints [Empty].
		/// </summary>
		public override string ToString()
		{
			var vEvents = new List<string>();

			if (Shifted.Count > 0)
			{
				vEvents.Add("Shifted: " + Shifted.Count);
			}
			if (Destroyed.Count > 0)
			{
				var vTypes = Destroyed.Values.Distinct().Select(i => i.ToString()).ToArray();
				vEvents.Add(string.Format("Destroyed: {0} ({1})", Destroyed.Count, string.Join(",", vTypes)));
			}
			if (Added.Count > 0)
			{
				vEvents.Add("Added: " + Added.Count);
			}
			if (CurveAdded.Count > 0)
			{
				vEvents.Add("CurveAdded: " + CurveAdded.Count);
			}
			if (Incremented.Count > 0)
			{
				vEvents.Add("Incremented: " + Incremented.Count);
			}
			if (StateChanged.Count > 0)
			{
				vEvents.Add("StateChanged: " + StateChanged.Count);
			}
			if (FrozenChanged.Count > 0)
			{
				vEvents.Add("FrozenChanged: " + FrozenChanged.Count);
			}
			if (DirtyChanged.Count > 0)
			{
				vEvents.Add("DirtyChanged: " + DirtyChanged.Count);
			}
			if (Animations.Count > 0)
			{
				var vCount = Animations.Sum(i => i.Value.Count);
				if (vCount == 1)
				{
					vEvents.Add("Animation: " + Animations.First().Value[0].Type);
				}
				else
				{
					vEvents.Add("Animations: " + vCount);
				}
			}
			if (CellChanged.Count > 0)
			{
				vEvents.Add("CellChanged: " + CellChanged.Count);
			}

			if (vEvents.Count == 0)
			{
				vEvents.Add("Empty");
			}

			return string.Format("[{0}]", string.Join(", ", vEvents.ToArray()));
		}
	}
}
