/*
 * Sends test notifications to NotificationManager.instance from two input fields: a help notice
 * with title and description, a local achievement with only the description, and a global
 * achievement with both.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Tests
{
    public class NotificationSystemTest : MonoBehaviour
    {
        [SerializeField]
        private InputField titleInput;
        [SerializeField]
        private InputField descriptionInput;

        public void AddHelp()
        {
            // The third argument is passed as null.
            NotificationManager.instance.AddHelpNotification(titleInput.text, descriptionInput.text, null);
        }

        public void AddLocalAchievement()
        {
            NotificationManager.instance.AddLocalAchievementNotification(descriptionInput.text);
        }

        public void AddGlobalAchievement()
        {
            NotificationManager.instance.AddGlobalAchievementNotification(titleInput.text, descriptionInput.text);
        }
    }
}
