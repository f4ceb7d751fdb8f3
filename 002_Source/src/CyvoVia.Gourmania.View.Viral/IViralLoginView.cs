using System;

namespace CyvoVia.Gourmania.View.Viral
{
    public interface IViralLoginView : IView
    {
        event Action Login;
        event Action Logout;

        void UpdateLogged(bool pIsLogged);
    }
}
