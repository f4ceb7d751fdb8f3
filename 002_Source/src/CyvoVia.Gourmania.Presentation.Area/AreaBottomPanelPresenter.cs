/*
 * Reacts to the map's bottom panel buttons by opening the collections window or, when the internet
 * check passes, the requests window, each created through Model.Run.
 */
using System;
using CyvoVia.Gourmania.Presentation.Game;
using CyvoVia.Gourmania.Presentation.Viral;
using CyvoVia.Gourmania.View.Area;

namespace CyvoVia.Gourmania.Presentation.Area
{
    /// <summary>
    ///     The map's bottom panel: the recipe book and the incoming requests.
    /// </summary>
    internal sealed class AreaBottomPanelPresenter : Presenter<IAreaBottomPanelView>
    {
        #region Methods

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Collections += OnCollections;
            View.Requests += OnRequests;
        }

        private void OnCollections()
        {
            if (!Alive)
                return;

            Model.Run(() =>
            {
                // Alive is checked again inside the action, so nothing is created if the presenter
                // died before it ran.
                if (!Alive)
                    return;

                Base.Create(new CollectionsPresenter());
            });
        }

        private void OnRequests()
        {
            if (!Alive)
                return;

            var lGame = Parent<GamePresenter>();
            // The check lives on the parent GamePresenter; when it fails the requests window isn't
            // opened.
            if (!lGame.CheckInternet())
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                Base.Create(new RequestsPresenter());
            });
        }

        #endregion
    }
}
