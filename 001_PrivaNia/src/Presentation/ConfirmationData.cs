/*
 * Carries the text and the two button actions for a confirmation dialog in a shared asset that
 * ConfirmationScreenView reads when it starts.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;
using PrivaNia.Common;

namespace PrivaNia.Presentation
{
    [CreateAssetMenu(fileName = "Confirmation Data", menuName = "ScriptableObjects/Inputs-Outputs/Generic/Confirmation Data", order = 3)]
    public class ConfirmationData : ScriptableObject
    {
        public string title;
        [TextArea(3, 5)]
        public string description;
        /// <summary>
        /// Unity does not serialize delegates, so both actions must be assigned by code at runtime
        /// before the view reads this asset.
        /// </summary>
        public UnityAction acceptAction;
        public UnityAction cancelAction;
        public string acceptText;
        public string cancelText;
    }
}
