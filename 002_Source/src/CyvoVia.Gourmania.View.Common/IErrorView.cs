/*
 * View contract whose only member is a write-only error message text.
 */
namespace CyvoVia.Gourmania.View.Common
{
    public interface IErrorView : IView
    {
        string Message { set; }
    }
}
