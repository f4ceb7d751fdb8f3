// Stand-in for Unity's player loop (Engine: the frame driver that the host calls), Time, Input, coroutines and their
// yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // Runs one frame at a time: Start for behaviours not yet started, Update, due Invokes, coroutines, LateUpdate,
    // then the level load and the destroys that are due.
    public static class Engine
    {
        internal sealed class Call
        {
            internal MonoBehaviour mOwner;
            internal string mMethod;
            internal float mTime;
            internal int mFrame;
        }

        internal static readonly List<GameObject> sObjects = new List<GameObject>();
        internal static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        internal static readonly List<Call> sInvokes = new List<Call>();
        internal static readonly List<KeyValuePair<Object, float>> sDestroys = new List<KeyValuePair<Object, float>>();
        internal static readonly HashSet<KeyCode> sKeysUp = new HashSet<KeyCode>();
        internal static string sLevelToLoad;
        internal static int sFrame;

        // The keys given are released during this frame (Input.GetKeyUp).
        public static void RunFrame(params KeyCode[] pKeysUp)
        {
            sFrame++;
            sKeysUp.Clear();
            sKeysUp.UnionWith(pKeysUp);

            var lBehaviours = Behaviours();
            foreach (var lBehaviour in lBehaviours)
            {
                if (lBehaviour.mRunning && !lBehaviour.mStarted)
                {
                    lBehaviour.mStarted = true;
                    lBehaviour.Send("Start");
                }
            }
            foreach (var lBehaviour in lBehaviours)
                if (lBehaviour.mRunning && lBehaviour.mStarted)
                    lBehaviour.Send("Update");

            foreach (var lCall in sInvokes.ToArray())
            {
                if (lCall.mFrame >= sFrame || lCall.mTime > Time.time)
                    continue;
                sInvokes.Remove(lCall);
                if (lCall.mOwner == null)
                    continue;
                lCall.mOwner.Send(lCall.mMethod);
            }

            foreach (var lCoroutine in sCoroutines.ToArray())
                if (lCoroutine.IsReady)
                    lCoroutine.Step();
            sCoroutines.RemoveAll(c => c.mDone);

            foreach (var lBehaviour in lBehaviours)
                if (lBehaviour.mRunning && lBehaviour.mStarted)
                    lBehaviour.Send("LateUpdate");

            if (sLevelToLoad != null)
                LoadLevel();

            foreach (var lDestroy in sDestroys.ToArray())
            {
                if (lDestroy.Value > Time.time)
                    continue;
                sDestroys.Remove(lDestroy);
                Object.DestroyImmediate(lDestroy.Key);
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            return sObjects.ToArray().SelectMany(o => o.mComponents.OfType<MonoBehaviour>()).ToList();
        }

        // Destroys the root objects that are not kept with DontDestroyOnLoad; no scene content is loaded.
        static void LoadLevel()
        {
            Application.sLoadedLevel = Application.LevelIndex(sLevelToLoad);
            sLevelToLoad = null;
            foreach (var lObject in sObjects.ToArray())
                if (lObject.transform.parent == null && !lObject.mDontDestroyOnLoad)
                    lObject.DestroyNow();
            // Unity passes the new level's index to OnLevelWasLoaded, but Send passes no
            // arguments.
            foreach (var lBehaviour in Behaviours())
                if (lBehaviour.mRunning)
                    lBehaviour.Send("OnLevelWasLoaded");
        }

        internal static void SendAll(string pMessage)
        {
            foreach (var lBehaviour in Behaviours())
                if (lBehaviour.mRunning)
                    lBehaviour.Send(pMessage);
        }

        internal static void StopCoroutines(MonoBehaviour pOwner)
        {
            foreach (var lCoroutine in sCoroutines)
                if (lCoroutine.mOwner == pOwner)
                    lCoroutine.mDone = true;
        }
    }

    // Time advances a fixed step per frame.
    public static class Time
    {
        const float Step = 1f / 30f;

        public static float time
        {
            get { return Engine.sFrame * Step; }
        }

        public static float deltaTime
        {
            get { return Step; }
        }

        public static float smoothDeltaTime
        {
            get { return Step; }
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        public static bool GetKeyUp(KeyCode key)
        {
            return Engine.sKeysUp.Contains(key);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;

        public WaitForSeconds(float seconds)
        {
            mSeconds = seconds;
        }
    }

    // A running coroutine and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour mOwner;
        internal bool mDone;
        readonly IEnumerator mRoutine;
        int mYieldFrame;
        float mResumeTime;
        Coroutine mWaitFor;

        internal Coroutine(MonoBehaviour pOwner, IEnumerator pRoutine)
        {
            mOwner = pOwner;
            mRoutine = pRoutine;
        }

        internal bool IsReady
        {
            get { return !mDone && Engine.sFrame > mYieldFrame && Time.time >= mResumeTime && (mWaitFor == null || mWaitFor.mDone); }
        }

        internal void Step()
        {
            bool lNext;
            try
            {
                lNext = mRoutine.MoveNext();
            }
            catch (Exception lException)
            {
                mDone = true;
                Debug.LogException(lException);
                return;
            }
            if (!lNext)
            {
                mDone = true;
                return;
            }
            var lCurrent = mRoutine.Current;
            mYieldFrame = Engine.sFrame;
            mWaitFor = lCurrent as Coroutine;
            var lWait = lCurrent as WaitForSeconds;
            mResumeTime = lWait != null ? Time.time + lWait.mSeconds : 0f;
        }
    }
}
