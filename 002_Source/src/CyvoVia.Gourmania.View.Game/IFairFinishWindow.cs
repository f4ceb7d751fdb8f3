/*
 * Window contract with no members beyond those of IWindow.
 */
namespace CyvoVia.Gourmania.View.Game
{
    public interface IFairFinishWindow : IWindow
    {
    }
}
