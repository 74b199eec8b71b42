/*
 * Keeps an ordered list of notices drawn from three pools. Awake takes the first three Pool
 * components in order as help, local achievement and global achievement pools. Each added notice
 * is reparented under the active parent, appended, initialised and, unless paused, started. Only
 * notices whose list index is below maxNotificationCount start; the rest wait. When a notice
 * finishes dismissing it calls RemoveNotification, which moves it under the inactive parent and
 * starts hidden notices that now fall under the cap. The first manager's Start sets the static
 * instance, and any later manager destroys its own GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PrivaNia
{
    public class NotificationManager : MonoBehaviour
    {
        #region Attributes
        #region Editor
        [SerializeField]
        private Transform activeNotificationsParent;

        [SerializeField]
        private Transform inactiveNotificationsParent;

        [SerializeField]
        private int maxNotificationCount = 5;

        /// <summary>
        /// Set in Start rather than Awake, so anything reading it before this object's Start finds
        /// null.
        /// </summary>
        public static NotificationManager instance;

        private Pool helpNotificationsPool;
        private Pool localAchievementsPool;
        private Pool globalAchievementsPool;

        private List<Notification> notifications = new List<Notification>();

        private bool isPaused;

        private const string localAchievementText = "¡Ganaste una estrella!";
        private const string localAchievementDescriptionText = "Objetivo cumplido: ";

        [SerializeField]
        private AudioClip localNotificationAudioClip;
        #endregion
        #endregion

        #region Unity Methods
        void Awake()
        {
            // Depends on GetComponents returning the Pool components in their order on this
            // GameObject, and needs at least three of them.
            helpNotificationsPool = GetComponents<Pool>()[0];
            localAchievementsPool = GetComponents<Pool>()[1];
            globalAchievementsPool = GetComponents<Pool>()[2];
        }

        // Start is called before the first frame update
        void Start()
        {
            if (instance == null)
            {
                instance = this;
            }
            else if (instance != this)
            {
                Destroy(this.gameObject);
            }
        }
        #endregion

        public void PauseNotifications()
        {
            isPaused = true;
        }

        public void ResumeNotifications()
        {
            isPaused = false;

            // Each listed notice goes through Notify, which skips notices already showing and
            // those at an index at or above the cap.
            for (int i = 0; i < notifications.Count; ++i)
            {
                Notify(notifications[i]);
            }
        }

        public void AddHelpNotification(string title, string description, AudioClip audioClip)
        {
            var notification = helpNotificationsPool.Spawn().GetComponent<Notification>();

            AddNotification(notification, title, description, audioClip);
        }

        public void AddLocalAchievementNotification(string description)
        {
            var notification = localAchievementsPool.Spawn().GetComponent<Notification>();

            string descriptionText;

            // Example: "Reach level 3" becomes "Objetivo cumplido: <b>reach level 3</b>". Text
            // that already starts lowercase, or is null or empty, is wrapped unchanged.
            if (!string.IsNullOrEmpty(description) && !char.IsLower(description[0]))
            {
                descriptionText = localAchievementDescriptionText + "<b>" + char.ToLower(description[0]) + description.Substring(1) + "</b>";
            }
            else
            {
                descriptionText = localAchievementDescriptionText + "<b>" + description + "</b>";
            }

            AddNotification(notification, localAchievementText, descriptionText, localNotificationAudioClip);
        }

        public void AddGlobalAchievementNotification(string title, string description)
        {
            var notification = globalAchievementsPool.Spawn().GetComponent<Notification>();

            AddNotification(notification, title, description);
        }

        private void AddNotification(Notification notification, string title, string description, AudioClip audioClip = null)
        {
            // Set active notifications parent for render purposes
            notification.transform.SetParent(activeNotificationsParent);

            // Add notification
            notifications.Add(notification);

            // Initialize
            notification.Init(title, description, audioClip);

            // While paused, the notice stays listed and hidden until ResumeNotifications retries
            // it.
            if (!isPaused)
            {
                Notify(notification);
            }
        }

        private void Notify(Notification notification)
        {
            // Uses list position as the slot, as RemoveNotification does, so only the oldest
            // notices up to the cap start and the rest wait until some are removed.
            if (notification.IsHidden() && notifications.IndexOf(notification) < maxNotificationCount)
            {
                notification.StartNotification();
            }
        }

        public void RemoveNotification(Notification n)
        {
            // Removal shifts later notices down one index. Example with a cap of 5 and seven
            // listed: removing index 0 moves the old index 5 to 4, where the loop starts it, while
            // the old index 6 becomes 5 and keeps waiting.
            notifications.Remove(n);

            // Set inactive parent for render purposes
            n.transform.SetParent(inactiveNotificationsParent);

            // This loop does not check isPaused, so a removal starts waiting notices even while
            // notifications are paused.
            for (int i = 0; i < notifications.Count; ++i)
            {
                if (notifications[i].IsHidden() && i < maxNotificationCount)
                {
                    notifications[i].StartNotification();
                }
            }
        }

        public void RemoveAllNotifications()
        {
            // Dismiss only starts the animation, and each notice removes itself about half a
            // second later, so the list does not change during this loop.
            for (int i = 0; i < notifications.Count; ++i)
            {
                notifications[i].Dismiss();
            }
        }
    }
}
