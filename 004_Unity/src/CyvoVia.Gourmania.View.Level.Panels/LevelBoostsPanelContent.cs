/*
 * Builds one clickable entry per boost item the container supplies and routes entry clicks, apply
 * and cancel back to that container. Entries are stored by item id, so UpdateBoosts can refresh
 * the ones CreateBoosts made. It has nothing to refresh until CreateBoosts has run. Showing a
 * boost slides the boosts strip out and a confirm panel in with DOTween anchor tweens offset by
 * HideDiff, and hiding reverses the slide.
 */
namespace CyvoVia.Gourmania.View.Level.Panels
{
    using System;
    using System.Collections.Generic;

    using DG.Tweening;

    using CyvoVia.Core;
    using CyvoVia.Gourmania.Model.Play.Boosts;
    using CyvoVia.Gourmania.Model.User.Items;
    using CyvoVia.Gourmania.View.Common.Container;

    using UnityEngine;
    using UnityEngine.UI;

    #region Type: LevelBoostsPanelContent

    internal sealed class LevelBoostsPanelContent : ContentView<LevelBoostsPanelView>
    {
        #region Public Fields

        public Transform BoostsLayout;
        public GameObject BoostPlacerPrefab;
        public Image ConfirmBoost;
        public RectTransform Boosts;
        public RectTransform Confirm;

        #endregion

        #region Instance Fields

        /// <summary>
        /// Keyed by item id and filled only by CreateBoosts. Dictionary.Add throws on a repeated
        /// id, after that entry's object has already been instantiated.
        /// </summary>
        private readonly IDictionary<int, LevelBoostEntry> mEntries = new Dictionary<int, LevelBoostEntry>();

        #endregion

        #region Public Properties

        public IDictionary<int, LevelBoostEntry> Entries
        {
            get { return mEntries; }
        }

        #endregion

        #region Public Methods and Operators

        public void OnBoost(UserItem pItem)
        {
            Container.OnBoost(pItem);
        }

        public void OnBoostApply()
        {
            Container.OnBoostApply();
        }

        public void OnBoostCancel()
        {
            Container.OnBoostCancel();
        }

        public void UpdateBoosts()
        {
            foreach (var lEntry in mEntries)
            {
                lEntry.Value.OnChange();
            }
        }

        public void ShowBoost(PlayBoost pBoost)
        {
            // The sprite is set before the toggle so the confirm panel already shows the chosen
            // boost when it starts sliding in.
            ConfirmBoost.sprite = ViewUtils.GetBoostSprite(pBoost.Item.Id);

            TogglePanel(true);
        }

        public void HideBoost()
        {
            TogglePanel(false);
        }

        /// <summary>
        /// Each call adds new entries, so calling it again with the same boost list throws on the
        /// first repeated id.
        /// </summary>
        public void CreateBoosts()
        {
            foreach (var lBoost in Container.Boosts)
            {
                GameObject lEntryGameObject = Instantiate(BoostPlacerPrefab);
                lEntryGameObject.name = BoostPlacerPrefab.name + " " + lBoost.Id;

                LevelBoostEntry lBoostEntry = lEntryGameObject.GetComponentInChildren<LevelBoostEntry>();
                // UpdateBoost subscribes OnBoost to the entry's Click, so a click runs entry, then
                // OnBoost, then Container.OnBoost.
                UpdateBoost(lBoostEntry, lBoost);

                mEntries.Add(lBoost.Id, lBoostEntry);
                // worldPositionStays is false so the prefab keeps its local layout values under
                // the layout group.
                lEntryGameObject.transform.SetParent(BoostsLayout, false);
            }
        }

        /// <summary>
        /// Anchor offset of a hidden panel. With the default zero, the tween has no distance to
        /// move and only the active and interactable switches in the callbacks have an effect.
        /// </summary>
        public Vector2 HideDiff = Vector2.zero;

        #endregion

        #region Methods

        private void UpdateBoost(LevelBoostEntry pEntry, UserItem pBoost)
        {
            pEntry.Avalible = pBoost.IsAvalible;
            pEntry.MayUse = true;
            pEntry.Entry = pBoost;
            // This adds one more handler each time it runs, and here it runs once for each newly
            // created entry.
            pEntry.Click += OnBoost;
        }

        private void TogglePanel(bool pShowConfirm)
        {
            // Either panel may be left unassigned, and that side is then simply not animated.
            if (Boosts != null)
            {
                TogglePanel(Boosts, !pShowConfirm, HideDiff, 0.5f);
            }
            if (Confirm != null)
            {
                TogglePanel(Confirm, pShowConfirm, HideDiff, 0.5f);
            }
        }

        /// <summary>
        /// Slides a panel between the full-stretch anchors (0,0)-(1,1) and the same anchors shifted
        /// by pHideDiff. With pHideDiff (0,-1), showing starts at (0,-1)-(1,0) and ends at
        /// (0,0)-(1,1), so the panel rises from below. Hiding runs the reverse.
        /// </summary>
        private static Tween TogglePanel(RectTransform pPanel, bool pShow, Vector2 pHideDiff, float pDuration)
        {
            // DOKill(false) stops a running tween without completing it, so an interrupted hide
            // never reaches its deactivate callback.
            pPanel.DOKill(false);

            CanvasGroup lGroup = pPanel.GetComponent<CanvasGroup>();

            // The start anchors are applied at once so the panel jumps to its start position, and
            // OnStart applies them again when the tween begins.
            Vector2 lStartMin = pPanel.anchorMin = pShow ? Vector2.zero + pHideDiff : Vector2.zero;
            Vector2 lStartMax = pPanel.anchorMax = pShow ? Vector2.one + pHideDiff : Vector2.one;

            return
                pPanel.DOAnchor(
                        pShow ? Vector2.zero : (Vector2.zero + pHideDiff),
                        pShow ? Vector2.one : (Vector2.one + pHideDiff),
                        pDuration)
                    .SetEase(pShow ? Ease.OutSine : Ease.InSine)
                    .OnStart(delegate
                    {
                        pPanel.anchorMin = lStartMin;
                        pPanel.anchorMax = lStartMax;

                        // A shown panel is activated at the start so it is visible while sliding.
                        // A hidden panel is deactivated only on completion.
                        if (pShow)
                        {
                            pPanel.gameObject.SetActive(true);
                        }

                        // Clicks are blocked during the slide, and on completion the panel is
                        // interactable only if it was shown.
                        lGroup.interactable = false;
                    })
                    .OnComplete(delegate
                    {
                        if (!pShow)
                        {
                            pPanel.gameObject.SetActive(false);
                        }

                        lGroup.interactable = pShow;
                    });
        }

        #endregion
    }

    #endregion
}
