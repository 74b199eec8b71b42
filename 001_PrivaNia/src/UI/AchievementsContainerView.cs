/*
 * On Start, builds one AchievementView child per entry in the assigned global achievements data
 * and gives each its texts and its locked or unlocked look.
 */
using UnityEngine;

namespace PrivaNia.UI
{
    public class AchievementsContainerView : MonoBehaviour
    {
        [Header("Content")]
        [SerializeField] private AchievementView achievementPrefab;

        [Header("Input Data")] 
        [SerializeField] private GlobalAchievementsData achievementsData;

        private void Start()
        {
            // With no data asset assigned nothing is built; a null array is handled the same way
            // in SetupAchievements.
            if (achievementsData == null)
            {
                return;
            }
            
            SetupAchievements(achievementsData.GlobalAchievements);
        }

        private void SetupAchievements(GlobalAchievementData[] achievements)
        {
            if (achievements == null)
            {
                return;
            }

            for (int index = 0; index < achievements.Length; index++)
            {
                // Views are only added, never cleared, so a second setup would duplicate the list;
                // it runs only once, from Start.
                AchievementView achievementGO = Instantiate(achievementPrefab, transform);
                achievementGO.SetText(achievements[index].title, achievements[index].text);
                if (achievements[index].unlocked)
                {
                    achievementGO.ShowUnlocked();
                }
                else
                {
                    achievementGO.ShowLocked();
                }
            }
        }   
    }
}
