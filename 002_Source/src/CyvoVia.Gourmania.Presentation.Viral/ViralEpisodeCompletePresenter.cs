/*
 * Share window for a completed episode; the view shows the episode number, and sharing publishes
 * it through Game.Viral.
 */
using System;
using CyvoVia.Gourmania.View.Viral;

namespace CyvoVia.Gourmania.Presentation.Viral
{
    /// <summary>
    ///     An episode completed by the player's win.
    /// </summary>
    internal sealed class ViralEpisodeCompletePresenter : ViralSharePresenter<IViralEpisodeCompleteWindow>
    {
        #region Fields

        private readonly int mEpisode;

        #endregion

        #region Constructors

        public ViralEpisodeCompletePresenter(int pEpisode)
        {
            mEpisode = pEpisode;
        }

        #endregion

        #region Methods

        protected override void OnCreateView()
        {
            base.OnCreateView();

            // This is set after base.OnCreateView, which has already called OpenNow.
            View.Episode = mEpisode;
        }

        protected override void Publish()
        {
            // Called by the base share flow only once the user is logged in.
            Game.Viral.PublishEpisodeComplete(mEpisode);
        }

        #endregion
    }
}
