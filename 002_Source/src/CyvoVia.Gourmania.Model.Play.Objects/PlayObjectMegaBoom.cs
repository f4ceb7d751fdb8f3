/*
 * Combines a MegaBoom with the neighbours from GetNearDiagonalObjects that are movable, unfrozen
 * and clean. Each of them that can grow gets its Increment raised by 2.
 */
namespace CyvoVia.Gourmania.Model.Play.Objects {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Play.Combinations;
	using Play.Field;
	using Static.Levels;

	/// <summary>
	/// Игровой объект: Гремучий взрыватель.
	/// </summary>
	public  sealed class PlayObjectMegaBoom : PlayObject {
		/// <summary>
		/// The swap partner plays no part; only the MegaBoom and its filtered neighbours join.
		/// </summary>
		internal override Combination GetCombination(PlayObject pSwap) {
			List<PlayObject> lObjects = new List<PlayObject> { this };
			lObjects.AddRange(this.Field.Matrix.GetNearDiagonalObjects(this).
				Where(iObject => iObject.IsMovable && !iObject.IsFrozen && !iObject.IsDirty));
			return new Combination(lObjects, this, CombinationType.Object);
		}

		internal override PlayFieldChange GetChange(Combination pCombination) {
			PlayFieldChange lChange = new PlayFieldChange();
			// CanIncrement skips frozen, dirty or non-common objects, and the Increment setter
			// caps at 9, so 8 becomes 9, not 10; only grown objects appear as animation targets.
			foreach (PlayObject iObject in pCombination.Objects.Where(i => i.CanIncrement)) {
				iObject.Increment += 2;
				lChange.Increment(iObject, iObject.Increment);
			}
			lChange.Animate(new PlayFieldAnimation {
				Position = pCombination.MainObject.Position,
				Type = PlayFieldAnimation.AnimationType.MegaBoom,
				Data = new Dictionary<String, Object> {
					{ "object", pCombination.MainObject },
					{ "to", lChange.Incremented.Keys.Select(i => i.Position).ToList() }
				}
			});
			return lChange;
		}
	}
}
