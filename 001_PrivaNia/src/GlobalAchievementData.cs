/*
 * Story event asset for a global achievement, adding the title that is passed to its notification.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Global Achievement Data", menuName =
        "ScriptableObjects/Story Events/Global Achievement",
        order = 2)]
    public class GlobalAchievementData: StoryEventData
    {
        public string title;
    }
}
