/*
 * Shows the level-start ribbon listing each required target as an animated icon with its count. It
 * picks the normal or boss layout from the level type. For boss levels it shows either the fox or
 * the portrait matching the level's fair. Opening is delayed 1.5s, closing is scheduled 2s after
 * creation, and once opened it unloads unused assets and forces a garbage collection.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Static.Levels;
using CyvoVia.Gourmania.Model.Static.Levels.Elements;

namespace CyvoVia.Gourmania.View.Level.Ribbons
{
    internal sealed class LevelTargetsRibbon : Window, ILevelTargetsRibbon
    {
        public GameObject TargetPlacerPrefab;

        public GameObject ContainerNormal;
        public GameObject ContainerFox;
        public Transform BossFox;
        public Transform[] BossFairs;

        public Text BossTitleText;

        public CyvoVia.Gourmania.Model.Static.Levels.Level Level { get; set; }

        /// <summary>
        /// For boss levels with a fair, the fox is hidden and the shared parent of the fair
        /// portraits is shown. The portrait at index Fair.Id - 1 is activated, so fair 1 uses
        /// element 0.
        /// </summary>
        protected override void OnCreateView()
        {
            base.OnCreateView();

            ContainerNormal.SetActive(Level.Type != LevelType.Boss);
            ContainerFox.SetActive(Level.Type == LevelType.Boss);
            if (Level.Type == LevelType.Boss)
            {
                if (Level.Fair != null)
                {
                    BossFox.gameObject.SetActive(false);
                    BossFairs[0].parent.gameObject.SetActive(true);
                    BossFairs[Level.Fair.Id - 1].gameObject.SetActive(true);
                }
                else
                {
                    BossFox.gameObject.SetActive(true);
                }
            }

            CreateTargets();

            // Invoke looks the method up by name, so renaming OnClose or BaseOpen silently breaks
            // the timed close and open.
            Invoke("OnClose", 2);
        }

        public override void Open()
        {
            Invoke("BaseOpen", 1.5f);
        }

        private void BaseOpen()
        {
            base.Open();
        }

        protected override void OnOpenedEvent()
        {
            base.OnOpenedEvent();

            UnityEngine.Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }

        /// <summary>
        /// Fair levels get a per-fair title key with the id appended, for example id 2 gives the
        /// key ending in _2.
        /// </summary>
        protected override void OnLocalize()
        {
            if (Level.Fair != null)
            {
                BossTitleText.text = ViewUtils.Translate("ribbon_start_boss_title_" + Level.Fair.Id);
            }
            else
            {
                BossTitleText.text = ViewUtils.Translate("ribbon_start_boss_title");
            }
        }

        /// <summary>
        /// Squash-and-stretch relative to the starting x scale, with each step taking 0.4s. With
        /// scale 1.5 it goes to (1.65, 1.2), then (1.35, 1.8), then back to 1.5. Targeting the
        /// transform lets tweens be killed by transform.
        /// </summary>
        private Sequence TargetTween(Transform pTransform)
        {
            float lScale = pTransform.localScale.x;

            Sequence lSequence = DOTween.Sequence();
            lSequence.SetTarget(pTransform);
            lSequence.Append(pTransform.DOScale(new Vector3(1.1f, 0.8f, 1) * lScale, 0.4f));
            lSequence.Append(pTransform.DOScale(new Vector3(0.9f, 1.2f, 1) * lScale, 0.4f));
            lSequence.Append(pTransform.DOScale(new Vector3(1, 1, 1) * lScale, 0.4f));

            return lSequence;
        }

        private void CreateTargets()
        {
            int lIndex = 0;
            GameObject lContainer = Level.Type == LevelType.Boss ? ContainerFox : ContainerNormal;

            // Targets whose sprite is missing are skipped without advancing lIndex, so the
            // remaining icons keep an even 0.2s stagger: the third shown icon starts after 0.4s.
            foreach (var lKvp in Level.Targets.NeedObjects)
            {
                bool lIsCollection = Level.Type == LevelType.Collection &&
                                     Level.Targets.IsCollectionObject((LevelElementType)lKvp.Key);
                Sprite lSprite = lIsCollection ? ViewUtils.GetCollectionSprite(Level.Id) : ViewUtils.GetObjectSprite(lKvp.Key);
                    
                if (lSprite == null)
                {
                    Log.Warning("LevelTargets", "Sprite for " + lKvp.Key + " not found");
                    continue;
                }

                GameObject lTargetPlacer = Instantiate(TargetPlacerPrefab);
                lTargetPlacer.name = string.Format("Object {0}", lKvp.Key);
                lTargetPlacer.transform.SetParent(lContainer.transform.Find("Targets/Grid"), false);

                Image lImage = lTargetPlacer.GetComponentsInChildren<Image>(true)[0];
                lImage.sprite = lSprite;
                // Collection icons are enlarged before TargetTween reads localScale.x, so their
                // wobble is around 1.5.
                lImage.transform.localScale = lIsCollection ? Vector3.one*1.5f : Vector3.one;
                TargetTween(lImage.transform).PrependInterval(0.2f*lIndex++);

                Text lText = lTargetPlacer.GetComponentsInChildren<Text>(true)[0];
                // Boss layouts hide the number and show only the icon.
                if (Level.Type != LevelType.Boss)
                {
                    lText.text = string.Format("{0}", lKvp.Value);
                }
                else
                {
                    lText.gameObject.SetActive(false);
                }
            }
        }
    }
}
