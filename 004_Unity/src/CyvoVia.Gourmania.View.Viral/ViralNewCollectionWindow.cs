/*
 * Adds nothing to ViralShareWindow; it only gives this window its own type.
 */
namespace CyvoVia.Gourmania.View.Viral
{
    sealed class ViralNewCollectionWindow : ViralShareWindow, IViralNewCollectionWindow
    {
    }
}
