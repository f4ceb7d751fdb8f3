/*
 * A presenter that owns child presenters in a locked list. Create<T> registers a child and then
 * creates it with this container's game. A child's Dispose takes itself out through Remove, and
 * DestroyChildren disposes a snapshot of the children. Child returns the first alive child of a
 * type.
 */
using System.Collections.Generic;
using System.Linq;

namespace CyvoVia.Gourmania.Presentation
{
    internal abstract class PresenterContainer : BasePresenter
    {
        #region Fields

        private readonly List<BasePresenter> mChildren = new List<BasePresenter>();

        #endregion

        #region Methods

        // The root of the tree
        public void Create(CyvoVia.Gourmania.Game pGame)
        {
            Create(pGame, null);
        }

        public void Create<T>(T pPresenter)
        {
            // The cast through object lets T be any type. A T that is not a BasePresenter throws
            // InvalidCastException before anything is added.
            var lPresenter = (BasePresenter)(object)pPresenter;

            lock (mChildren)
            {
                mChildren.Add(lPresenter);
            }

            lPresenter.Create(Game, this);
        }

        // Destroys the direct child that holds pPresenter, so the whole scene it belongs to goes with it
        public void Destroy(PresenterContainer pPresenter)
        {
            BasePresenter lChild = pPresenter;
            while (lChild.Base != null && lChild.Base != this)
                lChild = lChild.Base;

            lChild.Dispose();
        }

        public T Child<T>() where T : BasePresenter
        {
            lock (mChildren)
            {
                return mChildren.OfType<T>().FirstOrDefault(i => i.Alive);
            }
        }

        internal void Remove(BasePresenter pPresenter)
        {
            lock (mChildren)
            {
                mChildren.Remove(pPresenter);
            }
        }

        internal override void DestroyChildren()
        {
            BasePresenter[] lChildren;
            lock (mChildren)
            {
                lChildren = mChildren.ToArray();
            }

            // Disposed newest first. The snapshot is needed because each Dispose removes that
            // child from mChildren while the loop runs.
            for (var i = lChildren.Length - 1; i >= 0; i--)
                lChildren[i].Dispose();
        }

        #endregion
    }
}
