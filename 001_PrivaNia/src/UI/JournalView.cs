/*
 * Backs a journal panel with a story-structure section and a difficulty section that can each be
 * shown or hidden, a set of step toggles and a set of input fields. It loads values into these
 * controls and hands the arrays themselves back for reading.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PrivaNia.UI
{
    public class JournalView : MonoBehaviour
    {
        [SerializeField] private GameObject storySection;
        [SerializeField] private GameObject difficultySection;
        [SerializeField] private Toggle[] stepsToggles;
        [SerializeField] private TMP_InputField[] difficultyExperienceInputFields;

        public void ToggleStoryStructureSection(bool isOn)
        {
            storySection.SetActive(isOn);
        }

        public void ToggleDifficultySection(bool isOn)
        {
            difficultySection.SetActive(isOn);
        }

        /// <summary>
        /// Copies only as many values as both arrays allow: with 5 values and 3 toggles, indexes 0
        /// to 2 are set and the loop returns at 3. With fewer values the remaining toggles keep
        /// their state, and SetInputFields follows the same rule.
        /// </summary>
        public void SetToggles(bool[] togglesOn)
        {
            for (int i = 0; i < togglesOn.Length; i++)
            {
                if (i == stepsToggles.Length)
                {
                    return;
                }

                stepsToggles[i].isOn = togglesOn[i];
            }
        }

        public void SetInputFields(string[] texts)
        {
            for (int i = 0; i < texts.Length; i++)
            {
                if (i == difficultyExperienceInputFields.Length)
                {
                    return;
                }

                difficultyExperienceInputFields[i].text = texts[i];
            }
        }

        public Toggle[] GetToggles()
        {
            return stepsToggles;
        }

        public TMP_InputField[] GetInputFields()
        {
            return difficultyExperienceInputFields;
        }
    }
}
