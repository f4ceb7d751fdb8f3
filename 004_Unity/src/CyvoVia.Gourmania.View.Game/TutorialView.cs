/*
 * Tutorial overlay. It localizes a description keyed by the step's level and part. At creation it
 * places one MaskCellPrefab copy under MaskLayout for every open position of Mask, scanning the
 * largest level size. OnContinue raises Continue.
 */
using System;
using CyvoVia.Gourmania.Model.Static.Levels;
using CyvoVia.Gourmania.Model.Static.Tutorials;
using UnityEngine;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Game
{
    sealed class TutorialView : View, ITutorialView
    {
        public Text Description;
        public Transform MaskLayout;
        public GameObject MaskCellPrefab;

        public TutorialStep Step { get; set; }
        public LevelMask Mask { get; set; }

        public event Action Continue;

        protected override void OnCreateView()
        {
            base.OnCreateView();

            if (Mask == null || MaskLayout == null || MaskCellPrefab == null)
            {
                return;
            }

            // the open cells, laid out as the level field lays out its cells
            for (int x = 0; x < Model.Static.Levels.Level.MaxSize.x; x++)
            {
                for (int y = 0; y < Model.Static.Levels.Level.MaxSize.y; y++)
                {
                    if (!Mask[x, y])
                    {
                        continue;
                    }

                    var lCell = Instantiate(MaskCellPrefab);
                    lCell.name = string.Format("Cell [{0}, {1}]", x, y);
                    lCell.transform.SetParent(MaskLayout, false);
                    // Each cell takes one local unit and rows go downward, so cell (2, 3) sits at
                    // (2, -3, 0).
                    lCell.transform.localPosition = new Vector3(x, -y);
                }
            }
        }

        protected override void OnLocalize()
        {
            base.OnLocalize();

            if (Description != null)
            {
                // Level is inserted before Part, so values 4 and 2 give the key tutorial_4_2. Step
                // must be set before localizing.
                Description.text = ViewUtils.Translate(string.Format("tutorial_{0}_{1}", Step.Level, Step.Part));
            }
        }

        public void OnContinue()
        {
            if (Continue != null)
            {
                Continue();
            }
        }
    }
}
