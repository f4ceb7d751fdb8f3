/*
 * Contract for content that is handed an IView as its container through InitializeContainer.
 */
namespace CyvoVia.Gourmania.View.Common
{
    public interface IContentView
    {
        void InitializeContainer(IView pContainer);
    }
}
