namespace CyvoVia.Gourmania.View.Game
{
    public interface IFairEnterWindow : IWindow
    {
    }
}
