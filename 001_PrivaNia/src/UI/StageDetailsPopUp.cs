/*
 * Setters for a stage details pop-up's title, story text and story preview image; showing and
 * hiding are left to callers.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PrivaNia.UI
{
    public class StageDetailsPopUp : MonoBehaviour
    {
        [Header("UI References")]
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text storyText;
        [SerializeField] private Image storyPreview;

        public void SetTitle(string title) => titleText.text = title;
        public void SetStoryText(string story) => storyText.text = story;
        public void SetStoryPreview(Sprite preview) => storyPreview.sprite = preview;
    }
}
