namespace CyvoVia.Gourmania.Model.Play.Objects {
	using System;
	using System.Linq;
	using Core.Math;
	using Play.Combinations;
	using Play.Field;
	using Static.Levels.Elements;

	/// <summary>
	/// Игровой объект: Молоко.
	/// </summary>
	public sealed class PlayObjectMilk : PlayObject {
		#region Constants
		private const Int32 GeneratedObjectsCount = 4;
		#endregion
		#region Properties
		/// <summary>
		/// Может участвовать в обмене местами, т.е. перемещаться.
		/// </summary>
		public override Boolean IsMovable {
			get { return false; }
		}

		/// <summary>
		/// Может быть выбранным (например, для удаления).
		/// </summary>
		public override Boolean IsSelectable {
			get { return false; }
		}
		#endregion
		#region Internal Methods
		/// <summary>
		/// При обработке игрового поля дана команда-событие активировать.
		/// </summary>
		internal override PlayFieldChange OnActivate() {
			// Every activation moves the state on by one. Past MaxState it wraps to 1 and
			// generates. With MaxState 3 and State 1, the third activation generates.
			this.State += 1;
			if (this.State > this.MaxState) {
				this.State = 1; // Next Stage
				return this.GenerateObjects();
			}
			// The other activations make no field change.
			return null;
		}

		PlayFieldChange GenerateObjects() {
			PlayFieldChange lChange = new PlayFieldChange();
			// Picks objects not yet Common6 and turns each into Common6. The pick is held as a
			// list before the loop replaces anything.
			var lObjects = this.Field.Matrix.GetRandomObjectsToGenerate(GeneratedObjectsCount,
				iObject => iObject.Type != LevelElementType.Common6).ToList();
			foreach (PlayObject iObject in lObjects) {
				PlayObject lObject = this.Field.ReplaceObject(LevelElementType.Common6, iObject);
				lChange.Destroy(iObject, CombinationType.Changed);
				lChange.CurveAdd(lObject, this.Position, lObject.Position);
			}
			return lChange;
		}
		#endregion
	}
}
