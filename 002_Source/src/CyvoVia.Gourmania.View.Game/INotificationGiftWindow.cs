/*
 * Window contract that is given an item and a count to show.
 */
using CyvoVia.Gourmania.Model.Static.Items;

namespace CyvoVia.Gourmania.View.Game
{
    public interface INotificationGiftWindow : IWindow
    {
        Item Item { set; }
        int Count { set; }
    }
}
