/*
 * Every frame, moves this balloon so its "Tail" child points at target, keeping the
 * tail-to-balloon offset and pushing it out by the tail's width, the same rule
 * CharacterPopupPositioner uses.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage.Tutorial
{
    public class TutorialBalloonPositioner : MonoBehaviour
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
            Vector3 positionCorrection = transform.position - tip.position;
            positionCorrection += positionCorrection.normalized * tip.rect.width;
            transform.position = target.position + positionCorrection;
        }
    }
}
