/*
 * Keeps one flag per field cell in a bool array indexed [x, y], which can be read and set either
 * by two coordinates or by a Vector2i.
 */
using CyvoVia.Core.Math;

namespace CyvoVia.Gourmania.Model.Static.Levels
{
    /// <summary>
    /// Marked cells of a field (the tutorial's highlighted area).
    /// </summary>
    public sealed class LevelMask
    {
        private readonly bool[,] mCells;

        public LevelMask(Vector2i pSize)
        {
            mCells = new bool[pSize.x, pSize.y];
        }

        public LevelMask(LevelMask pMask)
        {
            // Clones the array, so that later changes to either mask do not show in the other.
            mCells = (bool[,])pMask.mCells.Clone();
        }

        public bool this[int x, int y]
        {
            get { return mCells[x, y]; }
            set { mCells[x, y] = value; }
        }

        public bool this[Vector2i pPosition]
        {
            get { return mCells[pPosition.x, pPosition.y]; }
            set { mCells[pPosition.x, pPosition.y] = value; }
        }
    }
}
