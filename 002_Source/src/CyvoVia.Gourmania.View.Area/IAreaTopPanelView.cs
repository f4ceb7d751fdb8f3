namespace CyvoVia.Gourmania.View.Area
{
    public interface IAreaTopPanelView : IView
    {
    }
}
