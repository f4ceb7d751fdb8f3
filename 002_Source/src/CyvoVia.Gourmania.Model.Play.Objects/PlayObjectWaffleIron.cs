namespace CyvoVia.Gourmania.Model.Play.Objects {
	using System;
	using Play.Combinations;
	using Play.Field;
	using Static.Levels.Elements;

	/// <summary>
	/// Игровой объект: Гофре.
	/// </summary>
	public sealed class PlayObjectWaffleIron : PlayObject {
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
			// Picks a random object whose cell is not an object generator. Null means activation
			// does nothing.
			var lToChange = this.Field.Matrix.GetRandomObjectToGenerate(i => !i.Cell.IsObjectGenerator);
			if (lToChange != null) {
				// Saved before Shift moves the iron, because Ice is placed at this old position.
				var lNewPosition = this.Position;
				PlayFieldChange lChange = new PlayFieldChange();
				lChange.StateChange(this, this.State);
				// The target must be destroyed and its cell cleared before Shift moves the iron
				// into it.
				lToChange.IsDestroyed = true;
				this.Field.Matrix[lToChange.Position] = null;
				lChange.Destroy(lToChange, CombinationType.Changed);
				this.Field.Matrix.Shift(this, lToChange.Position);
				lChange.CurveAdd(this, lNewPosition, this.Position);
				// The vacated cell is filled with a new Ice object, so the field keeps no gap.
				var lElement = LevelElements.GetElement((Int32)LevelElementType.Ice);
				var lNew = this.Field.CreateObject(lElement, lNewPosition);
				this.Field.Matrix[lNewPosition] = lNew;
				lChange.Add(lNew, lNewPosition);
				return lChange;
			}
			return null;
		}
		#endregion
	}
}
