/*
 * Shows an error window: the message given to the constructor is kept and copied to the view's
 * Message right after the base class creates the view.
 */
using CyvoVia.Gourmania.View.Common;

namespace CyvoVia.Gourmania.Presentation.Common
{
    internal sealed class ErrorPresenter : Presenter<IErrorView>
    {
        #region Fields

        private readonly string mMessage;

        #endregion

        #region Constructors

        public ErrorPresenter(string pMessage)
        {
            mMessage = pMessage;
        }

        #endregion

        #region Methods

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Message = mMessage;
        }

        #endregion
    }
}
