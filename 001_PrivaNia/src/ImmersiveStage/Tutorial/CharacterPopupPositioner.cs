/*
 * Each frame, places this popup beside the first target that is active in the hierarchy, so that
 * its "Tail" child points at that target; with no active target, the popup stays where it is.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage.Tutorial
{
    public class CharacterPopupPositioner : MonoBehaviour
    {
        [SerializeField]
        private Transform[] targets;
        private RectTransform tip;

        private void Awake()
        {
            tip = transform.Find("Tail").GetComponent<RectTransform>();
        }

        private void Update()
        {
            foreach (var target in targets)
            {
                if (target.gameObject.activeInHierarchy)
                {
                    Vector3 positionCorrection = transform.position - tip.position;
                    // The tail-to-popup offset is lengthened by the tail's width along its own
                    // direction. For example, a tail 50 below the popup with width 20 gives
                    // (0,70), leaving a gap between the tail and the target.
                    positionCorrection += positionCorrection.normalized * tip.rect.width;
                    transform.position = target.position + positionCorrection;
                    return;
                }
            }
        }
    }
}
