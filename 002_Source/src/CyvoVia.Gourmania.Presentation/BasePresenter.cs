/*
 * Base of the presenter tree. Create attaches a presenter to its game and container and marks it
 * alive, and Dispose tears it down once, children first. Model, UserData and StaticData all go
 * through Game, so they work only while the presenter is alive.
 */
using System;
using CyvoVia.Gourmania.Model;
using CyvoVia.Gourmania.Model.Static;
using CyvoVia.Gourmania.Model.User;

namespace CyvoVia.Gourmania.Presentation
{
    internal abstract class BasePresenter : IDisposable
    {
        #region Events

        public event Action<BasePresenter> Destroyed;

        #endregion

        #region Properties

        public CyvoVia.Gourmania.Game Game { get; private set; }

        public PresenterContainer Base { get; private set; }

        public bool Alive { get; private set; }

        public IModel Model
        {
            get { return Game.Model; }
        }

        public UserData UserData
        {
            get { return Model.UserData; }
        }

        public StaticData StaticData
        {
            get { return Model.StaticData; }
        }

        protected string LogTag
        {
            get { return GetType().Name; }
        }

        #endregion

        #region Methods

        internal void Create(CyvoVia.Gourmania.Game pGame, PresenterContainer pBase)
        {
            Game = pGame;
            Base = pBase;
            Alive = true;

            OnCreate();
        }

        /// <summary>
        /// Starts at the direct container and walks up through each Base. Returns the first
        /// container that is a T, or null when none matches or once the presenter is disposed and
        /// Base is null.
        /// </summary>
        public T Parent<T>() where T : PresenterContainer
        {
            for (var lBase = Base; lBase != null; lBase = lBase.Base)
            {
                var lParent = lBase as T;
                if (lParent != null)
                    return lParent;
            }

            return null;
        }

        protected virtual void OnCreate()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        internal virtual void DestroyChildren()
        {
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// The Alive check turns repeated calls into no-ops. Children go before OnDestroy, and Base
        /// and Game are cleared last, so OnDestroy and Destroyed handlers can still use them.
        /// </summary>
        public void Dispose()
        {
            if (!Alive)
                return;

            Alive = false;

            DestroyChildren();

            OnDestroy();

            if (Base != null)
                Base.Remove(this);

            if (Destroyed != null)
                Destroyed(this);

            Base = null;
            Game = null;
        }

        #endregion
    }
}
