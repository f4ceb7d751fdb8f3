/*
 * A presenter that can be started as a scene through Play.
 */
namespace CyvoVia.Gourmania.Presentation
{
    internal interface IScenePresenter
    {
        void Play();
    }
}
