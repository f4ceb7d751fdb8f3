/*
 * Base for views that survive scene loads. Start marks the view alive, raises CreateView and
 * localizes. OnEnable localizes again, but only after Start has run. Dispose raises DestroyView
 * and destroys the game object, but only while the view is alive, and then clears the alive flag.
 */
using System;
using UnityEngine;

namespace CyvoVia.Gourmania.View
{
    abstract class View : MonoBehaviour, IView, IDisposable
    {
        bool mAlive;


        public event Action CreateView;
        public event Action DestroyView;

        public bool Alive
        {
            get { return mAlive; }
        }

        public void Dispose()
        {
            OnDestroyView();

            mAlive = false;
        }

        protected virtual void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        protected virtual void Start()
        {
            mAlive = true;
            OnCreateView();
            OnLocalize();
        }

        protected virtual void OnEnable()
        {
            if (mAlive)
                OnLocalize();
        }

        protected virtual void OnDisable() {
        }
        
        protected void OnDestroy()
        {
        }

        protected virtual void OnCreateView()
        {
            if (CreateView != null)
                CreateView();
        }

        protected virtual void OnDestroyView()
        {
            // Dispose clears mAlive after this call, so a second Dispose, or one before Start,
            // neither raises the event nor destroys anything.
            if (mAlive) {
                if (DestroyView != null)
                    DestroyView();

                Destroy(gameObject);
            }
        }

        protected virtual void OnLocalize()
        {
        }
    }
}
