/*
 * Builds a background mesh for a grid of filled cells. GenerateMatrix spreads each filled cell
 * over an overlapping 4×4 block of a doubled grid and stores a 4-bit mask in each entry. FindQuads
 * then greedily merges runs of equal masks into rectangles, zeroing the matrix as it goes.
 * GenerateMesh turns each rectangle into one quad whose UVs are the texture region picked by its
 * mask. Because FindQuads consumes the matrix, GenerateMesh builds a fresh one for every mesh.
 */
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Core.Math;
using UnityEngine;

namespace CyvoVia.Gourmania.View.Level.Utils
{
    static class LevelBackMesh
    {
        /// <summary>
        /// Each matrix entry becomes half a world unit (Size), and the whole mesh is then shifted
        /// half a unit down and left.
        /// </summary>
        static readonly Vector3 Offset = new Vector3(-0.5f, -0.5f);
        static readonly float Size = 0.5f;
        static readonly Vector3[] VertexCell = new Vector3[] {
			new Vector3(0, 0), new Vector3(0, 1), new Vector3(1, 1), new Vector3(1, 0)
		};
        /// <summary>
        /// Two triangles over the VertexCell corners; GenerateMesh adds the vertex count so far to
        /// each index.
        /// </summary>
        static readonly int[] IndexCell = new int[] { 2, 1, 0, 3, 2, 0 };

        static readonly Vector2 dl = new Vector2(0.0f, 0.0f);
		static readonly Vector2 dc = new Vector2(0.5f, 0.0f);
		static readonly Vector2 dr = new Vector2(1.0f, 0.0f);
		
		static readonly Vector2 cl = new Vector2(0.0f, 0.5f);
		static readonly Vector2 cc = new Vector2(0.5f, 0.5f);
		static readonly Vector2 cr = new Vector2(1.0f, 0.5f);
		
		static readonly Vector2 tl = new Vector2(0.0f, 1.0f);
		static readonly Vector2 tc = new Vector2(0.5f, 1.0f);
		static readonly Vector2 tr = new Vector2(1.0f, 1.0f);

        /// <summary>
        /// Indexed by an entry's 4-bit mask; each row holds four UVs in VertexCell order, taken
        /// from the 3×3 grid of points above. Masks 0, 6 and 9 have no region.
        /// </summary>
        static readonly Vector2[][] Regions = new Vector2[][] {
            null,
            new Vector2[] {tc, cc, cl, tl},
            new Vector2[] {tl, tc, cc, cl},
            new Vector2[] {cl, cc, dc, dl},
            new Vector2[] {cc, cl, tl, tc},
            new Vector2[] {cc, dc, dl, cl},
            null,
            new Vector2[] {tr, cr, cc, tc},
            new Vector2[] {cl, tl, tc, cc},
            null,
            new Vector2[] {dl, cl, cc, dc},
            new Vector2[] {tc, tr, cr, cc},
            new Vector2[] {dc, dl, cl, cc},
            new Vector2[] {cr, cc, tc, tr},
            new Vector2[] {cc, tc, tr, cr},
            new Vector2[] {dc, cc, cr, dr}
        };

        /// <summary>
        /// Entries on an edge of a cell's block keep two bits and corners keep one. For example,
        /// the first column and first row give 15&amp;10&amp;12 = 8, and the last column and last
        /// row give 15&amp;5&amp;3 = 1; interior entries keep 15.
        /// </summary>
        static int GetMatrixCellMask(int i, int si, int j, int sj)
        {
            var lVal = 15;

            if (i == si)
                lVal &= 10;
            else if (i == si + 3)
                lVal &= 5;

            if (j == sj)
                lVal &= 12;
            else if (j == sj + 3)
                lVal &= 3;

            return lVal;
        }

        static void FillMatrixCell(int[,] pMatrix, int i, int j)
        {
            // Cells step by two entries but their blocks span four, so neighbours overlap and the
            // OR merges their masks. Where two side-by-side cells meet, 15 from one and 10 from
            // the other give 15.
            i *= 2;
            j *= 2;

            for (int x = i; x < i + 4; ++x)
                for (int y = j; y < j + 4; ++y)
                    pMatrix[y, x] |= GetMatrixCellMask(x, i, y, j);
        }

        static int[,] GenerateMatrix(bool[,] pCells)
        {
            var lSizeX = pCells.GetLength(0);
            var lSizeY = pCells.GetLength(1);

            // Indexed [row, column], with rows following the second dimension of pCells; the +2
            // leaves room for the last cell's block, which ends at entry 2n+1.
            var lResult = new int[lSizeY * 2 + 2, lSizeX * 2 + 2];

            for (int i = 0; i < lSizeX; ++i)
                for (int j = 0; j < lSizeY; ++j)
                    if (pCells[i, j])
                        FillMatrixCell(lResult, i, j);

            return lResult;
        }

        static IEnumerable<KeyValuePair<int, RectOffset>> FindQuads(int[,] pMatrix)
        {
            var lSizeX = pMatrix.GetLength(0);
            var lSizeY = pMatrix.GetLength(1);

            for (int i = 0; i < lSizeX; ++i)
                for (int j = 0; j < lSizeY; ++j)
                {
                    var lValue = pMatrix[i, j];

                    // Zero marks entries that are empty or already merged into a quad.
                    if (lValue <= 0)
                        continue;

                    var lSizeJ = 1;
                    var lLength = LineWidth(pMatrix, i, j, lSizeY, lValue);

                    // Grows the quad downward while each next row has a run of the same value from
                    // j at least as long; a longer row keeps its surplus for a later pass.
                    while (i + lSizeJ < lSizeX && lLength <= LineWidth(pMatrix, i + lSizeJ, j, lSizeY, lValue))
                        ++lSizeJ;

                    FillQuad(pMatrix, i, j, lSizeJ, lLength, 0);
                    // This RectOffset stores the row span in left/right and the column span in
                    // top/bottom.
                    yield return new KeyValuePair<int, RectOffset>(lValue, new RectOffset(i, i + lSizeJ, j, j + lLength));

                    // Together with the loop's ++j, this skips the columns just merged.
                    j += lLength - 1;
                }
        }

        static int LineWidth(int[,] pMatrix, int x, int y, int sj, int v)
        {
            var lResult = 0;

            while (y + lResult < sj && pMatrix[x, y + lResult] == v)
                ++lResult;

            return lResult;
        }

        static void FillQuad(int[,] pMatrix, int x, int y, int w, int h, int pValue)
        {
            for (int i = x; i < x + w; ++i)
                for (int j = y; j < y + h; ++j)
                    pMatrix[i, j] = pValue;
        }

        public static Mesh GenerateMesh(bool[,] pCells)
        {
            var lVertices = new List<Vector3>();
            var lIndexes = new List<int>();
            var lUV = new List<Vector2>();

            var lMatrix = GenerateMatrix(pCells);

            foreach (var x in FindQuads(lMatrix))
            {
                // Width is the column span and height the row span; the y position is flipped so
                // that matrix row 0 lands at the top.
                var lSize = new Vector3(x.Value.bottom - x.Value.top, x.Value.right - x.Value.left);
                var lPosition = new Vector3(x.Value.top, lMatrix.GetLength(0) - lSize.y - x.Value.left);

                lIndexes.AddRange(IndexCell.Select(c => c + lVertices.Count));
                lVertices.AddRange(VertexCell.Select(c => Vector3.Scale(c, lSize) + lPosition).Select(c => c * Size + Offset));
                // Every quad gets the same four UVs whatever its size, so the region is stretched
                // across merged quads.
                lUV.AddRange(Regions[x.Key]);
            }

            var lResult = new Mesh();

            lResult.vertices = lVertices.ToArray();
            lResult.uv = lUV.ToArray();
            lResult.subMeshCount = 1;
            lResult.SetTriangles(lIndexes.ToArray(), 0);
            lResult.Optimize();

            return lResult;
        }
    }
}
