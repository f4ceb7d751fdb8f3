/*
 * Window contract that is given a ConfirmType and adds an Apply event to IWindow's Opened and
 * Close.
 */
using System;

namespace CyvoVia.Gourmania.View.Common
{
    public interface IConfirmWindow : IWindow
    {
        event Action Apply;

        ConfirmType Type { set; }
    }
}
