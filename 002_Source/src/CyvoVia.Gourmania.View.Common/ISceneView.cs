/*
 * View contract for a whole scene, which adds a single Play call to IView.
 */
namespace CyvoVia.Gourmania.View.Common
{
    public interface ISceneView : IView
    {
        void Play();
    }
}
