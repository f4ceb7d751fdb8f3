namespace CyvoVia.Gourmania.Model.Play.Objects {
	using System;
	using Field;

	/// <summary>
	/// Игровой объект: Кот.
	/// </summary>
	public sealed class PlayObjectCat : PlayObject {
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

		/// <summary>
		/// Объект является грязным/запрещенным для перемещений.
		/// </summary>
		public override Boolean IsDirty {
			get { return false; }
			// Assignments are ignored, so a cat is never dirty.
			internal set { }
		}

		/// <summary>
		/// При обработке игрового поля дана команда-событие активировать.
		/// </summary>
		internal override PlayFieldChange OnActivate() {
			// Each activation advances one state. With MaxState 3 the third activation destroys
			// the cat. Nothing is recorded in a change.
			this.State += 1;
			if (this.State >= this.MaxState) {
				this.IsDestroyed = true;
			}
			return null;
		}
	}
}
