/*
 * Eases this object toward a target point that sits at a fixed offset from a given world or screen
 * position. At Start the target is the object's own position plus the offset.
 */
using UnityEngine;

namespace PrivaNia
{
    public class HelpCursor : MonoBehaviour
    {
        [SerializeField]
        private Vector3 offsetPos = new Vector3(0, 0, 1);

        [SerializeField]
        private float lerpSpeed = 2;

        private Vector3 targetPos = Vector3.zero;

        private void Start()
        {
            targetPos = this.transform.position + offsetPos;
        }

        private void LateUpdate()
        {
            // Stops at 0.01 units, because the lerp only approaches the target and never reaches
            // it exactly.
            if (Vector3.Distance(this.transform.position, targetPos) > 0.01f)
            {
                // Each frame covers deltaTime * lerpSpeed of the remaining gap. The lerp is
                // unclamped, so a frame with deltaTime above 1/lerpSpeed overshoots the target.
                this.transform.position = Vector3.LerpUnclamped(this.transform.position, targetPos, Time.deltaTime * lerpSpeed);
            }
        }

        public void MoveToPosition(Vector2 screenPos)
        {
            // The Vector2 widens with z = 0, so the point is taken at zero distance from the main
            // camera.
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(screenPos);
            MoveToPosition(worldPos);
        }

        public void MoveToPosition(Vector3 worldPos)
        {
            targetPos = worldPos + offsetPos;
        }
    }
}
