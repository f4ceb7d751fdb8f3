// Stand-in for DOTween's shortcut extensions on engine objects (Transform, RectTransform, CanvasGroup, SpriteRenderer,
// AudioSource, Slider, AudioMixer) and DOKill.
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        #region Transform

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.localScale.y, v => target.localScale = new Vector3(target.localScale.x, v, target.localScale.z), endValue, duration).SetTarget(target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localPosition, v => target.localPosition = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.localPosition.y, v => target.localPosition = new Vector3(target.localPosition.x, v, target.localPosition.z), endValue, duration).SetTarget(target);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.position, v => target.position = v, endValue, duration).SetTarget(target);
        }

        // FastBeyond360 goes to the end angles as given, full turns included.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            return DOTween.To(() =>
            {
                var lStart = target.localEulerAngles;
                return (Action<float>)(t => target.localEulerAngles = Vector3.Lerp(lStart, endValue, t));
            }, duration, target);
        }

        // Moves the world position from where it is through the waypoints on a Catmull-Rom curve, in equal time per segment.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode)
        {
            // pathType and pathMode are not read here. Each waypoint segment takes the same time,
            // so short segments move slower, whereas DOTween keeps a constant speed along the
            // whole path.
            return DOTween.To(() =>
            {
                var lPoints = new Vector3[path.Length + 1];
                lPoints[0] = target.position;
                path.CopyTo(lPoints, 1);
                return (Action<float>)(t => target.position = PathPoint(lPoints, t));
            }, duration, target);
        }

        static Vector3 PathPoint(Vector3[] pPoints, float pTime)
        {
            int lSegments = pPoints.Length - 1;
            var lAt = Mathf.Clamp(pTime, 0f, 1f) * lSegments;
            int i = Math.Min((int)lAt, lSegments - 1);
            var u = lAt - i;
            var p0 = pPoints[Math.Max(i - 1, 0)];
            var p1 = pPoints[i];
            var p2 = pPoints[i + 1];
            var p3 = pPoints[Math.Min(i + 2, lSegments)];
            return (p1 * 2f + (p2 - p0) * u + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * (u * u) + (p1 * 3f - p0 - p2 * 3f + p3) * (u * u * u)) * 0.5f;
        }

        // Random offsets around the local position, fading out, back at the start at the end.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness)
        {
            // vibrato and randomness are not read here. A new random direction is drawn on every
            // frame, whereas DOTween uses vibrato for the number of shakes and randomness to limit
            // how far each new direction may turn.
            return DOTween.To(() =>
            {
                var lStart = target.localPosition;
                return (Action<float>)(t =>
                {
                    var lOffset = t >= 1f ? Vector3.zero : new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized * (strength * (1f - t));
                    target.localPosition = lStart + lOffset;
                });
            }, duration, target).SetEase(Ease.Linear);
        }

        #endregion

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.To(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(() => target.alpha, v => target.alpha = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return DOTween.To(() => target.color.a, v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration).SetTarget(target);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return DOTween.To(() => target.volume, v => target.volume = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration)
        {
            return DOTween.To(() => target.value, v => target.value = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOSetFloat(this AudioMixer target, string floatName, float endValue, float duration)
        {
            return DOTween.To(() => { float v; target.GetFloat(floatName, out v); return v; }, v => target.SetFloat(floatName, v), endValue, duration).SetTarget(target);
        }

        public static int DOKill(this AudioMixer target)
        {
            return DOTween.Kill(target, false);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }
}
