// Stand-in for DG.Tweening.DOTween: the tweens that run, updated each frame by a "[DOTween]" object's Update.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        internal static readonly List<Tween> sTweens = new List<Tween>();
        static DOTweenComponent sComponent;

        internal static DOTweenComponent Component
        {
            get
            {
                if (sComponent == null)
                {
                    var lObject = new GameObject("[DOTween]");
                    UnityEngine.Object.DontDestroyOnLoad(lObject);
                    sComponent = lObject.AddComponent<DOTweenComponent>();
                }
                return sComponent;
            }
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return To(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return To(getter, setter, endValue, duration, (a, b, t) => (int)System.Math.Round(a + (b - a) * t));
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return To(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return To(getter, setter, endValue, duration, Vector3.Lerp);
        }

        // The start value is read when the tween starts (after its delay).
        internal static Tweener To<T>(DOGetter<T> pGetter, DOSetter<T> pSetter, T pEnd, float pDuration, System.Func<T, T, float, T> pLerp)
        {
            return new Tweener(pDuration, () =>
            {
                var lStart = pGetter();
                return t => pSetter(pLerp(lStart, pEnd, t));
            });
        }

        internal static Tweener To(System.Func<System.Action<float>> pSetup, float pDuration, object pTarget)
        {
            return new Tweener(pDuration, pSetup).SetTarget(pTarget);
        }

        // Kills the running (not nested) tweens of a target.
        internal static int Kill(object pTarget, bool pComplete)
        {
            var lTweens = sTweens.FindAll(t => ReferenceEquals(t.mTarget, pTarget));
            foreach (var lTween in lTweens)
                lTween.Kill(pComplete);
            return lTweens.Count;
        }

        internal static void Add(Tween pTween)
        {
            sTweens.Add(pTween);
            if (sComponent == null)
                sComponent = Component;
        }
    }

    sealed class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            foreach (var lTween in DOTween.sTweens.ToArray())
            {
                if (!lTween.mActive)
                    continue;
                try
                {
                    lTween.Advance(Time.deltaTime);
                }
                catch (System.Exception lException)
                {
                    // A tween whose target or callback fails is killed; the others go on.
                    Debug.LogException(lException);
                    lTween.Kill();
                }
            }
        }
    }
}
