/*
 * Window contract that adds a single Share event to IWindow.
 */
using System;

namespace CyvoVia.Gourmania.View.Viral
{
    public interface IViralShareWindow : IWindow
    {
        event Action Share;
    }
}
