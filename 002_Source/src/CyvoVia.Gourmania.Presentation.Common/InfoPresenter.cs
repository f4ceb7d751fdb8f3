/*
 * Shows an information window of the type given at construction: once the view is created it sets
 * the view's Type and opens it at once, and the type stays readable through Type.
 */
using CyvoVia.Gourmania.View.Common;

namespace CyvoVia.Gourmania.Presentation.Common
{
    internal sealed class InfoPresenter : Presenter<IInfoWindow>
    {
        #region Fields

        private readonly InfoType mType;

        #endregion

        #region Properties

        public InfoType Type
        {
            get { return mType; }
        }

        #endregion

        #region Constructors

        public InfoPresenter(InfoType pType)
        {
            mType = pType;
        }

        #endregion

        #region Methods

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Type = Type;

            OpenNow();
        }

        #endregion
    }
}
