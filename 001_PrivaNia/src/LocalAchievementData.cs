/*
 * Local achievement event with a string id, plus a stage and a star number (each 0 to 2) that
 * together index its unlock status.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Local Achievement Data", menuName =
        "ScriptableObjects/Story Events/Local Achievement",
        order = 1)]
    public class LocalAchievementData: StoryEventData
    {
        public string id;
        
        [Range(0, 2)]
        public int stage;
        
        [Range(0, 2)]
        public int starNumber;
    }
}
