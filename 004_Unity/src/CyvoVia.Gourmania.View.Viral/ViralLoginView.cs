/*
 * Base view for the social login controls. OnLogin and OnLogout forward button presses to their
 * events, and UpdateLogged swaps which button is shown with a scale animation. The swap runs as a
 * coroutine that first shrinks and hides the outgoing button, then activates and pops in the
 * incoming one. Each step waits for its DOTween tween to finish before the next begins.
 */
using System;
using System.Collections;
using DG.Tweening;
using CyvoVia.Gourmania.View;
using UnityEngine;

namespace CyvoVia.Gourmania.View.Viral
{
    abstract class ViralLoginView : View, IViralLoginView
    {
        public GameObject LoginButton;
        public GameObject LogoutButton;

        public event Action Login;
        public event Action Logout;

        public void OnLogin()
        {
            if (Login != null)
            {
                Login();
            }
        }

        public void OnLogout()
        {
            if (Logout != null)
            {
                Logout();
            }
        }

        public virtual void UpdateLogged(bool pIsLogged)
        {
            StartCoroutine(UpdateViralButtons(pIsLogged));
        }

        /// <summary>
        /// Because the steps yield in sequence, the two buttons in one swap never animate at the
        /// same time. Logged in hides Login and then shows Logout; logged out does the reverse.
        /// </summary>
        private IEnumerator UpdateViralButtons(bool pIsLogged)
        {
            if (pIsLogged)
            {
                yield return StartCoroutine(DisableButton(LoginButton));
                yield return StartCoroutine(EnableButton(LogoutButton));
            }
            else
            {
                yield return StartCoroutine(DisableButton(LogoutButton));
                yield return StartCoroutine(EnableButton(LoginButton));
            }
        }

        protected IEnumerator EnableButton(GameObject pButton)
        {
            if (pButton == null)
            {
                yield break;
            }
            pButton.SetActive(true);
            var lAnimator = pButton.GetComponent<Animator>();
            // Disabling the Animator leaves the tween as the only thing changing the scale; the
            // Animator is re-enabled once the tween completes.
            if (lAnimator != null)
            {
                lAnimator.enabled = false;
            }
            pButton.transform.localScale = Vector3.zero;
            // Grows from zero to full size over 0.8 seconds with an elastic overshoot, and replays
            // even when the button was already active.
            var lTween = pButton.transform.DOScale(1f, 0.8f).SetEase(Ease.OutElastic);
            yield return lTween.WaitForCompletion();
            if (lAnimator != null)
            {
                lAnimator.enabled = true;
            }
        }

        protected IEnumerator DisableButton(GameObject pButton)
        {
            // A button that is already hidden is skipped, so the swap goes straight to showing the
            // other one.
            if (pButton == null || !pButton.activeSelf)
            {
                yield break;
            }
            var lAnimator = pButton.GetComponent<Animator>();
            if (lAnimator != null)
            {
                lAnimator.enabled = false;
            }
            pButton.transform.localScale = Vector3.one;
            // Shrinks from full size to zero over 0.4 seconds, and the button is deactivated only
            // after the tween finishes.
            var lTween = pButton.transform.DOScale(0f, 0.4f).SetEase(Ease.InQuad);
            yield return lTween.WaitForCompletion();
            if (lAnimator != null)
            {
                lAnimator.enabled = true;
            }
            pButton.SetActive(false);
        }
    }
}
