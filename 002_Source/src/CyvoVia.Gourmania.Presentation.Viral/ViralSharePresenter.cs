using CyvoVia.Gourmania.View.Viral;

namespace CyvoVia.Gourmania.Presentation.Viral
{
    // A share window, opened at once: its share button signs in if needed, posts what the window shows and closes it
    internal abstract class ViralSharePresenter<TView> : Presenter<TView> where TView : class, IViralShareWindow
    {
        #region Methods

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Share += OnShare;

            OpenNow();
        }

        // The post, through Game.Viral on the model thread
        protected abstract void Publish();

        private void OnShare()
        {
            if (!Alive)
                return;

            if (!Parent<GamePresenter>().CheckInternet())
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                if (!Game.Viral.IsLogged)
                {
                    var lModel = Model;
                    if (Game.Viral.Login())
                        lModel.Run(lModel.UserData.Login);
                }

                if (!Alive || !Game.Viral.IsLogged)
                    return;

                Publish();

                Dispose();
            });
        }

        #endregion
    }
}
