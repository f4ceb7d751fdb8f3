/*
 * Controller contract for the view side: shared tools, running an action, creating a view by type
 * and variant, and quitting.
 */
using System;
using CyvoVia.Gourmania.View.Tools;

namespace CyvoVia.Gourmania.View
{
    public interface IViewController
    {
        IViewTools Tools { get; set; }

        void Run(Action pAction);
        IView CreateView(Type pType, object pVariant);
        void Quit();
    }
}
