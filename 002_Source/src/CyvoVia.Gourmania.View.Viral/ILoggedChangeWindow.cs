namespace CyvoVia.Gourmania.View.Viral
{
    public interface ILoggedChangeWindow : IWindow
    {
        void UpdateLogged(bool pIsLogged);
    }
}
