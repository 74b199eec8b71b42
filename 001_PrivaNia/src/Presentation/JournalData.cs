/*
 * Stores per-step flags and per-step text for a journal as a runtime asset. Neither array is sized
 * here, so code must create both before they are used.
 */
using UnityEngine;

namespace PrivaNia.Presentation
{
    [CreateAssetMenu(fileName = "Journal Data", menuName = "ScriptableObjects/Inputs-Outputs/Specific/Journal Data")]
    public class JournalData : ScriptableObject
    {
        [HideInInspector]
        public bool[] Steps;
        [HideInInspector]
        public string[] DifficultyExperience;
    }
}
