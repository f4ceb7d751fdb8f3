/*
 * Gives the fairs panel view the fairs flagged for display and, when the view raises one, opens
 * that fair's enter window on Base from the model side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Gourmania.Model.User.Fairs;
using CyvoVia.Gourmania.Presentation.Game;
using CyvoVia.Gourmania.View.Area;

namespace CyvoVia.Gourmania.Presentation.Area
{
    /// <summary>
    ///     The map's fairs panel: the fairs on display, each opening its enter window.
    /// </summary>
    internal sealed class AreaFairsPanelPresenter : Presenter<IAreaFairsPanelView>
    {
        #region Methods

        protected override void OnCreateView()
        {
            base.OnCreateView();

            // Only fairs with IsDisplay set are passed, and the list is taken once, when the view
            // is created.
            View.Fairs = UserData.Fairs.All.Values.Where(i => i.IsDisplay).ToList();

            View.Fair += OnFair;
        }

        private void OnFair(UserFair pFair)
        {
            if (!Alive)
                return;

            Model.Run(() =>
            {
                // Alive is checked again inside the action, which may run after the panel is gone.
                if (!Alive)
                    return;

                Base.Create(new FairEnterPresenter(pFair));
            });
        }

        #endregion
    }
}
