/*
 * Base view contract: disposable, with a CreateView event and an Alive flag.
 */
using System;

namespace CyvoVia.Gourmania.View
{
    public interface IView : IDisposable
    {
        event Action CreateView;

        bool Alive { get; }
    }
}
