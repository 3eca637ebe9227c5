// Stand-in for UTNotifications: local notifications are accepted and never shown.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
    public class ReceivedNotification
    {
        public string title;
        public string text;
        public int id;
        public IDictionary<string, string> userData;
    }

    public class Manager
    {
        public delegate void OnNotificationClickedHandler(ReceivedNotification notification);

        private static readonly Manager instance = new Manager();

        public static Manager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Never raised here; UTNotifications raises it when a notification is clicked.
        /// </summary>
        public event OnNotificationClickedHandler OnNotificationClicked;

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
        {
            return true;
        }

        public void ScheduleNotification(DateTime triggerDateTime, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1)
        {
        }

        public void CancelNotification(int id)
        {
        }

        public void CancelAllNotifications()
        {
        }
    }
}
