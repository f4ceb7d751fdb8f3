/*
 * Orientation-aware container for the boosts panel. It forwards update, show, hide and lock calls
 * to each of its content views, and it turns their clicks into the Boost, BoostApply and
 * BoostCancel events with an open or close sound. Each public method calls Initialize before it
 * touches Contents or components. On creation every content builds its entries from Boosts, then
 * the panel grows in from a 400-unit size delta along the switcher's axis.
 */
namespace CyvoVia.Gourmania.View.Level.Panels
{
    using System;
    using System.Collections.Generic;

    using DG.Tweening;
    using CyvoVia.Gourmania.Model.Play.Boosts;
    using CyvoVia.Gourmania.Model.User.Items;
    using CyvoVia.Gourmania.View.Common.Container;

    using UnityEngine;
    using UnityEngine.UI;

    #region Type: LevelBoostsPanelView

    internal sealed class LevelBoostsPanelView : OrientationContainerView<LevelBoostsPanelContent>, ILevelBoostsPanelView
    {
        #region Instance Fields

        /// <summary>
        /// Filled lazily by the AudioSource property, and kept out of Unity serialization.
        /// </summary>
        [NonSerialized]
        private AudioSource mAudioSource;
        public AudioClip OpenSound;
        public AudioClip CloseSound;

        #endregion

        #region Properties

        /// <summary>
        /// Looks up the first AudioSource in the children on first use. It looks again on later
        /// calls while none has been found or the cached one has been destroyed, because Unity's ==
        /// null covers destroyed objects.
        /// </summary>
        private AudioSource AudioSource
        {
            get
            {
                if (mAudioSource == null)
                {
                    mAudioSource = GetComponentInChildren<AudioSource>();
                }
                return mAudioSource;
            }
        }

        /// <summary>
        /// Read by every content's CreateBoosts during OnCreateView, so it must be set before the
        /// view is created.
        /// </summary>
        public IList<UserItem> Boosts { get; set; }

        #endregion

        #region Public Events

        public event Action<UserItem> Boost;

        public event Action BoostApply;

        public event Action BoostCancel;

        #endregion

        #region Public Methods and Operators

        protected override void OnCreateView()
        {
            base.OnCreateView();

            Initialize();

            foreach (var lContent in Contents)
            {
                lContent.CreateBoosts();
            }

            RectTransform lRect = GetComponent<RectTransform>();
            // A horizontal layout starts 400 units wider and a vertical one 400 units taller.
            // After 0.1 s, sizeDelta eases to zero over 0.5 s, so the rect ends exactly matching
            // its anchors.
            lRect.sizeDelta = mSwitcher.IsHorizontal ? new Vector2(400f, 0f) : new Vector2(0f, 400f);
            lRect.DOSizeDelta(Vector2.zero, 0.5f).SetEase(Ease.OutSine).SetDelay(0.1f);
        }

        public void SetLock(bool pLock)
        {
            Initialize();

            // Disabling the raycaster stops all UI input on this panel while it is locked.
            GetComponent<GraphicRaycaster>().enabled = !pLock;
        }

        internal void OnBoost(UserItem pItem)
        {
            if (Boost != null)
            {
                Boost(pItem);
            }

            // The sound plays after the handlers have run, and also when nothing is subscribed.
            PlaySound(OpenSound);
        }

        internal void OnBoostApply()
        {
            if (BoostApply != null)
            {
                BoostApply();
            }

            PlaySound(CloseSound);
        }

        internal void OnBoostCancel()
        {
            if (BoostCancel != null)
            {
                BoostCancel();
            }

            PlaySound(CloseSound);
        }

        public void UpdateBoosts()
        {
            Initialize();

            foreach (var lContent in Contents)
            {
                lContent.UpdateBoosts();
            }
        }

        public void ShowBoost(PlayBoost pBoost)
        {
            Initialize();

            foreach (var lContent in Contents)
            {
                lContent.ShowBoost(pBoost);
            }
        }

        public void HideBoost()
        {
            Initialize();

            foreach (var lContent in Contents)
            {
                lContent.HideBoost();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Does nothing when no clip is given or no child AudioSource exists.
        /// </summary>
        private void PlaySound(AudioClip pClip)
        {
            if (pClip != null)
            {
                AudioSource lSource = AudioSource;
                if (lSource != null)
                {
                    lSource.PlayOneShot(pClip);
                }
            }
        }

        #endregion
    }

    #endregion
}
