/*
 * Asset listing the story events that the events manager searches by name whenever an achievement
 * unlocks.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Story Events Data", menuName =
        "ScriptableObjects/Story Events/Story Events Data",
        order = 100)]
    public class StoryEventsData : ScriptableObject
    {
        public StoryEventData[] EventsData;
    }
}
