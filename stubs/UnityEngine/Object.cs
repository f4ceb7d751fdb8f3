// Stand-in for UnityEngine.Object: names, Instantiate (clones a tree), Destroy, DontDestroyOnLoad, FindObjectOfType, Unity's null.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal string mName = string.Empty;
        internal bool mDestroyed;

        public string name
        {
            get { var lComponent = this as Component; return lComponent != null ? lComponent.gameObject.mName : mName; }
            set { mName = value; }
        }

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object pLeft, Object pRight)
        {
            bool lLeftNull = ReferenceEquals(pLeft, null) || pLeft.mDestroyed;
            bool lRightNull = ReferenceEquals(pRight, null) || pRight.mDestroyed;
            if (lLeftNull || lRightNull)
                return lLeftNull && lRightNull;
            return ReferenceEquals(pLeft, pRight);
        }

        public static bool operator !=(Object pLeft, Object pRight)
        {
            return !(pLeft == pRight);
        }

        public override bool Equals(object pOther)
        {
            if (pOther != null && !(pOther is Object))
                return false;
            return this == (Object)pOther;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static T Instantiate<T>(T pOriginal) where T : Object
        {
            // Only a GameObject can be cloned here, since the cast fails for anything else. Unity
            // also takes a component, clones that component's whole object and returns the
            // matching component of the clone.
            var lSource = (GameObject)(Object)pOriginal;
            var lMap = new Dictionary<Object, Object>();
            var lClone = CloneTree(lSource, null, lMap);
            lClone.mName = lSource.mName + "(Clone)";
            foreach (var lPair in lMap)
                if (lPair.Key is Component && !(lPair.Key is Transform))
                    CopyFields(lPair.Key, lPair.Value, lMap);
            foreach (var lPair in lMap)
                if (lPair.Value is GameObject)
                    Engine.sObjects.Add((GameObject)lPair.Value);
            lClone.RefreshTree();
            return (T)lMap[pOriginal];
        }

        public static void Destroy(Object pObject)
        {
            Destroy(pObject, 0f);
        }

        // Unity destroys at the end of the frame (or after the delay).
        public static void Destroy(Object pObject, float pTime)
        {
            if (pObject != null)
                Engine.sDestroys.Add(new KeyValuePair<Object, float>(pObject, Time.time + pTime));
        }

        public static void DestroyImmediate(Object pObject)
        {
            // A component is only marked destroyed and is sent no OnDisable or OnDestroy, unlike
            // in Unity, which sends both.
            if (pObject is GameObject)
                ((GameObject)pObject).DestroyNow();
            else
                pObject.mDestroyed = true;
        }

        /// <summary>
        /// Only a GameObject is accepted here. Unity also takes a component and keeps that
        /// component's whole object.
        /// </summary>
        public static void DontDestroyOnLoad(Object pObject)
        {
            ((GameObject)pObject).mDontDestroyOnLoad = true;
        }

        // Only components of active objects are found, as in Unity.
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var lObject in Engine.sObjects.ToArray())
            {
                if (!lObject.activeInHierarchy)
                    continue;
                var lComponent = lObject.GetComponent<T>();
                if (lComponent != null)
                    return lComponent;
            }
            return null;
        }

        static GameObject CloneTree(GameObject pSource, Transform pParent, Dictionary<Object, Object> pMap)
        {
            var lClone = new GameObject(pSource.mName, pSource.transform is RectTransform, false);
            lClone.mActiveSelf = pSource.mActiveSelf;
            lClone.layer = pSource.layer;
            pMap[pSource] = lClone;
            pMap[pSource.transform] = lClone.transform;
            lClone.transform.CopyFrom(pSource.transform);
            if (pParent != null)
                lClone.transform.Link(pParent);
            foreach (var lComponent in pSource.mComponents)
            {
                if (lComponent is Transform)
                    continue;
                var lCopy = (Component)Activator.CreateInstance(lComponent.GetType(), true);
                lCopy.mGameObject = lClone;
                lClone.mComponents.Add(lCopy);
                pMap[lComponent] = lCopy;
            }
            foreach (var lChild in pSource.transform.mChildren)
                CloneTree(lChild.gameObject, lClone.transform, pMap);
            return lClone;
        }

        #region Serialized fields

        // Copies what Unity serializes: public or [SerializeField] fields (every field of the engine's own components),
        // by value, with references to objects inside the clone pointed at the clone.
        static void CopyFields(object pSource, object pTarget, Dictionary<Object, Object> pMap)
        {
            for (var lType = pSource.GetType(); lType != null && lType != typeof(Component) &&
                 lType != typeof(Behaviour) && lType != typeof(MonoBehaviour); lType = lType.BaseType)
            {
                bool lEngine = lType.Assembly == typeof(Object).Assembly;
                foreach (var lField in lType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (lField.IsInitOnly || lField.IsNotSerialized || !IsSerializable(lField.FieldType))
                        continue;
                    if (!lEngine && !lField.IsPublic && !lField.IsDefined(typeof(SerializeField), false))
                        continue;
                    lField.SetValue(pTarget, CopyValue(lField.GetValue(pSource), pMap));
                }
            }
        }

        static bool IsSerializable(Type pType)
        {
            if (pType.IsArray)
                return IsSerializable(pType.GetElementType());
            // Types from the core library, such as List<T>, are left out even though Unity
            // serializes List<T> fields of serializable elements, so in the clone such a field
            // keeps whatever the clone's own constructor gave it.
            return pType.IsPrimitive || pType.IsEnum || pType == typeof(string) || typeof(Object).IsAssignableFrom(pType) ||
                   (pType.IsSerializable && pType.Assembly != typeof(object).Assembly);
        }

        static object CopyValue(object pValue, Dictionary<Object, Object> pMap)
        {
            if (pValue == null || pValue is string || pValue.GetType().IsPrimitive || pValue.GetType().IsEnum)
                return pValue;
            var lObject = pValue as Object;
            if (!ReferenceEquals(lObject, null))
            {
                Object lMapped;
                return pMap.TryGetValue(lObject, out lMapped) ? lMapped : lObject;
            }
            var lEvent = pValue as Events.UnityEventBase;
            if (lEvent != null)
                return lEvent.Clone(pMap);
            var lArray = pValue as Array;
            if (lArray != null)
            {
                var lCopy = Array.CreateInstance(lArray.GetType().GetElementType(), lArray.Length);
                for (int i = 0; i < lArray.Length; i++)
                    lCopy.SetValue(CopyValue(lArray.GetValue(i), pMap), i);
                return lCopy;
            }
            if (pValue.GetType().IsValueType)
                return pValue;
            var lResult = Activator.CreateInstance(pValue.GetType(), true);
            CopyFields(pValue, lResult, pMap);
            return lResult;
        }

        #endregion
    }
}
