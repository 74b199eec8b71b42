/*
 * Asset that holds the local achievement event assets in a single serialized array.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Local Achievements Data", menuName =
        "ScriptableObjects/Story Events/Local Achievements")]
    public class LocalAchievementsData : ScriptableObject
    {
        public LocalAchievementData[] LocalAchievements;
    }
}
