// Stands in for the device's local notifications (INotifications): records what is scheduled, and the badge number,
// until cleared.
using System.Collections.Generic;

namespace CyvoVia.Gourmania.Stubs
{
    public sealed class LocalNotifications : INotifications
    {
        public LocalNotifications()
        {
            Scheduled = new List<KeyValuePair<string, int>>();
        }

        /// <summary>
        /// Message and delay in seconds of each notification scheduled.
        /// </summary>
        public IList<KeyValuePair<string, int>> Scheduled { get; private set; }

        public int BadgeNumber { get; private set; }

        public void Schedule(string pMessage, int pDelay)
        {
            Scheduled.Add(new KeyValuePair<string, int>(pMessage, pDelay));
        }

        public void SetBadgeNumber(int pNumber)
        {
            BadgeNumber = pNumber;
        }

        public void Clear()
        {
            Scheduled.Clear();
            BadgeNumber = 0;
        }
    }
}
