// Stand-in for DOTween's Tween, Tweener, Sequence, TweenCallback and enums: tweens advance on the engine's frames.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        InQuad,
        OutQuad,
        OutBack,
        OutBounce,
        OutElastic
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        FastBeyond360
    }

    public enum PathType
    {
        CatmullRom
    }

    public enum PathMode
    {
        Full3D
    }

    public abstract class Tween
    {
        internal object mTarget;
        internal float mDelay;
        internal int mLoops = 1;
        internal LoopType mLoopType;
        internal Ease mEase = Ease.OutQuad;
        internal TweenCallback mOnStart;
        internal TweenCallback mOnComplete;
        internal bool mActive = true;
        internal bool mStarted;
        internal bool mComplete;
        float mTime;

        internal Tween()
        {
            DOTween.Add(this);
        }

        // One loop's length, without the delay.
        internal abstract float LoopDuration { get; }

        public float Duration()
        {
            return mLoops < 0 ? float.PositiveInfinity : LoopDuration * mLoops;
        }

        // Killed or completed tweens end the wait.
        public YieldInstruction WaitForCompletion()
        {
            return DOTween.Component.StartCoroutine(WaitFor());
        }

        IEnumerator WaitFor()
        {
            while (mActive && !mComplete)
                yield return null;
        }

        // A completing kill puts the tween at its end and fires OnComplete first.
        internal void Kill(bool pComplete = false)
        {
            if (!mActive)
                return;
            if (pComplete && !mComplete)
                Finish();
            mActive = false;
            DOTween.sTweens.Remove(this);
        }

        internal void Advance(float pDelta)
        {
            var lTarget = mTarget as UnityEngine.Object;
            if (!ReferenceEquals(lTarget, null) && lTarget == null)
            {
                Kill();
                return;
            }
            mTime += pDelta;
            Render(mTime - mDelay);
            if (mComplete)
                Kill();
        }

        // Puts the tween at a time after its delay: started, looped, finished.
        internal void Render(float pTime)
        {
            if (pTime < 0f || mComplete)
                return;
            if (!mStarted)
            {
                mStarted = true;
                Startup();
                mOnStart?.Invoke();
            }
            if (pTime >= Duration())
            {
                Finish();
                return;
            }
            var lLength = LoopDuration;
            int lLoop = lLength > 0f ? (int)(pTime / lLength) : 0;
            var lPosition = pTime - lLoop * lLength;
            Goto(mLoopType == LoopType.Yoyo && lLoop % 2 == 1 ? lLength - lPosition : lPosition);
        }

        void Finish()
        {
            if (!mStarted)
            {
                mStarted = true;
                Startup();
                mOnStart?.Invoke();
            }
            Goto(mLoopType == LoopType.Yoyo && mLoops > 0 && mLoops % 2 == 0 ? 0f : LoopDuration);
            mComplete = true;
            mOnComplete?.Invoke();
        }

        internal abstract void Startup();

        internal abstract void Goto(float pPosition);
    }

    // A tween of one value from where it is at the start to its end value.
    public class Tweener : Tween
    {
        readonly float mDuration;
        readonly Func<Action<float>> mSetup;
        Action<float> mApply;

        internal Tweener(float pDuration, Func<Action<float>> pSetup)
        {
            mDuration = pDuration;
            mSetup = pSetup;
        }

        internal override float LoopDuration
        {
            get { return mDuration; }
        }

        internal override void Startup()
        {
            mApply = mSetup();
        }

        internal override void Goto(float pPosition)
        {
            mApply(Evaluate(mEase, mDuration > 0f ? pPosition / mDuration : 1f));
        }

        static float Evaluate(Ease pEase, float t)
        {
            const float Back = 1.70158f;
            switch (pEase)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InQuad:
                    return t * t;
                case Ease.OutBack:
                    return (t - 1f) * (t - 1f) * ((Back + 1f) * (t - 1f) + Back) + 1f;
                case Ease.OutBounce:
                    if (t < 1f / 2.75f)
                        return 7.5625f * t * t;
                    if (t < 2f / 2.75f)
                        return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
                    if (t < 2.5f / 2.75f)
                        return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
                    return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
                case Ease.OutElastic:
                    if (t <= 0f || t >= 1f)
                        return t <= 0f ? 0f : 1f;
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075f) * (2 * Math.PI) / 0.3f) + 1);
                default:
                    return t * (2f - t);
            }
        }
    }

    // Tweens and callbacks placed on one timeline.
    public sealed class Sequence : Tween
    {
        sealed class Entry
        {
            internal float mAt;
            internal Tween mTween;
            internal TweenCallback mCallback;
            internal bool mFired;
        }

        readonly List<Entry> mEntries = new List<Entry>();
        float mDuration;
        float mLastAt;

        internal Sequence()
        {
        }

        internal override float LoopDuration
        {
            get { return mDuration; }
        }

        public Sequence Append(Tween t)
        {
            return Insert(mDuration, t);
        }

        public Sequence Join(Tween t)
        {
            return Insert(mLastAt, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.sTweens.Remove(t);
            mEntries.Add(new Entry { mAt = atPosition, mTween = t });
            mLastAt = atPosition;
            mDuration = Math.Max(mDuration, atPosition + t.mDelay + t.Duration());
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            mEntries.Add(new Entry { mAt = mDuration, mCallback = callback });
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            mDuration += interval;
            return this;
        }

        public Sequence PrependInterval(float interval)
        {
            foreach (var lEntry in mEntries)
                lEntry.mAt += interval;
            mLastAt += interval;
            mDuration += interval;
            return this;
        }

        internal override void Startup()
        {
        }

        // Each entry in order; a nested tween renders from its place, callbacks fire once their place is reached.
        internal override void Goto(float pPosition)
        {
            // A looping Sequence plays its entries only in its first loop here. A fired callback
            // keeps mFired and a finished nested tween stays complete, so later loops and Yoyo
            // passes neither re-fire nor move them. DOTween replays a Sequence's contents on every
            // loop.
            foreach (var lEntry in mEntries)
            {
                var lLocal = pPosition - lEntry.mAt;
                if (lEntry.mCallback != null)
                {
                    if (lLocal >= 0f && !lEntry.mFired)
                    {
                        lEntry.mFired = true;
                        lEntry.mCallback();
                    }
                }
                else if (lLocal - lEntry.mTween.mDelay >= 0f)
                    lEntry.mTween.Render(lLocal - lEntry.mTween.mDelay);
            }
        }
    }
}
