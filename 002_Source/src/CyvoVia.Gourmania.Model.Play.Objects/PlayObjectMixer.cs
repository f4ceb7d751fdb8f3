/*
 * A Mixer swapped with a clean Common6 color object combines with it. The resulting change sets
 * Increment 2 on the Mixer's cell and on each cell from GetNearCells, clears their dirt generation
 * and plays the mixer animation.
 */
namespace CyvoVia.Gourmania.Model.Play.Objects {
	using System.Collections.Generic;
	using Play.Combinations;
	using Play.Field;
	using Static.Levels;
	using Static.Levels.Elements;

	/// <summary>
	/// Игровой объект: Блендер.
	/// </summary>
	public sealed class PlayObjectMixer : PlayObject {
		internal override Combination GetCombination(PlayObject pSwap) {
			// Any other partner, including a dirty Common6, gives null, so no combination forms.
			if (pSwap is PlayObjectColor && pSwap.Type == LevelElementType.Common6 && !pSwap.IsDirty) {
				List<PlayObject> lObjects = new List<PlayObject> { this, pSwap };
				return  new Combination(lObjects, this, CombinationType.Object);
			}
			return null;
		}

		internal override PlayFieldChange GetChange(Combination pCombination) {
			PlayFieldChange lChange = new PlayFieldChange();
			List<PlayFieldCell> lObjects = new List<PlayFieldCell> { this.Cell };
			lObjects.AddRange(this.Field.Matrix.GetNearCells(this.Cell));
			foreach (PlayFieldCell iCell in lObjects) {
				iCell.Increment = 2;
				iCell.IsDirtGenerator = false;
				lChange.CellChange(iCell);
			}
			lChange.Animate(new PlayFieldAnimation {
				Position = pCombination.MainObject.Position,
				Type = PlayFieldAnimation.AnimationType.Mixer
			});
			return lChange;
		}
	}
}
