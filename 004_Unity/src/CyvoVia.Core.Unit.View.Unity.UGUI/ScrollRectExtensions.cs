/*
 * Scroll tween that uses DOTween to bring a target to the middle of a ScrollRect.
 */
namespace CyvoVia.Core.Unit.View.Unity.UGUI
{
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    public static class ScrollRectExtensions
    {
        /// <summary>
        /// Scrolls until the target is in the middle of the view.
        /// </summary>
        public static Tweener DONormalizedPosition(this ScrollRect pScroll, Transform pTarget, float pDuration, bool pSnapping)
        {
            Vector2 lEnd = UnityUtils.GetNormalizedPosition(pScroll, pTarget);

            return DOTween.To(() => pScroll.normalizedPosition, i =>
            {
                // With snapping, each axis is rounded to a whole number as it moves, and
                // Math.Round rounds halves to even; 0.4 shows 0, 0.5 shows 0 and 0.6 shows 1.
                pScroll.normalizedPosition = pSnapping ? new Vector2((float)System.Math.Round(i.x), (float)System.Math.Round(i.y)) : i;
            }, lEnd, pDuration).SetTarget(pScroll);
        }
    }
}
