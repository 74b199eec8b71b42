/*
 * Keeps a TMP_Text of underline rows in step with the line count of another text, adding or
 * removing one underline sprite tag per line of difference. The source is either an input field,
 * tracked live on every edit, or a parent text, measured once at Start. originalRowsCount is the
 * baseline of rows that is never erased.
 */
using UnityEngine;
using TMPro;
using System;

namespace PrivaNia.UI
{
    [RequireComponent(typeof(TMP_Text))]
    public class RowTextExpander : MonoBehaviour
    {
        [SerializeField] private TMP_InputField inputField;
        [SerializeField] private TMP_Text parentText;
        private TMP_Text rowsText;
        /// <summary>
        /// Last observed line count of the source text; each change is measured against it and it
        /// is then overwritten.
        /// </summary>
        private int currentLinesCount;
        /// <summary>
        /// Rows the row text already had at Awake; EraseLastLines never shrinks below this.
        /// </summary>
        private int originalRowsCount;

        private const string UnderlineSpriteTag = "<sprite=0>";

        private void OnValidate()
        {
            // If both sources are assigned, parentText is cleared, so the input field wins.
            if (inputField && parentText)
            {
                Debug.LogWarning("Yo have to set either an Input Field or a Parent Text field, but not both.", gameObject);
                parentText = null;
            }
        }

        private void Awake()
        {
            // Forces layout first so textInfo.lineCount holds real values rather than counts from
            // before the first rebuild.
            Canvas.ForceUpdateCanvases();
            rowsText = GetComponent<TMP_Text>();
            originalRowsCount = rowsText.textInfo.lineCount;
            currentLinesCount = inputField ? inputField.textComponent.textInfo.lineCount : parentText.textInfo.lineCount;
        }

        private void Start()
        {
            if (inputField)
            {
                inputField.onValueChanged.AddListener(CheckRowsExpansion);
            }
            else
            {
                SetRowsForParentText();
            }
        }
        
        private void OnDestroy()
        {
            if (inputField)
            {
                inputField.onValueChanged.RemoveListener(CheckRowsExpansion);
            }
        }

        private void CheckRowsExpansion(string text)
        {
            int targetLinesCount = inputField.textComponent.textInfo.lineCount;
            // Example: going from 2 to 5 lines gives +3 and appends three tags; going back to 4
            // gives -1 and erases one.
            int linesDifference = targetLinesCount - currentLinesCount;
            if (linesDifference != 0)
            {
                int differenceCount = Math.Abs(linesDifference);
                if (linesDifference > 0)
                    WriteNewLines(differenceCount);
                else
                    EraseLastLines(differenceCount);

                currentLinesCount = targetLinesCount;
            }
        }

        private void SetRowsForParentText()
        {
            // One-shot top-up for a static parent text: with 3 original rows and 5 parent lines,
            // two tags are appended; fewer lines than rows adds nothing.
            int lineDifference = Mathf.Max(currentLinesCount - originalRowsCount, 0);
            WriteNewLines(lineDifference);
        }

        private void WriteNewLines(int count)
        {
            for (int i = 0; i < count; i++)
            {
                rowsText.text += UnderlineSpriteTag;
            }
        }

        private void EraseLastLines(int count)
        {
            // Only rows above the original count can be erased: with 5 rendered lines and 3
            // original rows, at most 2 tags go, even if count is larger.
            int clampedCount = Mathf.Clamp(count, 0, rowsText.textInfo.lineCount - originalRowsCount);
            if (clampedCount > 0)
            {
                // Each tag is the 10-character string "<sprite=0>", so removing 2 rows cuts the
                // last 20 characters of the text.
                int lastCharsCount = clampedCount * UnderlineSpriteTag.Length;
                int startingCharIndex = rowsText.text.Length - lastCharsCount;
                rowsText.text = rowsText.text.Remove(startingCharIndex, lastCharsCount);
            }
        }
    }
}
