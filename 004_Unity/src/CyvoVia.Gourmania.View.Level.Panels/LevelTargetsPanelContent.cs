/*
 * Level HUD content. On creation it builds one target icon per needed object type, places three
 * star markers along the score bar, and sets up the boss fox. Afterwards OnCollect, OnAdded,
 * OnBossHelpUse and UpdateStatistics keep the moves, score, boss health and target counters in
 * step with the container's statistics. UpdateScoreBar and UpdateHealthBar turn a bar value into
 * its label and star states. On boss levels the health bar replaces the score bar while objects
 * remain to be collected, and the fox animator's state follows the score percent.
 */
namespace CyvoVia.Gourmania.View.Level.Panels
{
    using System;
    using System.Collections.Generic;

    using DG.Tweening;

    using CyvoVia.Core;
    using CyvoVia.Gourmania.Model.Play.Field;
    using CyvoVia.Gourmania.Model.Play.Objects;
    using CyvoVia.Gourmania.Model.Static.Levels;
    using CyvoVia.Gourmania.Model.Static.Levels.Elements;
    using CyvoVia.Gourmania.View.Common.Container;

    using UnityEngine;
    using UnityEngine.UI;

    #region Type: LevelTargetsPanelContent

    internal sealed class LevelTargetsPanelContent : ContentView<LevelTargetsPanelView>
    {
        #region Public Fields

        public Text MovesText;
        public Slider ScoreBar;
        public Text ScoreBarText;
        public Slider HealthBar;
        public Text HealthBarText;
        public GameObject[] FoxObjects;
        public Animator FoxAnimator;
        public Animator MouseAttackAnimator;
        public Toggle[] Stars;
        public Transform TargetsLayout;
        public GameObject TargetPlacerPrefab;

        #endregion

        #region Instance Fields

        /// <summary>
        /// Maps object type to its spawned target and is filled in OnCreateView. Types without a
        /// sprite are never added, so GetTarget returns null for them and UpdateTarget ignores
        /// them.
        /// </summary>
        private readonly IDictionary<int, GameObject> mTargets = new Dictionary<int, GameObject>();

        #endregion

        #region Public Properties

        public PlayFieldStatistics Statistics
        {
            get { return Container.Statistics; }
        }

        public LevelTargets Targets
        {
            get { return Statistics.Level.Targets; }
        }

        #endregion

        #region Public Methods and Operators

        protected override void OnCreateView()
        {
            base.OnCreateView();

            UpdateBars();

            if (FoxObjects != null)
            {
                foreach (GameObject lObject in FoxObjects)
                {
                    lObject.SetActive(Statistics.Level.Type == LevelType.Boss);
                }
            }

            // In test mode the moves counter's parent, and below each target, become
            // click-to-cheat buttons.
            if (Container.IsTest)
            {
                MovesText.transform.parent.gameObject.AddClickListener(() => Container.OnMoveCheat());
            }

            foreach (KeyValuePair<int, int> lPair in Targets.NeedObjects)
            {
                // iType is a fresh local on each pass, so each target's click lambda captures its
                // own type.
                int iType = lPair.Key;

                // On collection levels, collection-object targets use the level's collection
                // sprite, and every other target uses its type's sprite.
                bool lIsCollection = Statistics.Level.Type == LevelType.Collection &&
                                          Statistics.Level.Targets.IsCollectionObject((LevelElementType)iType);

                Sprite lSprite = lIsCollection
                                     ? ViewUtils.GetCollectionSprite(Statistics.Level.Id)
                                     : ViewUtils.GetObjectSprite(iType);
                if (lSprite == null)
                {
                    Log.Warning("LevelTargets", "Sprite for " + iType + " not found");
                    continue;
                }

                GameObject lTargetGameObject = Instantiate(TargetPlacerPrefab);
                lTargetGameObject.name = string.Format("Object {0}", iType);

                Image lTargetImage = lTargetGameObject.GetComponentInChildren<Image>();
                lTargetImage.sprite = lSprite;

                lTargetGameObject.transform.SetParent(TargetsLayout, false);

                if (Container.IsTest)
                {
                    lTargetGameObject.AddClickListener(() => Container.OnTargetCheat(iType));
                }

                mTargets.Add(iType, lTargetGameObject);

                // Called only after the Add, because UpdateTarget finds the target through
                // mTargets.
                UpdateTarget(iType);
            }

            // Star markers and bar ranges are set up only when exactly three stars are configured.
            if (Stars != null && Stars.Length == 3)
            {
                int lMin = 0;
                // lMid is the smaller gap between consecutive star thresholds. Below 10, the bar's
                // minimum is raised to spread close stars apart: thresholds 40, 45 and 60 give
                // gaps 5 and 15, so lMid is 5 and lMin is round(0.5 × 60) = 30.
                int lMid = Math.Min(Targets.Stars[2] - Targets.Stars[1], Targets.Stars[1] - Targets.Stars[0]);
                if (lMid < 10)
                {
                    lMin = Mathf.RoundToInt((1f - lMid / 10f) * Targets.Stars[2]);
                }
                int lMax = Targets.Stars[2];

                ScoreBar.minValue = lMin;
                // The maximum is stretched by 1/anchorMax.y of the stars' parent, so the top
                // threshold sits where that parent ends. With anchorMax.y 0.8 and lMax 60,
                // maxValue is 75.
                ScoreBar.maxValue = lMax * (1f / ((RectTransform)Stars[0].transform.parent).anchorMax.y);
                ScoreBar.value = Statistics.Percent;
                // The change event is invoked by hand so listeners also run for the initial value,
                // since Slider does not notify when the value is unchanged.
                ScoreBar.onValueChanged.Invoke(ScoreBar.value);

                if (Statistics.Level.Type == LevelType.Boss)
                {
                    HealthBar.minValue = 0;
                    HealthBar.maxValue = Statistics.NeededObjects;
                    HealthBar.value = Statistics.ObjectsLeft;
                    HealthBar.onValueChanged.Invoke(HealthBar.value);

                    FoxAnimator.SetInteger("State", GetFoxState());
                }

                for (int i = 0; i < 3; i++)
                {
                    // The threshold's normalised place in [lMin, lMax]. In the example above, 45
                    // gives (45 − 30) / 30 = 0.5.
                    float lPos = (Targets.Stars[i] - lMin) / (float)(lMax - lMin);

                    // Vertical bars place the star along y centred at x 0.5, and horizontal bars
                    // along x centred at y 0.5.
                    Vector2 lRelPos = ScoreBar.direction == Slider.Direction.BottomToTop ||
                                      ScoreBar.direction == Slider.Direction.TopToBottom
                                          ? new Vector2(0.5f, lPos)
                                          : new Vector2(lPos, 0.5f);

                    RectTransform lRect = (RectTransform)Stars[i].transform;
                    lRect.anchorMin = lRect.anchorMax = lRelPos;
                }
            }
        }

        public GameObject GetTarget(int pType)
        {
            // Boss levels have a single target for every type, the fox animator's parent object.
            if (Statistics.Level.Type != LevelType.Boss)
            {
                GameObject lTarget;
                if (mTargets.TryGetValue(pType, out lTarget))
                {
                    return lTarget;
                }
            }
            else
            {
                return FoxAnimator.transform.parent.gameObject;
            }

            return null;
        }

        public void OnCollect(int pType)
        {
            UpdateTarget(pType);

            ScoreBar.DOKill(false);
            // The earlier tween is killed so the bar eases over 0.5 s from its current value to
            // the new percent.
            ScoreBar.DOValue(Statistics.GetPercent(Container.CollectedObjects), 0.5f);

            if (Statistics.Level.Type == LevelType.Boss)
            {
                HealthBar.DOKill(false);
                // Health is the count of needed objects still left, clamped at zero.
                HealthBar.DOValue(Math.Max(0, Statistics.NeededObjects - Container.CollectedObjects), 0.5f);

                // Triggers are set only while the fox is active in the hierarchy.
                if (FoxAnimator.gameObject.activeInHierarchy)
                {
                    FoxAnimator.SetTrigger("Damage");
                    FoxAnimator.SetInteger("State", GetFoxState());
                }
            }
        }

        public void OnAdded(PlayObject pObject)
        {
            UpdateBars();
            UpdateMoves();
        }

        public void OnBossHelpUse(int pHelp)
        {
            ScoreBar.DOKill(false);
            ScoreBar.DOValue(Statistics.GetPercent(Container.CollectedObjects), 0.5f);

            if (Statistics.Level.Type == LevelType.Boss)
            {
                HealthBar.DOKill(false);
                HealthBar.DOValue(Math.Max(0, Statistics.NeededObjects - Container.CollectedObjects), 0.5f);

                if (MouseAttackAnimator.gameObject.activeInHierarchy)
                {
                    MouseAttackAnimator.SetTrigger("Damage");
                }
            }
        }

        public void UpdateStatistics()
        {
            UpdateBars();
            UpdateMoves();
        }

        public void UpdateScoreBar(float pValue)
        {
            // The label and stars never go past the real percent. A star turns on once its
            // threshold is at or below the value.
            pValue = Mathf.Min(pValue, Statistics.Percent);
            ScoreBarText.text = string.Format("{0}%", Mathf.RoundToInt(pValue));

            if (Stars != null && Stars.Length == 3)
            {
                for (int i = 0; i < 3; i++)
                {
                    Stars[i].isOn = Targets.Stars[i] <= pValue;
                }
            }
        }

        public void UpdateHealthBar(float pValue)
        {
            HealthBarText.text = string.Format("{0}", Mathf.RoundToInt(pValue));
        }

        #endregion

        #region Methods

        private void UpdateTarget(int pType)
        {
            GameObject lTargetParent;
            if (mTargets.TryGetValue(pType, out lTargetParent))
            {
                // The first Text in the children, inactive ones included, is the counter. The
                // "Complete" child is the tick shown when the target is met.
                Text lTargetText = lTargetParent.GetComponentsInChildren<Text>(true)[0];
                Transform lTargetStar = lTargetParent.transform.Find("Complete");

                if (Statistics.Level.Type != LevelType.Boss)
                {
                    int lCollected = Container.Collected[pType];
                    int lNeeded = Targets.NeedObjects[pType];

                    lTargetText.text = string.Format("{0}/{1}", lCollected, lNeeded);
                    lTargetStar.gameObject.SetActive(lCollected >= lNeeded);
                }
                else
                {
                    // On boss levels each target hides both its counter and its tick.
                    lTargetText.gameObject.SetActive(false);
                    lTargetStar.gameObject.SetActive(false);
                }
            }
        }

        private void UpdateMoves()
        {
            // Shows moves left minus added megabooms, never below zero: 3 moves with 5 megabooms
            // shows 0.
            MovesText.text = string.Format("{0}", Mathf.Max(Statistics.MovesLeft - Container.AddedMegabooms, 0));
        }

        private void UpdateBars()
        {
            // Fox mode lasts while a boss level still has objects to collect. Once
            // CollectedObjects reaches NeededObjects, the score bar returns.
            bool lFoxMode = Statistics.Level.Type == LevelType.Boss &&
                            Container.CollectedObjects < Statistics.NeededObjects;

            ScoreBar.gameObject.SetActive(!lFoxMode);
            HealthBar.gameObject.SetActive(lFoxMode);
        }

        private int GetFoxState()
        {
            // Above 70 gives state 3, 41 to 70 gives 2, and anything lower gives 1. A score of
            // exactly 70 gives 2.
            int lScore = Statistics.GetPercent(Container.CollectedObjects);

            if (lScore > 70)
            {
                return 3;
            }
            if (lScore > 40)
            {
                return 2;
            }
            return 1;
        }

        #endregion
    }

    #endregion
}
