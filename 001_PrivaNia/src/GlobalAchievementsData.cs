/*
 * Asset that groups the global achievement event assets into a single serialized array.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Global Achievement Data", menuName =
        "ScriptableObjects/Story Events/Global Achievements")]
    public class GlobalAchievementsData : ScriptableObject
    {
        public GlobalAchievementData[] GlobalAchievements;
    }
}
