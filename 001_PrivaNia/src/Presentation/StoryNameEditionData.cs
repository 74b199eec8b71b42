/*
 * Holds a StoryNameEdition value as a ScriptableObject so that scenes can share it at runtime.
 */
using UnityEngine;

namespace PrivaNia.Presentation
{
    [CreateAssetMenu(fileName = "Story Name Edition Data", menuName = "ScriptableObjects/Inputs-Outputs/Specific/Story Edition Name Data", order = 2)]
    public class StoryNameEditionData : ScriptableObject
    {
        public StoryNameEdition data;
    }
}
