/*
 * Each LateUpdate, in edit mode as well, copies a joint's rotation and position onto this
 * transform. The rotation is turned a quarter turn, and the position is shifted by an offset that
 * is scaled by the object's lossy scale.
 */
using UnityEngine;

namespace PrivaNia {
    [ExecuteInEditMode]
    public class JointFollower : MonoBehaviour {
        [SerializeField]
        private Transform joint;

        [SerializeField]
        private Vector2 offset;

        public Transform Joint { get => joint; set => joint = value; }
        public Vector2 Offset { get => offset; set => offset = value; }

        private void LateUpdate() {
            UpdateFollower();
        }

        private void UpdateFollower() {
            if (!joint) {
                return;
            }

            // Mirrored objects with a negative x scale turn the other way: -90 degrees normally,
            // +90 when flipped.
            float extraRotation = transform.lossyScale.x >= 0 ? -1 : 1;
            Vector3 offsetX = transform.right * offset.x * transform.lossyScale.x;
            Vector3 offsetY = transform.up * offset.y * transform.lossyScale.y;
            transform.rotation = joint.rotation * Quaternion.AngleAxis(90 * extraRotation, Vector3.forward);
            transform.position = joint.position + offsetX + offsetY;
        }
    }
}
