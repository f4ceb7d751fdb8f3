/*
 * Window contract that is told which InfoType to show: a general message or a no-internet notice.
 */
namespace CyvoVia.Gourmania.View.Common
{
    public interface IInfoWindow : IWindow
    {
        InfoType Type { set; }
    }
}
