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
            return pScroll.DONormalizedPos(UnityUtils.GetNormalizedPosition(pScroll, pTarget), pDuration, pSnapping);
        }
    }
}
