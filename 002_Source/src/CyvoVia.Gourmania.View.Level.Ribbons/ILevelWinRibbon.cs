/*
 * Window contract given a static level; the full namespace is written because Level alone here
 * names the View.Level namespace.
 */
namespace CyvoVia.Gourmania.View.Level.Ribbons
{
    public interface ILevelWinRibbon : IWindow
    {
        CyvoVia.Gourmania.Model.Static.Levels.Level Level { set; }
    }
}
