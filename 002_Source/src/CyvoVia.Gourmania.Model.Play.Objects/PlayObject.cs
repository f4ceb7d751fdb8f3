namespace CyvoVia.Gourmania.Model.Play.Objects {
	using System;
	using Core.Math;
	using Static.Levels;
	using Static.Levels.Elements;
	using Combinations;
	using Field;

	/// <summary>
	/// Абстрактный объект на игровом поле.
	/// </summary>
	public abstract class PlayObject {
		/// <summary>
		/// Backing field so the Increment setter can clamp the stored value.
		/// </summary>
		private Int32 mIncrement;

		/// <summary>
		/// Инициализирует экземпляр объекта.
		/// </summary>
		protected PlayObject() {
		}

		#region Properties
		/// <summary>
		/// Может ли участвовать в обмене местами, т.е. перемещаться.
		/// </summary>
		public virtual Boolean IsMovable {
			// By default only freezing stops movement; objects that never move override this to
			// false.
			get { return !this.IsFrozen; }
		}

		/// <summary>
		/// Может ли быть выбранным (например, для удаления).
		/// </summary>
		public virtual Boolean IsSelectable {
			get { return !this.IsFrozen; }
		}

		/// <summary>
		/// Игровое поле объекта.
		/// </summary>
		public PlayField Field { get; set; }

		/// <summary>
		/// Ячейка игрового поля, в которой находится объект.
		/// </summary>
		public PlayFieldCell Cell {
			// Looked up from Position on every call, so it needs Field set and follows the object
			// after it is shifted.
			get { return this.Field.Matrix.GetCell(this.Position); }
		}

		/// <summary>
		/// Тип объекта.
		/// </summary>
		public LevelElementType Type { get; internal set; }

		/// <summary>
		/// Позиция объекта на игровом поле.
		/// </summary>
		public Vector2i Position { get; internal set; }

		/// <summary>
		/// Текущее состояние.
		/// </summary>
		public Int32 State { get; internal set; }

		/// <summary>
		/// Максимальное состояние.
		/// </summary>
		public Int32 MaxState { get; internal set; }

		/// <summary>
		/// Увеличиетль объекта.
		/// </summary>
		public Int32 Increment {
			get { return this.mIncrement; }
			// Capped at 9, so setting 11 stores 9. There is no lower bound, so negative values are
			// kept.
			internal set { this.mIncrement = Math.Min(value, 9); }
		}

		/// <summary>
		/// Является объектом для коллекции (с уровнем).
		/// </summary>
		public Boolean IsCollection { get; internal set; }

		/// <summary>
		/// Уничтожен ли объект.
		/// </summary>
		public Boolean IsDestroyed { get; internal set; }

		/// <summary>
		/// Заморожен ли объект.
		/// </summary>
		public virtual Boolean IsFrozen { get; internal set; }

		/// <summary>
		/// Объект является грязным/запрещенным для перемещений.
		/// </summary>
		public virtual Boolean IsDirty { get; internal set; }

		/// <summary>
		/// <c>True</c> если можно увеличивать объект.
		/// </summary>
		internal Boolean CanIncrement {
			// Only common types that are neither frozen nor dirty can take increment bonuses;
			// every other object is skipped.
			get { return !this.IsFrozen && !this.IsDirty && this.Type.IsCommon(); }
		}
		#endregion
		#region Internal Virtual Methods
		/// <summary>
		/// <c>True</c> если данный объект может соеднинится с переданным в комбинации.
		/// </summary>
		internal virtual Boolean CanMatchWith(PlayObject pObject) {
			// Base objects match nothing; subclasses opt in.
			return false;
		}

		/// <summary>
		/// В зависимости от того, с чем сталкивается - создает комбинацию. Если не получается - то <c>Null</c>.
		/// </summary>
		internal virtual Combination GetCombination(PlayObject pSwap) {
			// Null means the swap produces no combination.
			return null;
		}

		/// <summary>
		/// Создает изменения в поле в соответствии с комбинацией.
		/// </summary>
		internal virtual PlayFieldChange GetChange(Combination pCombination) {
			return null;
		}

		/// <summary>
		/// Произошло в комбинации объекта. Если <paramref name="pIsMain"/> Равно <c>True</c>, то комбинацию инициализировал данный объект.
		/// </summary>
		internal virtual void OnCombination(Boolean pIsMain) {
			// Default reaction destroys the object whatever pIsMain is.
			this.IsDestroyed = true;
		}

		/// <summary>
		/// При обработке игрового поля дана команда-событие активировать.
		/// </summary>
		internal virtual PlayFieldChange OnActivate() {
			// Null means activation records no field change.
			return null;
		}
		#endregion
		#region Object Members
		/// <summary>
		/// Строковое представление.
		/// </summary>
		public override String ToString() {
			return String.Format("[{0}: Position={1} Type={2}]", this.GetType().Name, this.Position, this.Type);
		}
		#endregion
	}
}
