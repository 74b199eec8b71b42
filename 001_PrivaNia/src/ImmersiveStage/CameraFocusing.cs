/*
 * Slides the camera horizontally to a target x in a coroutine, one fixed step per frame, then
 * snaps it to the target and invokes an optional callback.
 */
using System.Collections;
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    [RequireComponent(typeof(Camera))]
    public class CameraFocusing : MonoBehaviour
    {
        [SerializeField, Range(0.1f, 2f)] private float maxDistanceDeltaForFocus = 0.25f;

        private Coroutine focusing;
        private Vector3 targetPosition;

        private IEnumerator Focusing(System.Action onFinish = null)
        {
            // If we are not close enough to the focus point.
            while ((transform.position - targetPosition).sqrMagnitude > 0.1f)
            {
                // The step is the same every frame, whatever the frame time, until the camera is
                // within about 0.32 units (squared distance 0.1). Example: going from x 0 to 1 at
                // 0.25 per frame takes three steps, then the snap.
                transform.position = Vector3.MoveTowards(transform.position, targetPosition, maxDistanceDeltaForFocus);
                yield return new WaitForEndOfFrame();
            }

            transform.position = targetPosition;
            // Cleared before onFinish, so a focus started from the callback keeps its handle.
            focusing = null;
            onFinish?.Invoke();
        }

        private void StopFocusing()
        {
            if (focusing != null)
            {
                StopCoroutine(focusing);
                focusing = null;
            }
        }

        /// <summary>
        /// A focus already in progress is stopped, and its onFinish is never called.
        /// </summary>
        public void StartFocusing(float horizontalPosition, System.Action onFinish = null)
        {
            StopFocusing();
            targetPosition = new Vector3(horizontalPosition, transform.position.y, transform.position.z);
            focusing = StartCoroutine(Focusing(onFinish));
        }
    }
}
