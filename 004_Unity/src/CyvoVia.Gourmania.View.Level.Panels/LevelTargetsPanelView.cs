/*
 * Drives the in-level targets panel: it tallies collected objects per type, added megabooms and
 * boss help, and forwards each event to every orientation content view so they can redraw.
 * Counters live in this object and are exposed read-only, while each content only gets the event
 * and the type or amount involved. On creation it registers itself as the LevelView's targets
 * panel and slides in. A one-shot sound plays when a type first reaches its required count and
 * when boss help is used. Test-only cheats bump counters and raise events for outside listeners.
 */
using CyvoVia.Gourmania.View.Common.Container;
using CyvoVia.Core;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System;
using CyvoVia.Gourmania.Model.Play.Objects;
using CyvoVia.Gourmania.Model.Play.Field;

namespace CyvoVia.Gourmania.View.Level.Panels
{
    internal sealed class LevelTargetsPanelView : OrientationContainerView<LevelTargetsPanelContent>, ILevelTargetsPanelView, IDisposable
    {
        /// <summary>
        /// Per-type collected counts, keyed by the integer value of the object type; outside
        /// readers only get the read-only view through Collected.
        /// </summary>
        private readonly IDictionary<int, int> mCollected = new Dictionary<int, int>().AsDefaultable();
        private int mCollectedObjects;
        private int mAddedMegabooms;
        /// <summary>
        /// Looked up lazily by the AudioSource property rather than serialized.
        /// </summary>
        [NonSerialized]
        private AudioSource mAudioSource;
        public AudioClip TargetCompleteSound;
        public AudioClip BossHelpSound;

        public event Action MoveCheat;
        public event Action<int> TargetCheat;

        /// <summary>
        /// Finds the first AudioSource among the children on first use and caches it. Unity's null
        /// check makes it search again if the cached component was destroyed.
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

        public IDictionary<int, int> Collected
        {
            get { return mCollected.AsReadOnly(); }
        }

        public int CollectedObjects
        {
            get { return mCollectedObjects; }
        }

        public int AddedMegabooms
        {
            get { return mAddedMegabooms; }
        }

        public bool IsTest { get; set; }

        public PlayFieldStatistics Statistics { get; set; }

        /// <summary>
        /// Hooks into LevelView and animates the panel in. It starts 400 units oversized along the
        /// axis that matches the orientation (width when horizontal, height otherwise) and tweens
        /// back to zero over 0.5s after a 0.1s delay.
        /// </summary>
        protected override void OnCreateView()
        {
            base.OnCreateView();
            UnityEngine.Object.FindObjectOfType<LevelView>().TargetsPanel = this;

            RectTransform lRect = GetComponent<RectTransform>();
            lRect.sizeDelta = mSwitcher.IsHorizontal ? new Vector2(400, 0) : new Vector2(0, 400);
            lRect.DOSizeDelta(Vector2.zero, 0.5f).SetEase(Ease.OutSine).SetDelay(0.1f);
        }

        /// <summary>
        /// Clears the LevelView link before base teardown so the level does not keep pointing at a
        /// destroyed panel.
        /// </summary>
        protected override void OnDestroyView()
        {
            UnityEngine.Object.FindObjectOfType<LevelView>().TargetsPanel = null;
            base.OnDestroyView();
        }

        /// <summary>
        /// Turning off the GraphicRaycaster stops the panel's UI from receiving pointer input while
        /// locked.
        /// </summary>
        public void SetLock(bool pLock)
        {
            Initialize();

            GetComponent<GraphicRaycaster>().enabled = !pLock;
        }

        /// <summary>
        /// Each object counts as one plus its Increment. The sound fires only on the collect that
        /// crosses the requirement. Example: need 5 and count 4, collecting with increment 2 gives
        /// 6; 6 &gt;= 5 and 4 &lt; 5, so it fires, and a later step from 6 to 7 does not.
        /// </summary>
        public void OnCollect(PlayObject pObject)
        {
            int lType = (int)pObject.Type;
            int lIncrement = 1 + pObject.Increment;

            mCollected[lType] += lIncrement;
            mCollectedObjects += lIncrement;

            int lCount = Collected[lType];
            int lNeed = Statistics.Level.Targets.NeedObjects[lType];

            if (lCount >= lNeed && lCount - lIncrement < lNeed)
            {
                OnTargetComplete(lType);
            }

            // Called before Contents is iterated, here and in the other notification methods.
            Initialize();

            foreach (LevelTargetsPanelContent lContent in Contents)
            {
                lContent.OnCollect(lType);
            }
        }

        public void OnAdded(PlayObject pObject)
        {
            if (pObject is PlayObjectMegaBoom)
            {
                mAddedMegabooms++;
            }

            Initialize();

            foreach (LevelTargetsPanelContent lContent in Contents)
            {
                lContent.OnAdded(pObject);
            }
        }

        /// <summary>
        /// Help is added under key 99 and into the object total, then the help sound plays.
        /// </summary>
        public void OnBossHelpUse(int pHelp)
        {
            mCollected[99] += pHelp;
            mCollectedObjects += pHelp;

            PlaySound(BossHelpSound);

            Initialize();

            foreach (LevelTargetsPanelContent lContent in Contents)
            {
                lContent.OnBossHelpUse(pHelp);
            }
        }

        public void UpdateStatistics()
        {
            Initialize();

            foreach (LevelTargetsPanelContent lContent in Contents)
            {
                lContent.UpdateStatistics();
            }
        }

        internal void OnMoveCheat()
        {
            if (!IsTest) return;

            if (MoveCheat != null)
            {
                MoveCheat();
            }
        }

        /// <summary>
        /// Ignored unless IsTest. It adds exactly one to the type, notifies the contents as a
        /// normal collect, then raises TargetCheat; no completion sound is checked here.
        /// </summary>
        internal void OnTargetCheat(int pType)
        {
            if (!IsTest) return;

            mCollected[pType]++;
            mCollectedObjects++;

            foreach (LevelTargetsPanelContent lContent in Contents)
            {
                lContent.OnCollect(pType);
            }

            if (TargetCheat != null)
            {
                TargetCheat(pType);
            }
        }

        internal void OnTargetComplete(int pType)
        {
            PlaySound(TargetCompleteSound);
        }

        /// <summary>
        /// Stays silent if the clip is unassigned or no child AudioSource exists.
        /// </summary>
        private void PlaySound(AudioClip pClip)
        {
            if (pClip != null)
            {
                AudioSource lAudioSource = AudioSource;

                if (lAudioSource != null)
                {
                    lAudioSource.PlayOneShot(pClip);
                }
            }
        }
    }
}
