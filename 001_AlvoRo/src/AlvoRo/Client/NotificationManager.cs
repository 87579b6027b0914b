/*
 * Schedules local reminder notifications and keeps them in step with game state; in premium builds
 * the singleton does nothing. The constructor builds six Notification objects, then restores the
 * enabled flag from PlayerPrefs. That assignment runs the IsEnabled setter, so every notification
 * is scheduled or cancelled at construction. The schedule helpers check IsEnabled, then either
 * schedule with a delay in seconds or cancel. The static ScheduleNotification sends one localized
 * notification under an id from a persisted counter, and each GameManager.Updated tick is passed
 * to every Notification's Update.
 */
using System;
using UnityEngine;
using AlvoRo.BusinessLogic;

namespace AlvoRo.Client
{
    
    public class NotificationManager : Singleton<NotificationManager>
    {
        private Notification reminder1Day;
        private Notification reminder3Day;
        private Notification reminder7Day;
        private Notification reminder14Day;
        private Notification explorationFinished;
        private Notification energyRestored;
        
        /// <summary>
        /// Delays in seconds: 86400 seconds is one day, so these are 1, 3, 7 and 14 days.
        /// </summary>
        public const int LaunchReminder1Day = 86400;
        public const int LaunchReminder3Day = 259200;
        public const int LaunchReminder7Day = 604800;
        public const int LaunchReminder14Day = 1209600;
        
        /// <summary>
        /// Kept as 0 or 1 to match the PlayerPrefs int it is saved to.
        /// </summary>
        private int isEnabled = 1;
        public bool IsEnabled
        {
            get
            {
                // Premium builds report disabled whatever the stored value is.
                return isEnabled == 1 && !BuildConfiguration.Premium;
            }
            set
            {
                if (BuildConfiguration.Premium)
                    return;
                
                isEnabled = value ? 1 : 0;
                
                if (isEnabled == 1)
                {
                    ActivateAllNotifications();
                }
                else
                {
                    CancelAllNotifications();
                }
                
                PlayerPrefs.SetInt("NotificationManager.isEnabled", isEnabled);
            }
        }
        
        public NotificationManager()
        {
            if (BuildConfiguration.Premium)
                return;
            
            reminder1Day = new Notification("NotificationManager.LaunchReminder1Day", "notification.launchreminder_1day");
            reminder3Day = new Notification("NotificationManager.LaunchReminder3Day", "notification.launchreminder_3day");
            reminder7Day = new Notification("NotificationManager.LaunchReminder7Day", "notification.launchreminder_7day");
            reminder14Day = new Notification("NotificationManager.LaunchReminder14Day", "notification.launchreminder_14day");
            explorationFinished = new Notification("NotificationManager.ExplorationEnded", "notification.explorationended");
            energyRestored = new Notification("NotificationManager.EnergyRestored", "notification.energyrestored");
            
            // This must come after the six fields are created, because the setter calls Schedule
            // or Cancel on them. A missing key counts as enabled.
            IsEnabled = PlayerPrefs.GetInt("NotificationManager.isEnabled", 1) == 1;
            
            GameManager.Updated += OnUpdated;
        }
        
        public void Init()
        {
        }
        
        ~NotificationManager()
        {
            if (BuildConfiguration.Premium)
                return;
            
            GameManager.Updated -= OnUpdated;
        }
        
        public void ActivateAllNotifications()
        {
            ScheduleLaunchReminder();
            ScheduleExplorationFinished();
            ScheduleEnergyRestored();
        }
        
        public void CancelAllNotifications()
        {
            reminder1Day.Cancel();
            reminder3Day.Cancel();
            reminder7Day.Cancel();
            reminder14Day.Cancel();
            explorationFinished.Cancel();
            energyRestored.Cancel();
        }
        
        public void ScheduleLaunchReminder()
        {
            if (!IsEnabled)
                return;
            
            reminder1Day.Schedule(LaunchReminder1Day);
            reminder3Day.Schedule(LaunchReminder3Day);
            reminder7Day.Schedule(LaunchReminder7Day);
            reminder14Day.Schedule(LaunchReminder14Day);
        }
        
        public void ScheduleExplorationFinished()
        {
            if (!IsEnabled)
                return;
            
            // Only an exploring spaceship gets a reminder. The delay is the remaining time
            // truncated to whole seconds, so 90.7 s left schedules at 90.
            if (Spaceship.Instance.State == Spaceship.SpaceshipState.Exploring)
            {
                double seconds = (Spaceship.Instance.FinishExplorationTime - DateTime.Now).TotalSeconds;
                explorationFinished.Schedule((int)seconds);
            }
            else
            {
                explorationFinished.Cancel();
            }
        }
        
        public void ScheduleEnergyRestored()
        {
            if (!IsEnabled)
                return;
            
            // When energy is already full or endless, no reminder is needed and any earlier one is
            // cancelled.
            if (!EnergyManager.Instance.IsEnergyFilled && !PlayerProfile.EndlessEnergy)
            {
                energyRestored.Schedule(EnergyManager.Instance.GetSecondsToFillEnergy());
            }
            else
            {
                energyRestored.Cancel();
            }
        }
        
        public static int NotificationIdCounter
        {
            get
            {
                return PlayerPrefs.GetInt("NotificationManager.lastNotificationId", 1);
            }
            set
            {
                PlayerPrefs.SetInt("NotificationManager.lastNotificationId", value);
            }
        }
        
        public static int ScheduleNotification(string descId, int seconds)
        {
            // Post-increment on the property reads the stored id and writes it back plus one. A
            // stored 5 gives this notification id 5 and leaves 6 saved; a missing key starts at 1.
            int notificationId = NotificationIdCounter++;
            
            string text = LocalizationManager.Instance.Get("notification.title");
            string desc = LocalizationManager.Instance.Get(descId);
            TimeSpan time = TimeSpan.FromSeconds(seconds);
            
            // The title comes from one shared key and the body from descId.
            LocalNotification.SendNotification(notificationId, time, text, desc);
            
            return notificationId;
        }
        
        private void OnUpdated()
        {
            reminder1Day.Update();
            reminder3Day.Update();
            reminder7Day.Update();
            reminder14Day.Update();
            explorationFinished.Update();
            energyRestored.Update();
        }
    }
}
