namespace CyvoVia.Gourmania.View.Area
{
    public interface IAreaBottomPanelView : IView
    {
    }
}
