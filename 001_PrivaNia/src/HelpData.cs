/*
 * Help event asset: a title and audio clip passed to the help notification, a stage from 0 to 2,
 * and a flag for initial listing.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Help Data", menuName =
        "ScriptableObjects/Story Events/Help",
        order = 0)]
    public class HelpData: StoryEventData
    {
        public string title;
        
        public AudioClip audio;

        [Range(0, 2)]
        public int stage;
        
        public bool shouldAppearOnListFromStart;
    }
}
