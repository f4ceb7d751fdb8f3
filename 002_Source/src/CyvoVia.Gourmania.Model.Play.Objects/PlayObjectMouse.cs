namespace CyvoVia.Gourmania.Model.Play.Objects {
	using System;
	using Play.Field;


	/// <summary>
	/// Игровой объект: Мышь.
	/// </summary>
	public sealed class PlayObjectMouse : PlayObject {
		#region Fields
		/// <summary>
		/// Makes the activation take effect only once.
		/// </summary>
		private Boolean mFreezed;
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
			// The first activation jumps State straight to MaxState. Later activations do nothing,
			// and the mouse is never destroyed here.
			if (!this.mFreezed) {
				this.State = this.MaxState;
				this.mFreezed = true;
			}
			return null;
		}
		#endregion
	}
}
