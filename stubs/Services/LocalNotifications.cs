// Stands in for the device's local notifications (INotifications): records what is scheduled, and the badge number,
// until cleared; each notification scheduled and badge number set writes a line to the game's log.
using System.Collections.Generic;
using CyvoVia.Core;

namespace CyvoVia.Gourmania.Stubs
{
    public sealed class LocalNotifications : INotifications
    {
        private const string LogTag = "LocalNotifications";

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
            Log.Info(LogTag, string.Format("Scheduled in {0} s: {1}", pDelay, pMessage));
        }

        public void SetBadgeNumber(int pNumber)
        {
            BadgeNumber = pNumber;
            Log.Info(LogTag, "Badge: " + pNumber);
        }

        public void Clear()
        {
            Scheduled.Clear();
            BadgeNumber = 0;
        }
    }
}
