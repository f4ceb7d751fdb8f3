namespace CyvoVia.Gourmania.Model.Play.Objects {
	using System;

	/// <summary>
	/// Игровой объект: Цветной.
	/// </summary>
	public class PlayObjectColor : PlayObject {
		/// <summary>
		/// <c>True</c> если данный объект может соеднинится с переданным в комбинации.
		/// </summary>
		internal override Boolean CanMatchWith(PlayObject pObject) {
			// Colour objects match by type alone, and state is ignored.
			return this.Type == pObject.Type;
		}
	}
}
