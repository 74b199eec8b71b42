/*
 * Each frame, moves this balloon so its "Tail" child lands on the screen position of the first
 * child under target, projected with the main camera; it waits while target has no children.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.ImmersiveStage.Tutorial
{
    public class CharacterPositioner : MonoBehaviour
    {
        [SerializeField]
        private Transform target;
        private RectTransform tip;

        private void Awake()
        {
            tip = transform.Find("Tail").GetComponent<RectTransform>();
        }

        private void Update()
        {
            if (target.childCount == 0)
            {
                return;
            }

            Transform character = target.GetChild(0);
            Vector3 screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, character.position);
            // Keeping the current balloon-to-tail offset makes the tail, not the balloon's pivot,
            // sit on the character.
            Vector3 targetCorrection = transform.position - tip.position;
            transform.position = screenPoint + targetCorrection;
        }
    }
}
