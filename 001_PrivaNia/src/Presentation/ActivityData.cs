/*
 * Holds an Activity value as a ScriptableObject asset so that scenes can share it at runtime.
 */
using PrivaNia.Communication.Model;
using UnityEngine;

namespace PrivaNia.Presentation
{
    [CreateAssetMenu(fileName = "Activity Data", menuName = "ScriptableObjects/Inputs-Outputs/Specific/Activity Data", order = 8)]
    public class ActivityData : ScriptableObject
    {
        /// <summary>
        /// Hidden from the Inspector because the value is written by code, not set up by hand in
        /// the editor.
        /// </summary>
        [HideInInspector]
        public Activity data;
    }
}
