/*
 * Window contract that takes play statistics, exposes a rating sub-view and raises Retry.
 */
using System;
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.View.Viral;

namespace CyvoVia.Gourmania.View.Level
{
    public interface ILevelLoseWindow : IWindow
    {
        event Action Retry;

        IViralRatingView RatingView { get; }
        PlayFieldStatistics Statistics { set; }
    }
}
