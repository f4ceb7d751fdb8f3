using System;

namespace CyvoVia.Gourmania.View
{
    public interface IWindow : IView
    {
        event Action Opened;
        event Action Close;

        void Open();
        void Hide();
    }
}
