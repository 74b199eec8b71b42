/*
 * Drives an AchievementView by hand. One method fills it with fixed sample title and body text,
 * and the other switches it between its locked and unlocked looks.
 */
using TMPro;
using PrivaNia.UI;
using UnityEngine;

namespace PrivaNia.Tests
{
    public class AchievementTest : MonoBehaviour
    {
        [SerializeField]
        private AchievementView achievementView;

        public void FillWithData()
        {
            achievementView.SetText("Ejemplo", "Lorem ipsum Lorem ipsum Lorem ipsum Lorem ipsum");
        }

        public void ToggleLockUnlock(bool isLock)
        {
            if (isLock)
            {
                achievementView.ShowLocked();
            } else
            {
                achievementView.ShowUnlocked();
            }
        }
    }
}
