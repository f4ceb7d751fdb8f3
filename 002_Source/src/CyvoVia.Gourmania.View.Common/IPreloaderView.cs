/*
 * Loader view contract that adds explicit Show and Hide calls and a write-only IsTest flag.
 */
namespace CyvoVia.Gourmania.View.Common
{
    public interface IPreloaderView : ILoaderView
    {
        bool IsTest { set; }

        void Show();
        void Hide();
    }
}
