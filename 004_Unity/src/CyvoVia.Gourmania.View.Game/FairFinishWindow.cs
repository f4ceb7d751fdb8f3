/*
 * Window that adds no behaviour of its own to its Window base.
 */
namespace CyvoVia.Gourmania.View.Game
{
    sealed class FairFinishWindow : Window, IFairFinishWindow
    {
    }
}
