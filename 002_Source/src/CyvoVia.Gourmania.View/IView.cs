using System;

namespace CyvoVia.Gourmania.View
{
    public interface IView : IDisposable
    {
        event Action CreateView;
        event Action DestroyView;

        bool Alive { get; }
    }
}
