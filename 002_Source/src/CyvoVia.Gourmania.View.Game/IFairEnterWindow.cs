/*
 * Window contract that adds a single Enter event to IWindow.
 */
using System;

namespace CyvoVia.Gourmania.View.Game
{
    public interface IFairEnterWindow : IWindow
    {
        event Action Enter;
    }
}
