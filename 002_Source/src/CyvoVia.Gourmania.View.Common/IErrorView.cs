namespace CyvoVia.Gourmania.View.Common
{
    public interface IErrorView : IView
    {
        int ErrorCode { set; }
        string Message { set; }
    }
}
