/*
 * Base contract for level panels, which can be locked or unlocked through SetLock.
 */
namespace CyvoVia.Gourmania.View.Level.Panels
{
    public interface ILevelPanelView : IView
    {
        void SetLock(bool pLock);
    }
}
