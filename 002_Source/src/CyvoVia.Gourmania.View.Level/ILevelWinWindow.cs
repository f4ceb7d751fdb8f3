namespace CyvoVia.Gourmania.View.Level
{
    public interface ILevelWinWindow : IWindow
    {
    }
}
