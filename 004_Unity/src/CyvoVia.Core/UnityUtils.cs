/*
 * Unity helpers for layers and renderer sorting, resetting and copying transforms, and a click
 * hook backed by a private pointer handler. They also give orthographic camera bounds and the
 * scroll-centring maths that ScrollRectExtensions uses. The remaining helpers are DOTween tweens
 * for a TextValue and for RectTransform anchors.
 */
namespace CyvoVia.Core
{
    using System;
    using CyvoVia.Core.Math;
    using CyvoVia.Gourmania.View.Interface;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>
    /// Unity helpers: layers, sorting, transforms and the tweens DOTween has no shortcut for.
    /// </summary>
    public static class UnityUtils
    {
        /// <summary>
        /// Unity's built-in layer indices for Default and UI.
        /// </summary>
        public const int LayerDefault = 0;
        public const int LayerUI = 5;

        public static void SetLayer(this GameObject pObject, int pLayer)
        {
            pObject.layer = pLayer;

            // Iterating a Transform yields its direct children, and the recursion carries the
            // layer down to every descendant.
            foreach (Transform lChild in pObject.transform)
            {
                SetLayer(lChild.gameObject, pLayer);
            }
        }

        public static void SetSortingLayer(this GameObject pObject, string pLayer)
        {
            // Passing true includes renderers on inactive children as well as the object's own;
            // SetSortingOrder walks the same set.
            foreach (Renderer lRenderer in pObject.GetComponentsInChildren<Renderer>(true))
            {
                lRenderer.sortingLayerName = pLayer;
            }
        }

        public static void SetSortingOrder(this GameObject pObject, int pOrder)
        {
            foreach (Renderer lRenderer in pObject.GetComponentsInChildren<Renderer>(true))
            {
                lRenderer.sortingOrder = pOrder;
            }
        }

        public static void Reset(this Transform pTransform)
        {
            pTransform.localPosition = Vector3.zero;
            pTransform.localRotation = Quaternion.identity;
            pTransform.localScale = Vector3.one;
        }

        /// <summary>
        /// Copies the source's local layout (a prefab's) onto the transform.
        /// </summary>
        public static void Apply(this Transform pTransform, Transform pSource)
        {
            pTransform.localPosition = pSource.localPosition;
            pTransform.localRotation = pSource.localRotation;
            pTransform.localScale = pSource.localScale;

            // Anchors and size are copied only when both sides are RectTransforms; plain
            // Transforms get just the three local values.
            RectTransform lRect = pTransform as RectTransform;
            RectTransform lSourceRect = pSource as RectTransform;
            if (lRect != null && lSourceRect != null)
            {
                lRect.anchorMin = lSourceRect.anchorMin;
                lRect.anchorMax = lSourceRect.anchorMax;
                lRect.sizeDelta = lSourceRect.sizeDelta;
            }
        }

        public static GameObject GetParent(this GameObject pObject)
        {
            Transform lParent = pObject.transform.parent;

            return lParent != null ? lParent.gameObject : null;
        }

        /// <summary>
        /// One ClickListener is kept per object, so repeated calls add handlers to the same
        /// delegate and a click runs all of them.
        /// </summary>
        public static void AddClickListener(this GameObject pObject, Action pAction)
        {
            ClickListener lListener = pObject.GetComponent<ClickListener>();
            if (lListener == null)
            {
                lListener = pObject.AddComponent<ClickListener>();
            }

            lListener.Click += pAction;
        }

        public static Vector2 ToUnity(this Vector2i pVector)
        {
            return new Vector2(pVector.x, pVector.y);
        }

        /// <summary>
        /// The world area an orthographic camera sees (all depths).
        /// </summary>
        public static Bounds OrthographicBounds(Camera pCamera)
        {
            // orthographicSize is half the visible height, so size 5 with aspect 1.6 gives a 16 by
            // 10 area; the infinite depth lets Contains accept any z.
            float lHeight = pCamera.orthographicSize * 2;
            Vector3 lPosition = pCamera.transform.position;

            return new Bounds(new Vector3(lPosition.x, lPosition.y, 0), new Vector3(lHeight * pCamera.aspect, lHeight, float.PositiveInfinity));
        }

        /// <summary>
        /// The normalized position of the scroll rect that centres the target in its view.
        /// </summary>
        public static Vector2 GetNormalizedPosition(ScrollRect pScroll, Transform pTarget)
        {
            Rect lContent = pScroll.content.rect;
            Rect lView = ((RectTransform)pScroll.transform).rect;
            Vector3 lPosition = pScroll.content.InverseTransformPoint(pTarget.position);

            // Distance from the content's edge to where the view must start, divided by the
            // scrollable span. For example, content 1000 wide from xMin -500 with a view 200 wide
            // and the target at x 0 gives (0+500-100)/800 = 0.5.
            float lX = (lPosition.x - lContent.xMin - lView.width / 2) / (lContent.width - lView.width);
            float lY = (lPosition.y - lContent.yMin - lView.height / 2) / (lContent.height - lView.height);

            // Clamping to 0..1 stops at the content ends, so a target near an edge cannot be
            // centred.
            return new Vector2(Mathf.Max(0, Mathf.Min(1, lX)), Mathf.Max(0, Mathf.Min(1, lY)));
        }

        public static Tweener DOValue(TextValue pTarget, int pEndValue, float pDuration)
        {
            // SetTarget ties the tween to the TextValue so that DOTween's by-target calls, such as
            // Kill, can find it.
            return DOTween.To(() => pTarget.value, i => pTarget.value = i, pEndValue, pDuration).SetTarget(pTarget);
        }

        public static Tweener DOAnchor(this RectTransform pTarget, Vector2 pAnchorMin, Vector2 pAnchorMax, float pDuration)
        {
            // Start anchors are taken when the tween is built, not when it begins playing.
            Vector2 lAnchorMin = pTarget.anchorMin;
            Vector2 lAnchorMax = pTarget.anchorMax;
            float lTime = 0;

            // A private 0-to-1 time is tweened instead of the anchors, so both anchor pairs follow
            // the same easing.
            return DOTween.To(() => lTime, (float i) =>
            {
                lTime = i;
                pTarget.anchorMin = Lerp(lAnchorMin, pAnchorMin, i);
                pTarget.anchorMax = Lerp(lAnchorMax, pAnchorMax, i);
            }, 1f, pDuration).SetTarget(pTarget);
        }

        /// <summary>
        /// Unclamped, so an easing that overshoots 1 pushes the anchors past the target; from 0 to
        /// 1 at time 0.25 gives 0.25.
        /// </summary>
        private static Vector2 Lerp(Vector2 pFrom, Vector2 pTo, float pTime)
        {
            return new Vector2(pFrom.x + (pTo.x - pFrom.x) * pTime, pFrom.y + (pTo.y - pFrom.y) * pTime);
        }

        /// <summary>
        /// Relays Unity pointer clicks to Click; a click with no handlers does nothing.
        /// </summary>
        private sealed class ClickListener : MonoBehaviour, IPointerClickHandler
        {
            public Action Click;

            public void OnPointerClick(PointerEventData pEventData)
            {
                if (Click != null)
                {
                    Click();
                }
            }
        }
    }
}
