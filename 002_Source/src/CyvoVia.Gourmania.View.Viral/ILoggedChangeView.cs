/*
 * View contract that is told of login state changes through UpdateLogged.
 */
namespace CyvoVia.Gourmania.View.Viral
{
    public interface ILoggedChangeView : IView
    {
        void UpdateLogged(bool pIsLogged);
    }
}
