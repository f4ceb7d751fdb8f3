namespace CyvoVia.Gourmania.View.Viral
{
    public interface IViralEpisodeCompleteWindow : IWindow
    {
        int Episode { set; }
    }
}
