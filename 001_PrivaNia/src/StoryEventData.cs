/*
 * Base event asset: the notification text, plus an unlocked flag that the events manager sets.
 */
using UnityEngine;

namespace PrivaNia
{
    public class StoryEventData: ScriptableObject
    {
        [TextArea(3,10)]
        public string text;

        public bool unlocked;
    }
}
