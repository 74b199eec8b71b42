/*
 * One achievement star: a text label plus a fill image whose active state marks it as filled.
 */
using UnityEngine;
using TMPro;

namespace PrivaNia.UI
{
    public class LocalAchievementStar : MonoBehaviour
    {
        [SerializeField] private TMP_Text label;
        [SerializeField] private GameObject fillImage;

        public void SetLabel(string text) => label.SetText(text);
        public void ToggleFill(bool isOn) => fillImage.SetActive(isOn);
    }
}
