/*
 * Collects, in order, the non-empty field changes produced by one action, along with its
 * combination count and whether it was a move, and answers queries about them.
 */
namespace CyvoVia.Gourmania.Model.Play.Field
{
	using System.Collections.Generic;
	using System.Linq;

	using CyvoVia.Core;
	using CyvoVia.Gourmania.Model.Static.Levels.Elements;

	public sealed class PlayFieldChangeSequence
	{
		private readonly IList<PlayFieldChange> mFieldChanges = new List<PlayFieldChange>();
		
		public PlayFieldChangeSequence()
		{			
		}

		public IList<PlayFieldChange> FieldChanges
		{
			get { return mFieldChanges.AsReadOnly(); }
		}

		public int CombinationsCount { get; internal set; }

		public bool IsMove { get; internal set; }

		public bool IsEmpty
		{
			get { return mFieldChanges.Count == 0; }
		}

		/// <summary>
		/// Skips null and empty changes and sets each stored change's Sequence to this sequence, so
		/// IsEmpty means nothing was recorded.
		/// </summary>
		internal void Add(PlayFieldChange pChange)
		{
			if (pChange != null &&
			    !pChange.IsEmpty)
			{
				mFieldChanges.Add(pChange);
				pChange.Sequence = this;
			}
		}

		public bool HasAnimation(PlayFieldAnimation.AnimationType pType)
		{
			return mFieldChanges
				.SelectMany(i => i.Animations.Values)
				.SelectMany(i => i)
				.Any(i => i.Type == pType);
		}

		/// <summary>
		/// True only when the sequence is exactly one change holding nothing but shifts, and at
		/// least one shifted object has type pType.
		/// </summary>
		public bool HasSwapped(LevelElementType pType)
		{
			if (mFieldChanges.Count != 1)
			{
				return false;
			}

			var vChange = mFieldChanges[0];
			if (!vChange.IsOnlyShifted)
			{
				return false;
			}

			return vChange.Shifted.Keys.Any(i => i.Type == pType);
		}

		public override string ToString()
		{
			var vChanges = mFieldChanges.Select(c => c.ToString()).ToArray();

			return string.Join(System.Environment.NewLine, vChanges);
		}
	}
}
