/*
 * Combines IWindow and ILoggedChangeView with no members of its own.
 */
namespace CyvoVia.Gourmania.View.Viral
{
    public interface ILoggedChangeWindow : IWindow, ILoggedChangeView
    {
    }
}
