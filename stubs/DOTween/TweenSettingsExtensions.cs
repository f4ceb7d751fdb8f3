// Stand-in for DOTween's TweenSettingsExtensions: the chained settings of a tween.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            // An ease set on a Sequence is never used by this stub's Sequence, whereas DOTween
            // eases the whole Sequence timeline.
            t.mEase = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.mDelay = delay;
            return t;
        }

        // -1 loops for ever.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            return t.SetLoops(loops, LoopType.Restart);
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.mLoops = loops;
            t.mLoopType = loopType;
            return t;
        }

        // DOKill on the target kills the tween.
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.mTarget = target;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.mOnStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.mOnComplete = action;
            return t;
        }
    }
}
