using System.Collections.Generic;

namespace Dorretra.Util
{
    /// <summary>
    /// Local and push notifications. With no device notification service here, scheduled
    /// notifications are only recorded (one per id) and no push token is ever issued, so none is
    /// posted to the server.
    /// </summary>
    public static class Notification
    {
        public class LocalNotification
        {
            public int id;
            public string title;
            public string message;
            public int delaySeconds;
        }

        private static readonly Dictionary<int, LocalNotification> _scheduled = new Dictionary<int, LocalNotification>();

        public static bool isRegistered { get; private set; }
        /// <summary>The device's push token; null, as there is no push service here.</summary>
        public static string deviceToken { get; private set; }
        public static int badgeCount { get; private set; }

        /// <summary>The pending local notifications, by id.</summary>
        public static IDictionary<int, LocalNotification> scheduledNotifications
        {
            get { return _scheduled; }
        }

        public static void RegisterNotifications()
        {
            isRegistered = true;
        }

        /// <summary>
        /// Schedules a notification delaySeconds from now, replacing any pending one with the same
        /// id.
        /// </summary>
        public static void ScheduledLocalNotifications(string title, string message, int delaySeconds, int id)
        {
            _scheduled[id] = new LocalNotification { id = id, title = title, message = message, delaySeconds = delaySeconds };
        }

        public static void ResetAppBadgeIcon()
        {
            badgeCount = 0;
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
