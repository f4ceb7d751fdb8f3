// Stands in for the device's local notifications (INotifications): there is no device to show them on, so what is
// scheduled, the badge number and the clearing go nowhere.
namespace CyvoVia.Gourmania.Stubs
{
    public sealed class LocalNotifications : INotifications
    {
        public void Schedule(string pMessage, int pDelay)
        {
        }

        public void SetBadgeNumber(int pNumber)
        {
        }

        public void Clear()
        {
        }
    }
}
