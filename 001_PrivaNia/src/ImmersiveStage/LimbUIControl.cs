/*
 * Rotates a limb about z so that it follows the pointer around the limb's position while the
 * LimbRotationControl is held. On rotate start it saves the limb's current z angle and notifies
 * the SpriteSelector. On each drag frame it sets the limb to that saved angle plus the angle swept
 * since the press. On rotate end the saved angle returns to 0.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage {

    public class LimbUIControl : MonoBehaviour {

        [SerializeField] 
        private Transform limbToControl;

        [SerializeField]
        private LimbRotationControl rotationControl;

        [SerializeField] 
        private SpriteSelector spriteSelector;

        private float offsetRotation;

        public Transform LimbToControl {
            set { limbToControl = value; }
        }

        void Awake() {
            rotationControl.SubscribeToPointerDrag(Rotate);
            offsetRotation = 0;
            rotationControl.OnRotateStart += SetOffsetRotation;
            rotationControl.OnRotateStart += spriteSelector.StartedControlling;
            rotationControl.OnRotateEnd += ResetOffsetRotation;
        }

        private void OnDestroy()
        {
            rotationControl.OnRotateStart -= SetOffsetRotation;
            rotationControl.OnRotateStart -= spriteSelector.StartedControlling;
            rotationControl.OnRotateEnd -= ResetOffsetRotation;
        }

        private void Rotate(Vector3 rotationValue) {
            ApplyRotation(rotationValue, offsetRotation);
        }

        private void SetOffsetRotation() {
            // Captured once at the press, so the rotation is relative to the limb's angle at that
            // moment.
            offsetRotation = limbToControl.transform.eulerAngles.z;
        }

        private void ResetOffsetRotation() {
            offsetRotation = 0;
        }

        public void ApplyRotation(Vector3 startRotPos, float offset) {
            // Measures the signed angle from the press point to the current pointer, both relative
            // to the limb, with counter-clockwise positive. For example, a press to the right of
            // the limb, a pointer now above it and an offset of 30 give 90 + 30 = 120. The angle
            // is written as an absolute value each frame, so it does not build up across frames.
            float angle = Vector2.SignedAngle(Camera.main.ScreenToWorldPoint(startRotPos) - limbToControl.transform.position, Camera.main.ScreenToWorldPoint(Input.mousePosition) - limbToControl.transform.position);
            limbToControl.transform.eulerAngles = new Vector3(0, 0, offset + angle);
        }
    }
}
