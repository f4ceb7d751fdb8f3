namespace CyvoVia.Gourmania.Model.Play.Objects {
	using System;

	/// <summary>
	/// Игровой объект: Яйцо.
	/// </summary>
	public sealed class PlayObjectEgg : PlayObject {
		/// <summary>
		/// <c>True</c> если данный объект может соеднинится с переданным в комбинации.
		/// </summary>
		internal override Boolean CanMatchWith(PlayObject pObject) {
			// Eggs must also share the same state to match.
			return this.Type == pObject.Type && this.State == pObject.State;
		}

		/// <summary>
		/// Произошло в комбинации объекта. Если <paramref name="pIsMain"/> Равно <c>True</c>, то комбинацию инициализировал данный объект.
		/// </summary>
		internal override void OnCombination(Boolean pIsMain) {
			// The initiating egg survives and advances one state until it reaches MaxState. Every
			// other egg in the combination is destroyed.
			if (pIsMain) {
				this.State += 1;
				if (this.State >= this.MaxState) {
					this.IsDestroyed = true;
				}
			} else {
				this.IsDestroyed = true;
			}
		}
	}
}
