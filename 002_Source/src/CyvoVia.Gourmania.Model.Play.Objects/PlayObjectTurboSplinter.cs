/*
 * Combines a TurboSplinter with every movable, unfrozen color object in a band three lines wide
 * through it, taking columns or rows according to the swap direction. The resulting change holds
 * only the matching animation.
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
	/// Игровой объект: Турбо-расческа.
	/// </summary>
	public  sealed class PlayObjectTurboSplinter : PlayObject {
		internal override Combination GetCombination(PlayObject pSwap) {
			// A partner in the same column means a vertical swap, so columns x-1 to x+1 are taken,
			// e.g. x=4 gives columns 3, 4 and 5; any other partner gives rows y-1 to y+1.
			Boolean lIsVertical = pSwap.Position.x - this.Position.x == 0;
			List<PlayObject> lObjects = new List<PlayObject> { this };
			if (lIsVertical) {
				for (Int32 i = this.Position.x - 1; i <= this.Position.x + 1; i++) {
					lObjects.AddRange(this.Field.Matrix.GetVerticalLine(i).
						Where(o => o is PlayObjectColor).Where(o => o.IsMovable && !o.IsFrozen));
				}
			} else {
				for (Int32 i = this.Position.y - 1; i <= this.Position.y + 1; i++) {
					lObjects.AddRange(this.Field.Matrix.GetHorizontalLine(i).
						Where(o => o is PlayObjectColor).Where(o => o.IsMovable && !o.IsFrozen));
				}
			}
			// State carries the direction, 1 for vertical and 0 for horizontal, and GetChange
			// picks the animation type from it.
			return new Combination(lObjects, this, CombinationType.Object) { State = lIsVertical ? 1 : 0 };
		}

		internal override PlayFieldChange GetChange(Combination pCombination) {
			PlayFieldChange lChange = new PlayFieldChange();
			lChange.Animate(new PlayFieldAnimation {
				Position = pCombination.MainObject.Position,
				Type = pCombination.State == 1 ? PlayFieldAnimation.AnimationType.TurboSplinterVertical : PlayFieldAnimation.AnimationType.TurboSplinterHorizontal,
			});
			return lChange;
		}
	}
}
