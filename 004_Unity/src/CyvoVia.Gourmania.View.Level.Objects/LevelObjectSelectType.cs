/*
 * Which selection mark LevelObjectView.UpdateSelect shows: plain or boost.
 */
namespace CyvoVia.Gourmania.View.Level.Objects
{
	internal enum LevelObjectSelectType
	{
		Selected,
		Boost
	}
}
