/*
 * Schedules localized local notifications through the cross-platform notification client, gated by
 * a saved preference. The static constructor clears delivered notifications when the class is
 * first used. SendNotification looks up the body text by key and attaches fixed icon and sound
 * names. It uses a time-interval trigger and submits the request under an incrementing id.
 * Switching the preference off removes pending and delivered notifications and restarts ids at
 * zero.
 */
using UnityEngine;
using SA.CrossPlatform.Notifications;

namespace AlvoRo
{
    public class NotificationManager
    {
        /// <summary>
        /// Initialized when the class is first used, so the localization singleton must be ready by
        /// then.
        /// </summary>
        private static readonly string title = Singleton<LocalizationManager>.Instance.Get("notification.title");
        private const string isOnPrefsKey = "NotificationManager.isEnabled";

        public static Texture2D notificationLargeIcon;

        private static int currentRequestId = 0;

        
        static NotificationManager()
        {
            Debug.Log("UM_NotificationCenter.Client.RemoveAllDeliveredNotifications");
            UM_NotificationCenter.Client.RemoveAllDeliveredNotifications();
        }

        public static bool IsEnabled
        {
            // Defaults to enabled when the key has never been saved.
            get { return PlayerPrefsExtra.GetBool(isOnPrefsKey, true); }
            set
            {
                PlayerPrefsExtra.SetBool(isOnPrefsKey, value);
                if (!value)
                {
                    CancelAllNotifications();
                }
            }
        }

        public static void SendNotification(string messageKey, System.TimeSpan delay)
        {
            if (!IsEnabled)
            {
                return;
            }
            
            string message = Singleton<LocalizationManager>.Instance.Get(messageKey);
            // The cast truncates fractional seconds, so a delay of 90.7 seconds schedules at 90.
            int time = (int) delay.TotalSeconds;

            UM_iNotificationsClient client = UM_NotificationCenter.Client;

            client.OnNotificationClick.AddListener((UM_NotificationRequest request) =>
            {
                
            });

            UM_TimeIntervalNotificationTrigger trigger = new UM_TimeIntervalNotificationTrigger(time);

            UM_Notification notification = new UM_Notification();
            notification.SetTitle("AlvoRo");
            notification.SetBody(message);

            notification.SetSmallIconName("notify_icon_small.png");

            notification.SetSoundName("notification_medkit.ogg");
            if (notificationLargeIcon == null)
            {
                // Loaded only when the cached icon is null, then reused by later calls through the
                // public static field.
                notificationLargeIcon = SA.Foundation.Utility.SA_IconManager.GetIconAtPath("Sprites/notification_large_icon");;
            }
            notification.SetLargeIcon(notificationLargeIcon);
            
            int requestId = getNextRequestId;
            UM_NotificationRequest request2 = new UM_NotificationRequest(requestId, notification, trigger);            
            client.AddNotificationRequest(request2, (result) =>
            {
                if (result.IsSucceeded)
                {
                }
                else
                {
                    // Failures are only logged; the caller gets no result back.
                    Debug.Log(result.Error.FullMessage);
                }
            });
        }

        private static int getNextRequestId
        {
            // The postfix increment returns the current value before advancing it, so the first
            // call yields 0 and the next yields 1.
            get { return currentRequestId++; }
        }

        public static void CancelAllNotifications()
        {
            UM_NotificationCenter.Client.RemoveAllDeliveredNotifications();
            UM_NotificationCenter.Client.RemoveAllPendingNotifications();
            // The ids restart at zero only after every pending request has been removed above.
            currentRequestId = 0;
        }
    }
}
