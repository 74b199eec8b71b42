/*
 * Describes an error screen as an asset: an image, a title, a description with its font size, and
 * which action buttons appear, each with a label and a runtime action. ErrorScreenView reads these
 * fields when it applies its data.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;
using PrivaNia.Common;

namespace PrivaNia.Presentation
{
    [CreateAssetMenuAttribute(fileName = "Error Data", menuName = "ScriptableObjects/Inputs-Outputs/Generic/Error Data", order = 1)]
    public class ErrorData : ScriptableObject
    {
        public Sprite image;
        public string title;
        [TextArea(3, 5)]
        public string description;
        /// <summary>
        /// The Inspector slider limits the size to 12 through 36; 21 is used when nothing is
        /// chosen.
        /// </summary>
        [Range(12f, 36f)]
        public float descriptionFontSize = 21f;

        /// <summary>
        /// Decides which buttons ErrorScreenView shows: PositiveOnly, NegativeOnly or Both.
        /// </summary>
        public ErrorOptions errorOptions;

        /// <summary>
        /// The attribute ties this field to errorOptions, with PositiveOnly and Both as the values
        /// it lists.
        /// </summary>
        [ConditionalDraw("errorOptions", ComparisonType.Equals, DisablingType.ReadOnly,
            ErrorOptions.PositiveOnly, ErrorOptions.Both)]
        public string positiveButtonText = "Reintentar";
        /// <summary>
        /// Not serialized, because it is a delegate; code must assign it before the screen applies
        /// the data.
        /// </summary>
        public UnityAction positiveButtonAction;

        [ConditionalDraw("errorOptions", ComparisonType.Equals, DisablingType.ReadOnly,
            ErrorOptions.NegativeOnly, ErrorOptions.Both)]
        public string negativeButtonText = "Volver";
        public UnityAction negativeButtonAction;
    }
}
