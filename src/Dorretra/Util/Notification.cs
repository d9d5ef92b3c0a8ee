using System.Collections.Generic;

namespace Dorretra.Util
{
    /// <summary>
    /// Local and push notifications. With no device notification service here, scheduled
    /// notifications are only kept (one per id) and no push token is ever issued, so none is
    /// posted to the server.
    /// </summary>
    public static class Notification
    {
        private static readonly Dictionary<int, string> _scheduled = new Dictionary<int, string>();

        public static void RegisterNotifications()
        {
        }

        /// <summary>
        /// Schedules a notification delaySeconds from now, replacing any pending one with the same
        /// id.
        /// </summary>
        public static void ScheduledLocalNotifications(string title, string message, int delaySeconds, int id)
        {
            _scheduled[id] = title + ": " + message + " (in " + delaySeconds + " s)";
        }

        /// <summary>
        /// No badge is shown off-device.
        /// </summary>
        public static void ResetAppBadgeIcon()
        {
        }

        /// <summary>
        /// Cancels every pending local notification.
        /// </summary>
        public static void CancelNotiifcation()
        {
            _scheduled.Clear();
        }
    }
}
