/*
 * In LateUpdate, after Update-time moves have run, snaps this mask hole onto target and sets its
 * sizeDelta to the target's sizeDelta plus sizeOffset; it does nothing without a RectTransform.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage.Tutorial
{
    public class TutorialMaskHoleResizer : MonoBehaviour
    {
        [SerializeField]
        private RectTransform target;
        [SerializeField]
        private Vector2 sizeOffset;

        private void LateUpdate()
        {
            if (transform is RectTransform rectTransform)
            {
                rectTransform.position = target.position;
                rectTransform.sizeDelta = target.sizeDelta + sizeOffset;
            }
        }
    }
}
