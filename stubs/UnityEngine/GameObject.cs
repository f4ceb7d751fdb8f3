// Stand-in for UnityEngine.GameObject: the object tree's nodes, their components, activation and Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal bool mActiveSelf = true;
        internal bool mDontDestroyOnLoad;
        internal readonly List<Component> mComponents = new List<Component>();
        Transform mTransform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false, true)
        {
            foreach (var lType in components)
                AddComponent(lType);
        }

        internal GameObject(string pName, bool pRect, bool pRegister)
        {
            mName = pName;
            mTransform = pRect ? new RectTransform() : new Transform();
            mTransform.mGameObject = this;
            mComponents.Add(mTransform);
            if (pRegister)
                Engine.sObjects.Add(this);
        }

        public Transform transform
        {
            get { return mTransform; }
        }

        public int layer { get; set; }

        public bool activeSelf
        {
            get { return mActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return mActiveSelf && (mTransform.mParent == null || mTransform.mParent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value || mDestroyed)
                return;
            mActiveSelf = value;
            RefreshTree();
        }

        // Finds an active object by its path from a root ("/A/B").
        public static GameObject Find(string name)
        {
            var lPath = name.Split('/');
            foreach (var lObject in Engine.sObjects.ToArray())
            {
                if (!lObject.activeInHierarchy || lObject.mName != lPath[lPath.Length - 1])
                    continue;
                var lParent = lObject.transform.mParent;
                int i = lPath.Length - 2;
                for (; i >= 1 && lParent != null && lParent.gameObject.mName == lPath[i]; i--)
                    lParent = lParent.mParent;
                // Here a plain name, or a path without a leading '/', only matches root objects,
                // unlike Unity, where a plain name is found at any depth.
                if (i < 1 && lParent == null)
                    return lObject;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return mComponents.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.mDestroyed);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(mTransform is RectTransform))
                    mTransform = mTransform.ToRect();
                return mTransform;
            }
            foreach (RequireComponent lRequire in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(lRequire.mType) == null)
                    AddComponent(lRequire.mType);
            var lComponent = (Component)Activator.CreateInstance(componentType, true);
            lComponent.mGameObject = this;
            mComponents.Add(lComponent);
            lComponent.Refresh();
            return lComponent;
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>(false).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var lResult = new List<T>();
            CollectInChildren(lResult, includeInactive);
            return lResult.ToArray();
        }

        void CollectInChildren<T>(List<T> pResult, bool pIncludeInactive)
        {
            if (!pIncludeInactive && !activeInHierarchy)
                return;
            pResult.AddRange(mComponents.Where(c => c is T && !c.mDestroyed).Cast<T>());
            foreach (var lChild in mTransform.mChildren)
                lChild.gameObject.CollectInChildren(pResult, pIncludeInactive);
        }

        internal void RefreshTree()
        {
            foreach (var lComponent in mComponents.ToArray())
                lComponent.Refresh();
            foreach (var lChild in mTransform.mChildren.ToArray())
                lChild.gameObject.RefreshTree();
        }

        internal void ReplaceTransform(Transform pTransform)
        {
            mComponents[mComponents.IndexOf(mTransform)] = pTransform;
            mTransform = pTransform;
        }

        // Children first; every component gets OnDisable/OnDestroy and compares equal to null afterwards.
        internal void DestroyNow()
        {
            if (mDestroyed)
                return;
            foreach (var lChild in mTransform.mChildren.ToArray())
                lChild.gameObject.DestroyNow();
            foreach (var lComponent in mComponents.ToArray())
                lComponent.Remove();
            mTransform.Link(null);
            mDestroyed = true;
            Engine.sObjects.Remove(this);
        }
    }
}
