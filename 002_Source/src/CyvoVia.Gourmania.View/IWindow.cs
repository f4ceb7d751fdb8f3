using System;

namespace CyvoVia.Gourmania.View
{
    // A view that the WindowQueue opens in its turn
    public interface IWindow : IView
    {
        // raised once the window has opened (Window.OnOpenedEvent)
        event Action Opened;
        // raised when the window asks to close (Window.OnClose: its close button, a ribbon's own timer)
        event Action Close;

        void Open();
        // closes the window; the view stays until disposed
        void Hide();
    }
}
