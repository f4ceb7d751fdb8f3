/*
 * Window contract that takes play statistics and exposes a rating sub-view.
 */
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.View.Viral;

namespace CyvoVia.Gourmania.View.Level
{
    public interface ILevelWinWindow : IWindow
    {
        IViralRatingView RatingView { get; }
        PlayFieldStatistics Statistics { set; }
    }
}
