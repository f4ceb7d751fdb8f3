namespace CyvoVia.Gourmania.View.Area
{
    public interface IAreaFairsPanelView : IView
    {
    }
}
