/*
 * Stores a rectangular play field as two parallel grids indexed [x, y]: one holds the cells that
 * define the board shape, and the other holds the objects sitting on them, alongside a per-type
 * tally of placed objects. Every object write goes through SetObject, which keeps that tally in
 * step. Shift and Swap move objects by updating their Position and then writing through the
 * indexer. Neighbour, line and cross queries read the object grid and skip empty slots.
 * AvalibleGenerate walks each column with increasing y from generator cells to find the empty
 * cells they feed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CyvoVia.Core;
using CyvoVia.Core.Math;
using CyvoVia.Gourmania.Model.Play.Objects;

namespace CyvoVia.Gourmania.Model.Play.Field
{
  public sealed class PlayFieldMatrix
  {
    /// <summary>
    /// Changed only by OnAddObject and OnRemoveObject, so it counts only objects written through
    /// SetObject, keyed by the integer value of their Type.
    /// </summary>
    private readonly IDictionary<Int32, Int32> mObjectsCount = new Dictionary<Int32, Int32>().AsDefaultable();

    private readonly PlayFieldCell[,] mCells;
    private readonly PlayObject[,] mObjects;

    /// <summary>
    /// Eight offsets around an object, with orthogonal steps alternating with diagonal ones.
    /// </summary>
    private static readonly Vector2i[] NearDiagonalDirections = new Vector2i[]
    {
      Vector2i.Left, new Vector2i(-1, -1),
      -Vector2i.Up, new Vector2i( 1, -1),
      Vector2i.Right, new Vector2i( 1, 1),
      -Vector2i.Down, new Vector2i(-1,  1)
    };

    /// <summary>
    /// The four orthogonal offsets, used for edge-adjacent neighbours of objects and cells.
    /// </summary>
    private static readonly Vector2i[] NearDirections = new Vector2i[]
    {
      Vector2i.Left, -Vector2i.Up,
      Vector2i.Right, -Vector2i.Down,
    };

    /// <summary>
    /// Both grids start all null; cells appear only once SetCell fills them.
    /// </summary>
    internal PlayFieldMatrix(Vector2i pSize)
    {
      Size = pSize;

      mCells = new PlayFieldCell[pSize.x, pSize.y];
      mObjects = new PlayObject[pSize.x, pSize.y];
    }

    public Vector2i Size { get; private set; }

    /// <summary>
    /// Walks x in the outer loop and y in the inner one, so objects come out column by column.
    /// </summary>
    public IEnumerable<PlayObject> Objects
    {
      get
      {
        for (Int32 i = 0; i < Size.x; i++)
          for (Int32 j = 0; j < Size.y; j++)
          {
            PlayObject lObject = mObjects[i, j];
            if (lObject != null)
            {
              yield return lObject;
            }
          }
      }
    }

    public IEnumerable<PlayFieldCell> Cells
    {
      get
      {
        for (Int32 i = 0; i < Size.x; i++)
          for (Int32 j = 0; j < Size.y; j++)
          {
            PlayFieldCell lCell = mCells[i, j];
            if (lCell != null)
            {
              yield return lCell;
            }
          }
      }
    }

    /// <summary>
    /// Maps each empty cell to the generator above it in its column. Example: a column with a
    /// generator at y=0, empty cells at y=1 and y=2 and an object at y=3 yields entries for y=0..2.
    /// The occupied slot, or any missing cell, clears the generator and ends the run until another
    /// generator cell appears.
    /// </summary>
    internal IDictionary<Vector2i, PlayFieldCell> AvalibleGenerate
    {
      get
      {
        Dictionary<Vector2i, PlayFieldCell> lResult =
          new Dictionary<Vector2i, PlayFieldCell>(Vector2i.Comparer);

        PlayFieldCell lGenerator = null;
        for (int i = 0; i < Size.x; i++)
        {
          for (int j = 0; j < Size.y; j++)
          {
            PlayFieldCell lCell = GetCell(i, j);
            if (lCell != null && lCell.IsObjectGenerator)
            {
              lGenerator = lCell;
            }

            if (lGenerator != null)
            {
              PlayObject lObject = GetObject(i, j);
              if (lCell != null && lObject == null)
              {
                lResult.Add(lCell.Position, lGenerator);
              }
              else
              {
                lGenerator = null;
              }
            }
          }
          // Resets the generator so a run never carries over into the next column.
          lGenerator = null;
        }

        return lResult;
      }
    }

    /// <summary>
    /// Uses the indexer, which returns null off the board, so objects on the edge simply get fewer
    /// neighbours.
    /// </summary>
    internal IEnumerable<PlayObject> GetNearDiagonalObjects(PlayObject pObject)
    {
      for (Int32 i = 0; i < NearDiagonalDirections.Length; i++)
      {
        PlayObject lNearObject = this[pObject.Position + NearDiagonalDirections[i]];
        if (lNearObject != null)
        {
          yield return lNearObject;
        }
      }
    }

    internal IEnumerable<PlayObject> GetNearObjects(PlayObject pObject)
    {
      for (Int32 i = 0; i < NearDirections.Length; i++)
      {
        PlayObject lNearObject = this[pObject.Position + NearDirections[i]];
        if (lNearObject != null)
        {
          yield return lNearObject;
        }
      }
    }

    /// <summary>
    /// Distinct drops objects that touch more than one input; input objects can still appear if
    /// they touch each other.
    /// </summary>
    internal IEnumerable<PlayObject> GetNearObjects(IEnumerable<PlayObject> pObjects)
    {
      return pObjects.SelectMany(GetNearObjects).Distinct();
    }

    /// <summary>
    /// Checks bounds first because GetCell indexes the array without any check.
    /// </summary>
    internal IEnumerable<PlayFieldCell> GetNearCells(PlayFieldCell pCell)
    {
      for (Int32 i = 0; i < NearDirections.Length; i++)
      {
        Vector2i lPosition = pCell.Position + NearDirections[i];
        if (IsValidPosition(lPosition))
        {
          PlayFieldCell lNearCell = GetCell(lPosition);
          if (lNearCell != null)
          {
            yield return lNearCell;
          }
        }
      }
    }

    /// <summary>
    /// Candidates are non-frozen PlayObjectColor objects, and a null predicate adds no further
    /// filter; returns null when nothing qualifies.
    /// </summary>
    internal PlayObject GetRandomObjectToGenerate(Func<PlayObject, Boolean> pPredicate)
    {
      List<PlayObject> lObjects = Objects.Where(o =>
        !o.IsFrozen && o is PlayObjectColor && 
        (pPredicate == null || pPredicate(o))).ToList();

      return lObjects.Count > 0 ? lObjects.Random() : null;
    }

    /// <summary>
    /// Yields at most pCount objects, and fewer when not enough qualify.
    /// </summary>
    internal IEnumerable<PlayObject> GetRandomObjectsToGenerate(Int32 pCount, Func<PlayObject, Boolean> pWhere)
    {
      IEnumerable<PlayObject> lObjects = Objects.Where(o => !o.IsFrozen && o is PlayObjectColor);
      if (pWhere != null)
      {
        lObjects = lObjects.Where(pWhere);
      }

      return lObjects.Shuffle().Take(pCount);
    }

    /// <summary>
    /// A row outside the board yields nothing instead of throwing.
    /// </summary>
    internal IEnumerable<PlayObject> GetHorizontalLine(Int32 y)
    {
      if (y >= 0 && y < Size.y)
      {
        for (Int32 i = 0; i < Size.x; i++)
        {
          PlayObject lObject = mObjects[i, y];
          if (lObject != null)
          {
            yield return lObject;
          }
        }
      }
    }

    internal IEnumerable<PlayObject> GetVerticalLine(Int32 x)
    {
      if (x >= 0 && x < Size.x)
      {
        for (Int32 i = 0; i < Size.y; i++)
        {
          PlayObject lObject = mObjects[x, i];
          if (lObject != null)
          {
            yield return lObject;
          }
        }
      }
    }

    /// <summary>
    /// An object at pPosition itself is yielded twice, once from each line.
    /// </summary>
    internal IEnumerable<PlayObject> GetCross(Vector2i pPosition)
    {
      return GetHorizontalLine(pPosition.y).Concat(GetVerticalLine(pPosition.x));
    }

    /// <summary>
    /// Smallest column holding any cell, or -1 when the board has no cells; the three following
    /// properties mirror this for the other bounds.
    /// </summary>
    public Int32 MinX
    {
      get
      {
        for (Int32 i = 0; i < Size.x; i++)
          for (Int32 j = 0; j < Size.y; j++)
            if (mCells[i, j] != null) return i;
        return -1;
      }
    }

    public Int32 MinY
    {
      get
      {
        // Loops are swapped here so rows are scanned in the outer loop.
        for (Int32 i = 0; i < Size.y; i++)
          for (Int32 j = 0; j < Size.x; j++)
            if (mCells[j, i] != null) return i;
        return -1;
      }
    }

    public Int32 MaxX
    {
      get
      {
        for (Int32 i = Size.x - 1; i >= 0; i--)
          for (Int32 j = 0; j < Size.y; j++)
            if (mCells[i, j] != null) return i;
        return -1;
      }
    }

    public Int32 MaxY
    {
      get
      {
        for (Int32 i = Size.y - 1; i >= 0; i--)
          for (Int32 j = 0; j < Size.x; j++)
            if (mCells[j, i] != null) return i;
        return -1;
      }
    }

    /// <summary>
    /// The getter returns null off the board, while the setter goes through SetObject and throws
    /// there.
    /// </summary>
    public PlayObject this[Vector2i pPosition]
    {
      get
      {
        if (!IsValidPosition(pPosition))
          return null;

        return GetObject(pPosition.x, pPosition.y);
      }
      internal set { SetObject(pPosition.x, pPosition.y, value); }
    }

    public PlayObject this[Int32 x, Int32 y]
    {
      get
      {
        if (!IsValidPosition(x, y))
          return null;

        return GetObject(x, y);
      }
    }

    public Int32 GetObjectsCount(Int32 pId)
    {
      Int32 lCount;
      return mObjectsCount.TryGetValue(pId, out lCount) ? lCount : 0;
    }

    /// <summary>
    /// Unlike the indexers, throws on a position off the board.
    /// </summary>
    public PlayObject GetObject(Int32 x, Int32 y)
    {
      if (!IsValidPosition(x, y))
        throw new ArgumentOutOfRangeException();

      return mObjects[x, y];
    }

    public void SetObject(Int32 x, Int32 y, PlayObject pObject)
    {
      if (!IsValidPosition(x, y))
        throw new ArgumentOutOfRangeException();

      // Removing the old occupant before adding the new one keeps the tally exact, and writing the
      // same object back leaves it unchanged.
      OnRemoveObject(mObjects[x, y]);
      OnAddObject(pObject);

      mObjects[x, y] = pObject;
    }

    /// <summary>
    /// Clearing the old slot first stops the object being counted twice; any object already at
    /// pPosition is dropped from both grid and tally.
    /// </summary>
    public void Shift(PlayObject pObject, Vector2i pPosition)
    {
      this[pObject.Position] = null;

      pObject.Position = pPosition;
      this[pObject.Position] = pObject;
    }

    /// <summary>
    /// Each write replaces the other object, so the tally ends where it began: writing pFirst
    /// removes pSecond's count and adds pFirst's, then the second write does the reverse.
    /// </summary>
    public void Swap(PlayObject pFirst, PlayObject pSecond)
    {
      Vector2i lFirstPosition = pFirst.Position;
      Vector2i lSecondPosition = pSecond.Position;

      pFirst.Position = lSecondPosition;
      pSecond.Position = lFirstPosition;

      this[pFirst.Position] = pFirst;
      this[pSecond.Position] = pSecond;
    }

    /// <summary>
    /// No bounds check, so an off-board position throws from the array access itself.
    /// </summary>
    public PlayFieldCell GetCell(Vector2i pPosition)
    {
      return mCells[pPosition.x, pPosition.y];
    }

    public PlayFieldCell GetCell(Int32 x, Int32 y)
    {
      return mCells[x, y];
    }

    public void SetCell(Int32 x, Int32 y, PlayFieldCell pCell)
    {
      mCells[x, y] = pCell;
    }

    /// <summary>
    /// True when no cell lies below in the same column, whatever objects occupy the cells.
    /// </summary>
    public Boolean IsBottomPosition(Vector2i pPosition)
    {
      if (!IsValidPosition(pPosition))
        throw new ArgumentOutOfRangeException();

      for (Int32 i = pPosition.y + 1; i < Size.y; i++)
        if (mCells[pPosition.x, i] != null)
          return false;
      return true;
    }

    public Boolean IsValidPosition(Vector2i pPosition)
    {
      return IsValidPosition(pPosition.x, pPosition.y);
    }

    public Boolean IsValidPosition(Int32 x, Int32 y)
    {
      return x >= 0 && x < Size.x && y >= 0 && y < Size.y;
    }

    /// <summary>
    /// Null is skipped so empty slots never touch the tally.
    /// </summary>
    private void OnAddObject(PlayObject pObject)
    {
      if (pObject != null)
      {
        mObjectsCount[(Int32) pObject.Type]++;
      }
    }

    private void OnRemoveObject(PlayObject pObject)
    {
      if (pObject != null)
      {
        mObjectsCount[(Int32) pObject.Type]--;
      }
    }
  }
}
