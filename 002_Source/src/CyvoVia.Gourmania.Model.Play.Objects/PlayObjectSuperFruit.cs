/*
 * A SuperFruit swapped with a color object combines with its neighbouring color objects that are
 * movable, unfrozen and clean. The change then raises each eligible member's Increment by 2, up to
 * the setter's cap of 9.
 */
namespace CyvoVia.Gourmania.Model.Play.Objects {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Core.Math;
	using Static.Levels.Elements;
	using Static.Levels;
	using Play.Field;
	using Play.Combinations;

	/// <summary>
	/// Игровой объект: Супер фрукт.
	/// </summary>
	public  sealed class PlayObjectSuperFruit : PlayObject {
		#region Internal Methods
		/// <summary>
		/// Any partner that is not a color object gives null, so no combination forms.
		/// </summary>
		internal override Combination GetCombination(PlayObject pSwap) {
			if (pSwap is PlayObjectColor) {
				List<PlayObject> lObjects = new List<PlayObject> { this };
				lObjects.AddRange(this.Field.Matrix.GetNearDiagonalObjects(this).
					Where(iObject => iObject is PlayObjectColor && iObject.IsMovable && !iObject.IsFrozen && !iObject.IsDirty));
				return new Combination(lObjects, this, CombinationType.Object);
			}
			return null;
		}

		internal override PlayFieldChange GetChange(Combination pCombination) {
			PlayFieldChange lChange = new PlayFieldChange();
			// CanIncrement drops anything frozen, dirty or not of a common type, and only objects
			// actually grown become the animation's "to" positions.
			foreach (PlayObject iObject in pCombination.Objects.Where(i => i.CanIncrement)) {
				iObject.Increment += 2;
				lChange.Increment(iObject, iObject.Increment);
			}
			lChange.Animate(new PlayFieldAnimation {
				Position = pCombination.MainObject.Position,
				Type = PlayFieldAnimation.AnimationType.SuperFruit,
				Data = new Dictionary<String, Object> {
					{ "to", lChange.Incremented.Keys.Select(i => i.Position).ToList() }
				}
			});
			return lChange;
		}
		#endregion
	}
}
