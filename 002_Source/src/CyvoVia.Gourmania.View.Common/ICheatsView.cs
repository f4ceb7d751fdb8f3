/*
 * View contract that raises Apply with a string, or Close; nothing is passed into it.
 */
using System;

namespace CyvoVia.Gourmania.View.Common
{
    public interface ICheatsView : IView
    {
        event Action<string> Apply;
        event Action Close;
    }
}
