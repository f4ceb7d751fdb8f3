namespace CyvoVia.Gourmania.View.Viral
{
    public interface IViralRatingView : IView
    {
    }
}
