// Stand-in for UnityEngine.Events: UnityEvent, UnityEvent<T0> and the UnityAction delegates.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        internal List<Delegate> mCalls = new List<Delegate>();

        // Instantiate keeps the listeners on objects (Unity's persistent calls), pointed at the clone's objects;
        // others (lambdas) are runtime listeners, which Unity does not copy.
        internal UnityEventBase Clone(Dictionary<Object, Object> pMap)
        {
            var lClone = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var lCall in mCalls)
            {
                var lTarget = lCall.Target as Object;
                Object lMapped;
                if (!ReferenceEquals(lTarget, null))
                    lClone.mCalls.Add(pMap.TryGetValue(lTarget, out lMapped) ? Delegate.CreateDelegate(lCall.GetType(), lMapped, lCall.Method) : lCall);
            }
            return lClone;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            mCalls.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction lCall in mCalls.ToArray())
                lCall();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            mCalls.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> lCall in mCalls.ToArray())
                lCall(arg0);
        }
    }
}
