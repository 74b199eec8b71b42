/*
 * Provides a screen-space UI knob that follows one limb joint and, while pressed, drags that
 * limb's IK target with the pointer. Each Update moves the knob onto the joint's screen position.
 * Pointer down records the grab offset, tells the SpriteSelector that control started, resets
 * every knob's highlight and then highlights this one. Dragging continues until pointer up.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivaNia.ImmersiveStage {

    public class IkKnob : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

        private Camera cam;

        public SpriteSelector spriteSelector;

        public Transform limbToPosition;
        public Transform limbToControl;
        public LimbRotationControl limbRotationControl;
        public LimbUIControl limbUIControl;
        public LimbsControlToggle limbsControlToggle;

        private LimbControl limbControl;
        private bool dragging;
        private Vector3 offset;

        private void Awake() {
            // The LimbControl must be on the same object; it is fetched in Awake because Start
            // uses it.
            limbControl = GetComponent<LimbControl>();
        }

        void Start() {
            limbControl.Deactivate();
            cam = Camera.main;
        }

        void Update() {
            transform.position = cam.WorldToScreenPoint(limbToPosition.position);
            if (dragging) {
                limbToControl.position = cam.ScreenToWorldPoint(Input.mousePosition) + offset;
            }
        }

        public void OnPointerDown(PointerEventData eventData) {
            // After the negation, offset equals target minus pointer, so the target keeps its
            // distance from the cursor instead of snapping to it. For example, a pointer at (2,1)
            // and a target at (1,1) give (1,0) here and (-1,0) after the flip. Because both screen
            // points have z 0, the target also keeps its z.
            offset = cam.ScreenToWorldPoint(eventData.position) - limbToControl.position;
            offset *= -1;
            spriteSelector.StartedControlling();
            // This must come before Activate, because DeactivateOthers also clears this knob.
            limbsControlToggle.DeactivateOthers();
            limbControl.Activate();
            dragging = true;
        }

        public void OnPointerUp(PointerEventData eventData) {
            dragging = false;
        }

        /// <summary>
        /// Also passes the target to the rotation and UI controls, so rotating and dragging act on
        /// the same limb.
        /// </summary>
        public void SetLimbs(Transform limbToPosition, Transform limbToControl) {
            this.limbToPosition = limbToPosition;
            this.limbToControl = limbToControl;
            this.limbRotationControl.LimbToControl = limbToControl;
            this.limbUIControl.LimbToControl = limbToControl;
        }
    }
}
