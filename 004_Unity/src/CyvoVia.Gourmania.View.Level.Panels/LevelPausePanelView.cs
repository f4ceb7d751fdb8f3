/*
 * Pause panel that shows lives, currency and the music and sound toggles, and raises Leave, Bank
 * and LivesAdd when its buttons are pressed. Callers set Currency, Lives and LifeTime and then
 * call UpdateValues to push them to the widgets. The first push sets the currency directly and
 * later pushes animate it. The toggles write straight to the AudioManager volumes, using only 1 or
 * 0. On Awake the pause button pops in with an elastic scale tween.
 */
namespace CyvoVia.Gourmania.View.Level.Panels
{
    using System;

    using DG.Tweening;
    using CyvoVia.Core;
    using CyvoVia.Gourmania.View.Area;
    using CyvoVia.Gourmania.View.Core;
    using CyvoVia.Gourmania.View.Interface;

    using UnityEngine;
    using UnityEngine.UI;

    #region Type: LevelPausePanelView

    internal sealed class LevelPausePanelView : View, ILevelPausePanelView
    {
        #region Instance Fields

        /// <summary>
        /// False until the first UpdateValues, which decides whether currency is set instantly or
        /// animated.
        /// </summary>
        private bool mInitializeValues;
        public AreaTopPanelView.LivesPanelValues LivesPanel;
        public TextValue CurrencyText;
        public GameObject MusicToggle;
        public GameObject SoundToggle;

        #endregion

        #region Properties

        public int Currency { get; set; }

        public int Lives { get; set; }

        public long LifeTime { get; set; }

        #endregion

        #region Public Events

        public event Action Leave;

        public event Action Bank;

        public event Action LivesAdd;

        #endregion

        #region Methods

        protected override void Awake()
        {
            base.Awake();

            Transform lButton = transform.Find("Pause Button");

            // The button's Animator is switched off during the pop-in so it cannot overwrite the
            // scale tween, and it is switched back on when the tween completes.
            Animator lAnimator = lButton.GetComponent<Animator>();
            if (lAnimator != null)
            {
                lAnimator.enabled = false;
            }

            // The scale starts at zero and grows to 1 over 0.8 s after a 0.5 s delay.
            lButton.localScale = Vector3.zero;

            lButton.DOScale(1f, 0.8f)
                    .SetEase(Ease.OutElastic)
                    .SetDelay(0.5f)
                    .OnComplete(
                            delegate
                            {
                                if (lAnimator != null)
                                {
                                    lAnimator.enabled = true;
                                }
                            });
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            // A toggle shows on when the volume rounds to at least 1, so 0.4 shows off and 0.6
            // shows on.
            AreaTopPanelView.SetButtonToggle(MusicToggle, Mathf.RoundToInt(AudioManager.Instance.musicVolume) > 0);
            AreaTopPanelView.SetButtonToggle(SoundToggle, Mathf.RoundToInt(AudioManager.Instance.soundVolume) > 0);
        }

        public void SetLock(bool pLock)
        {
            GetComponent<GraphicRaycaster>().enabled = !pLock;
        }

        public void UpdateValues()
        {
            AreaTopPanelView.UpdateLives(LivesPanel, Lives, LifeTime);

            if (mInitializeValues)
            {
                // Any running currency tween is stopped before a new 0.5 s one starts toward
                // Currency, so two tweens never fight over the text.
                CurrencyText.DOKill();
                UnityUtils.DOValue(CurrencyText, Currency, 0.5f);
            }
            else
            {
                CurrencyText.value = Currency;
            }

            mInitializeValues = true;
        }

        public void OnLeave()
        {
            if (Leave != null)
            {
                Leave();
            }
        }

        public void OnBank()
        {
            if (Bank != null)
            {
                Bank();
            }
        }

        public void OnLivesAdd()
        {
            if (LivesAdd != null)
            {
                LivesAdd();
            }
        }

        public void OnMusic(bool pEnable)
        {
            // Music is either full or muted. OnCreateView reads the same value back through
            // rounding.
            AudioManager.Instance.musicVolume = pEnable ? 1f : 0f;
        }

        public void OnSound(bool pEnable)
        {
            AudioManager.Instance.soundVolume = pEnable ? 1f : 0f;
        }

        #endregion
    }

    #endregion
}
