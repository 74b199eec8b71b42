/*
 * Holds a StoryText value as a ScriptableObject so that scenes can share it at runtime.
 */
using PrivaNia.UI;
using UnityEngine;

namespace PrivaNia.Presentation
{
    [CreateAssetMenu(fileName = "Story Text Data", menuName = "ScriptableObjects/Inputs-Outputs/Specific/Story Text Data", order = 7)]
    public class StoryTextData : ScriptableObject
    {
        public StoryText data;
    }
}
