/*
 * Checks that LevelBack.Generate keeps x as given and flips y, so row 0 of the grid ends up at the
 * top.
 */
using CyvoVia.Gourmania.View.Level.Utils;
using UnityEngine;
using Xunit;

namespace Gourmania.Tests.View
{
    [Collection("Engine")]
    public class LevelBackTests
    {
        [Fact]
        public void CellsStandUpsideDownOnAFieldWiderThanHigh()
        {
            var lObject = new GameObject("Back", typeof(MeshRenderer), typeof(MeshFilter));
            var lBack = lObject.AddComponent<LevelBack>();
            lBack.Cells = new[] { new Sprite() };

            // three columns, two rows: the top row (y 0) stands at 1, the bottom row at 0
            lBack.Generate(new[,] { { true, true }, { true, true }, { true, true } });

            // With a height of 2, local y is 2 - 1 - y: cell (2, 0) sits at (2, 1) and cell (0, 1)
            // at (0, 0).
            Assert.Equal(new Vector3(2, 1), lObject.transform.Find("Cell [2, 0]").localPosition);
            Assert.Equal(new Vector3(0, 0), lObject.transform.Find("Cell [0, 1]").localPosition);
            Object.DestroyImmediate(lObject);
        }
    }
}
