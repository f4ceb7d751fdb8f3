/*
 * An Oven swapped with any color object remembers that object's type. It then turns
 * GeneratedObjectsCount random field objects that are not yet of that type into that type, with
 * one curve animation per replacement plus the oven animation.
 */
namespace CyvoVia.Gourmania.Model.Play.Objects {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Core.Math;
	using Static.Levels.Elements;
	using Play.Field;
	using Play.Combinations;

	/// <summary>
	/// Игровой объект: Духовка.
	/// </summary>
	public sealed class PlayObjectOven : PlayObject {
		#region Constants
		private const Int32 GeneratedObjectsCount = 6;
		#endregion
		#region Internal Methods
		internal override Combination GetCombination(PlayObject pSwap) {
			if (pSwap is PlayObjectColor) {
				List<PlayObject> lObjects = new List<PlayObject> { this };

				// Only the Oven joins the combination; the partner's type travels as an integer in
				// State and is cast back in GetChange.
				return new Combination(lObjects, this, CombinationType.Object) { State = (Int32)pSwap.Type };
			}
			return null;
		}

		internal override PlayFieldChange GetChange(Combination pCombination) {
			var lType = (LevelElementType)pCombination.State;

			PlayFieldChange lChange = new PlayFieldChange();

			List<PlayObject> lObjects = this.Field.Matrix.GetRandomObjectsToGenerate(GeneratedObjectsCount,
				iObject => iObject.Type != lType).ToList();
			// Each chosen object is replaced in the field and reported destroyed as Changed, and
			// its replacement flies on a curve from the Oven to its cell.
			foreach (PlayObject iObject in lObjects) {
				PlayObject lObject = this.Field.ReplaceObject(lType, iObject);
				lChange.Destroy(iObject, CombinationType.Changed);
				lChange.CurveAdd(lObject, this.Position, lObject.Position);
			}

			lChange.Animate(new PlayFieldAnimation {
				Position = pCombination.MainObject.Position,
				Type = PlayFieldAnimation.AnimationType.Oven
			});
			return lChange;
		}
		#endregion
	}
}
