namespace CyvoVia.Gourmania.Model.Play.Objects {
	/// <summary>
	/// Игровой объект: Сползающий.
	/// </summary>
	public sealed class PlayObjectDropDown : PlayObject {
	}
}
