using CyvoVia.Gourmania.View.Viral;

namespace CyvoVia.Gourmania.Presentation.Viral
{
    /// <summary>
    ///     The player's own best score on a level beaten by the win.
    /// </summary>
    internal sealed class ViralNewRecordPresenter : ViralSharePresenter<IViralNewRecordWindow>
    {
        #region Methods

        protected override void Publish()
        {
            Game.Viral.PublishNewRecord();
        }

        #endregion
    }
}
