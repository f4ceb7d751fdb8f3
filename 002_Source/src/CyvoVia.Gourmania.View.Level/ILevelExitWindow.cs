/*
 * Window contract that adds a single Exit event to IWindow.
 */
using System;

namespace CyvoVia.Gourmania.View.Level
{
    public interface ILevelExitWindow : IWindow
    {
        event Action Exit;
    }
}
