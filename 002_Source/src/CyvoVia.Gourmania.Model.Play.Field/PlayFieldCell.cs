/*
 * Holds the settings of one play field cell, copied from a level cell definition when the cell is
 * created at a given grid position.
 */
namespace CyvoVia.Gourmania.Model.Play.Field
{
	using CyvoVia.Core.Math;
	using CyvoVia.Gourmania.Model.Static.Levels;

	public sealed class PlayFieldCell
	{
		internal PlayFieldCell(LevelCell pCell, Vector2i pPosition)
		{
			Increment = pCell.Increment;
			IsObjectGenerator = pCell.IsObjectGenerator;
			IsDirtGenerator = pCell.IsDirtGenerator;
			Position = pPosition;
		}

		public int Increment { get; internal set; }

		public bool IsObjectGenerator { get; private set; }

		public bool IsDirtGenerator { get; internal set; }

		public Vector2i Position { get; private set; }
	}
}
