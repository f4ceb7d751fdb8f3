/*
 * Empty marker interface with no members, and not derived from IView.
 */
namespace CyvoVia.Gourmania.View.Common
{
    public interface IOrientationView
    {
    }
}
