/*
 * Fills a panel describing an activity: its title, due date, optional teacher name and target,
 * plus the mission, before-start, remember and characters-definition sections. Each setter writes
 * one field's text directly, so callers set every part separately and in any order. Only the
 * teacher name adds logic, hiding its accompanying fromText when the name is blank.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    public class ActivityDetailsView : MonoBehaviour
    {
        /// <summary>
        /// fromText has no setter of its own; it is only shown or hidden together with the teacher
        /// name field.
        /// </summary>
        [Header("Main Fields")]
        [SerializeField] private TMP_Text titleField;
        [SerializeField] private TMP_Text dueDateField;
        [SerializeField] private TMP_Text fromText;
        [SerializeField] private TMP_Text teacherNameField;
        [SerializeField] private TMP_Text activityTargetField;

        /// <summary>
        /// Each section has a title field and a description field, set by separate methods.
        /// </summary>
        [Header("Other Fields")] 
        // textos da atividade
        [SerializeField] private TMP_Text missionFieldTitle;
        [SerializeField] private TMP_Text missionField;
        [SerializeField] private TMP_Text beforeStartFieldTitle;
        [SerializeField] private TMP_Text beforeStartField;
        [SerializeField] private TMP_Text rememberFieldTitle;
        [SerializeField] private TMP_Text rememberField;
        [SerializeField] private TMP_Text charactersDefinitionFieldTitle;
        [SerializeField] private TMP_Text charactersDefinitionField;

        public void SetActivityTitle(string title)
        {
            titleField.text = title;
        }

        public void SetDueDate(string date)
        {
            dueDateField.text = date;
        }

        /// <summary>
        /// Blank input (null, empty or whitespace only) hides both fromText and the name field,
        /// leaving the earlier name text in place but hidden; any other name shows both and
        /// replaces the text.
        /// </summary>
        public void SetTeacherName(string name)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrWhiteSpace(name))
            {
                fromText.gameObject.SetActive(false);
                teacherNameField.gameObject.SetActive(false);
            }
            else
            {
                fromText.gameObject.SetActive(true);
                teacherNameField.gameObject.SetActive(true);
                teacherNameField.text = name;
            }
        }

        public void SetTarget(string target)
        {
            activityTargetField.text = target;
        }

        public void SetMissionTitle(string text)
        {
            missionFieldTitle.text = text;
        }

        public void SetMissionDescription(string text)
        {
            missionField.text = text;
        }

        public void SetBeforeStartTitle(string text)
        {
            beforeStartFieldTitle.text = text;
        }

        public void SetBeforeStartDescription(string text)
        {
            beforeStartField.text = text;
        }

        public void SetRememberTitle(string text)
        {
            rememberFieldTitle.text = text;
        }

        public void SetRememberDescription(string text)
        {
            rememberField.text = text;
        }

        public void SetCharactersDefinitionTitle(string text)
        {
            charactersDefinitionFieldTitle.text = text;
        }

        public void SetCharactersDefinitionDescription(string text)
        {
            charactersDefinitionField.text = text;
        }
    }
}
