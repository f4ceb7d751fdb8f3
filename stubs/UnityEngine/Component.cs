// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: messages by name, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject mGameObject;

        public GameObject gameObject
        {
            get { return mGameObject; }
        }

        public Transform transform
        {
            get { return mGameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return mGameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return mGameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return mGameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return mGameObject.GetComponentsInChildren<T>(includeInactive);
        }

        // Itself and its parents, active objects only.
        public T GetComponentInParent<T>()
        {
            for (var lTransform = transform; lTransform != null; lTransform = lTransform.mParent)
            {
                var lComponent = lTransform.gameObject.GetComponent<T>();
                if (lTransform.gameObject.activeInHierarchy && lComponent != null)
                    return lComponent;
            }
            return default(T);
        }

        internal virtual void Refresh()
        {
        }

        internal virtual void Remove()
        {
            mDestroyed = true;
        }
    }

    public class Behaviour : Component
    {
        bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                mEnabled = value;
                Refresh();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> sMethods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        bool mAwake;
        internal bool mRunning;
        internal bool mStarted;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive");
                return null;
            }
            var lCoroutine = new Coroutine(this, routine);
            Engine.sCoroutines.Add(lCoroutine);
            lCoroutine.Step();
            return lCoroutine;
        }

        public void Invoke(string methodName, float time)
        {
            Engine.sInvokes.Add(new Engine.Call { mOwner = this, mMethod = methodName, mTime = Time.time + time, mFrame = Engine.sFrame });
        }

        // Awake when the object is first active; OnEnable/OnDisable as it starts and stops running.
        internal override void Refresh()
        {
            if (mDestroyed)
                return;
            bool lActive = gameObject.activeInHierarchy;
            if (lActive && !mAwake)
            {
                mAwake = true;
                Send("Awake");
            }
            if (!lActive)
                Engine.StopCoroutines(this);
            bool lRun = lActive && enabled && !mDestroyed;
            if (lRun != mRunning)
            {
                mRunning = lRun;
                Send(lRun ? "OnEnable" : "OnDisable");
            }
        }

        internal override void Remove()
        {
            if (mDestroyed)
                return;
            if (mRunning)
            {
                mRunning = false;
                Send("OnDisable");
            }
            if (mAwake)
                Send("OnDestroy");
            Engine.StopCoroutines(this);
            mDestroyed = true;
        }

        // A message is any instance method of that name, public or not, declared on the class or a base class.
        internal void Send(string pName)
        {
            // The first method found by that name is taken, whatever parameters it declares, and
            // it is invoked with no arguments, while Unity passes arguments to some messages.
            var lMethod = FindMethod(GetType(), pName);
            if (lMethod == null)
                return;
            try
            {
                lMethod.Invoke(this, null);
            }
            catch (TargetInvocationException lException)
            {
                Debug.LogException(lException.InnerException);
            }
        }

        internal static MethodInfo FindMethod(Type pType, string pName)
        {
            var lKey = new KeyValuePair<Type, string>(pType, pName);
            MethodInfo lMethod;
            if (!sMethods.TryGetValue(lKey, out lMethod))
            {
                for (var lType = pType; lMethod == null && lType != typeof(MonoBehaviour); lType = lType.BaseType)
                    lMethod = lType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == pName);
                sMethods[lKey] = lMethod;
            }
            return lMethod;
        }
    }
}
