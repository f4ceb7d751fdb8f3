/*
 * Base for presenters of playable scenes. If the presenter is still alive, Play queues the view's
 * Play and then the Played event on the view thread, and calls OnPlay directly on the caller's
 * thread, which sets IsPlayed.
 */
using System;
using CyvoVia.Gourmania.View.Common;

namespace CyvoVia.Gourmania.Presentation.Common
{
    internal abstract class ScenePresenter<TView> : Presenter<TView>, IDisposable, IScenePresenter
        where TView : class, ISceneView
    {
        #region Events

        public event Action Played;

        #endregion

        #region Properties

        protected bool IsPlayed { get; private set; }

        #endregion

        #region Constructors

        protected ScenePresenter()
        {
        }

        #endregion

        #region Methods

        public void Play()
        {
            if (!Alive)
                return;

            Game.View.Run(() =>
            {
                View.Play();

                if (Played != null)
                    Played();
            });

            // OnPlay runs right away, so IsPlayed can be true before the view has started playing.
            // Overrides should call base so that IsPlayed stays set.
            OnPlay();
        }

        protected virtual void OnPlay()
        {
            IsPlayed = true;
        }

        #endregion
    }
}
