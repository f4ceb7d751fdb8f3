/*
 * Share window contract that is given an episode number.
 */
namespace CyvoVia.Gourmania.View.Viral
{
    public interface IViralEpisodeCompleteWindow : IViralShareWindow
    {
        int Episode { set; }
    }
}
