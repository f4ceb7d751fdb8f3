/*
 * Builds a level background from a grid of on/off cells. It assigns a mesh generated from the grid
 * on the Background sorting layer. If sprites are assigned, it places one sprite object per active
 * cell, picking sprites in a repeating diagonal pattern.
 */
using CyvoVia.Core.Math;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CyvoVia.Gourmania.View.Level.Utils
{
    internal sealed class LevelBack : MonoBehaviour
    {
        private const string SortingLayerName = "Background";

        public Sprite[] Cells;

        /// <summary>
        /// The mesh sits at sorting order -30, below the cell sprites, which start at -20.
        /// </summary>
        public void Generate(bool[,] pCells)
        {
            MeshRenderer lRenderer = GetComponent<MeshRenderer>();
            MeshFilter lFilter = GetComponent<MeshFilter>();

            lRenderer.sortingLayerName = SortingLayerName;
            lRenderer.sortingOrder = -30;
            lFilter.sharedMesh = LevelBackMesh.GenerateMesh(pCells);

            if (Cells != null)
            {
                FillCells(pCells);
            }
        }

        private void FillCells(bool[,] pCells)
        {
            foreach (KeyValuePair<Vector2i, Sprite> lKvp in GetTypeCells(pCells))
            {
                GameObject lCell = new GameObject(string.Format("Cell [{0}, {1}]", lKvp.Key.x, lKvp.Key.y),
                    typeof(SpriteRenderer));
                lCell.transform.SetParent(transform, false);
                // Grid rows are flipped so row 0 ends up at the top: with height 4, y 0 is placed
                // at 3.
                lCell.transform.localPosition = new Vector3(lKvp.Key.x, pCells.GetLength(1) - lKvp.Key.y - 1);

                SpriteRenderer lRenderer = lCell.GetComponent<SpriteRenderer>();
                lRenderer.sortingLayerName = SortingLayerName;
                // Order is the sprite's first index in Cells minus 20, so cells sharing a sprite
                // share an order.
                lRenderer.sortingOrder = Array.IndexOf(Cells, lKvp.Value) - 20;
                lRenderer.sprite = lKvp.Value;
            }
        }

        /// <summary>
        /// Yields active cells grouped by sprite, choosing sprite (x + y) % Cells.Length. With two
        /// sprites this is a checkerboard; with three, (2, 1) gets sprite 0. An empty Cells array
        /// yields nothing, and the modulo is never reached.
        /// </summary>
        private IEnumerable<KeyValuePair<Vector2i, Sprite>> GetTypeCells(bool[,] pCells)
        {
            int lWidth = pCells.GetLength(0);
            int lHeight = pCells.GetLength(1);

            for (int lType = 0; lType < Cells.Length; lType++)
            {
                for (int lX = 0; lX < lWidth; lX++)
                {
                    for (int lY = 0; lY < lHeight; lY++)
                    {
                        if (!pCells[lX, lY]) continue;
                        if (lType != (lX + lY)%Cells.Length) continue;

                        yield return
                            new KeyValuePair<Vector2i, Sprite>(new Vector2i(lX, lY), Cells[lType]);
                    }
                }
            }           
        }
    }
}
