/*
 * Each frame, copies the target's world x and/or y onto this mask hole, according to the two
 * flags; z and any unflagged axis keep their values, so with both flags off it never moves.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage.Tutorial
{
    public class TutorialMaskHolePositionerRelativeToBalloon : MonoBehaviour
    {
        [SerializeField]
        private Transform target;
        [SerializeField]
        private bool moveInXAxis;
        [SerializeField]
        private bool moveInYAxis;

        private void Update()
        {
            float x = moveInXAxis ? target.position.x : transform.position.x;
            float y = moveInYAxis ? target.position.y : transform.position.y;
            transform.position = new Vector3(x, y, transform.position.z);
        }
    }
}
