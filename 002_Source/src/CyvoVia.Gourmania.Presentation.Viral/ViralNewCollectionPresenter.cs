using CyvoVia.Gourmania.View.Viral;

namespace CyvoVia.Gourmania.Presentation.Viral
{
    /// <summary>
    ///     A better medal in the collections, earned by the win of a collection level.
    /// </summary>
    internal sealed class ViralNewCollectionPresenter : ViralSharePresenter<IViralNewCollectionWindow>
    {
        #region Methods

        protected override void Publish()
        {
            Game.Viral.PublishNewCollection();
        }

        #endregion
    }
}
