/*
 * Shows one achievement entry. SetText fills the title and description. ShowUnlocked or ShowLocked
 * recolors the header, container and description from the matching color data, and shows the icon
 * only when the achievement is unlocked.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    public class AchievementView : MonoBehaviour
    {
        [Header("Parts")]
        [SerializeField] private TMP_Text titleField;
        [SerializeField] private TMP_Text descriptionField;
        [SerializeField] private Image header;
        [SerializeField] private Image container;
        [SerializeField] private GameObject icon;
        
        [Header("Data")]
        [SerializeField] private AchievementStateColorData unlockedColorData;
        [SerializeField] private AchievementStateColorData lockedColorData;

        public void SetText(string title, string description)
        {
            titleField.SetText(title);
            descriptionField.SetText(description);
        }

        /// <summary>
        /// Both Show methods set the same three colors and the icon, so whichever is called last
        /// fully decides the look.
        /// </summary>
        public void ShowUnlocked()
        {
            header.color = unlockedColorData.headerColor;
            container.color = unlockedColorData.containerColor;
            descriptionField.color = unlockedColorData.descriptionTextColor;
            icon.SetActive(true);
        }

        public void ShowLocked()
        {
            header.color = lockedColorData.headerColor;
            container.color = lockedColorData.containerColor;
            descriptionField.color = lockedColorData.descriptionTextColor;
            icon.SetActive(false);
        }
    }
}
