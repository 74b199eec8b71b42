/*
 * Holds the four IK knobs for the hands and feet and the joint/target transforms of the sprite
 * being edited, and shows, hides or flips the knobs as a group. SetLimbsToControl only stores the
 * transforms. EnableControls or ToggleControls pushes them into the knobs, so one of those must
 * follow before the knobs act on a new sprite. DeactivateOthers clears every knob's highlight and
 * is called by IkKnob before it highlights itself.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage {

    public class LimbsControlToggle : MonoBehaviour {

        [SerializeField] 
        private IkKnob rightHandKnob;
        [SerializeField]
        private IkKnob leftHandKnob;
        [SerializeField]
        private IkKnob rightFootKnob;
        [SerializeField]
        private IkKnob leftFootKnob;

        private LimbControl[] limbControls;
        private Transform rightHandLimbToPosition;
        private Transform rightHandLimbToControl;
        private Transform leftHandLimbToPosition;
        private Transform leftHandLimbToControl;
        private Transform rightFootLimbToPosition;
        private Transform rightFootLimbToControl;
        private Transform leftFootLimbToPosition;
        private Transform leftFootLimbToControl;

        void Start() {
            // The order is right hand, left hand, right foot, left foot. Every method that loops
            // over this array needs Start to have run, because the array is null until then.
            limbControls = new LimbControl[4];
            limbControls[0] = rightHandKnob.gameObject.GetComponent<LimbControl>();
            limbControls[1] = leftHandKnob.gameObject.GetComponent<LimbControl>();
            limbControls[2] = rightFootKnob.gameObject.GetComponent<LimbControl>();
            limbControls[3] = leftFootKnob.gameObject.GetComponent<LimbControl>();
            DisableControls();
        }

        /// <summary>
        /// Each pair gives the joint the knob follows on screen and then the target it drags, in
        /// the order right hand, left hand, right foot, left foot.
        /// </summary>
        public void SetLimbsToControl(Transform rightHandLimbToPosition, Transform rightHandLimbToControl, 
                                        Transform leftHandLimbToPosition, Transform leftHandLimbToControl, 
                                        Transform rightFootLimbToPosition, Transform rightFootLimbToControl, 
                                        Transform leftFootLimbToPosition, Transform leftFootLimbToControl) {
            this.rightHandLimbToPosition = rightHandLimbToPosition;
            this.rightHandLimbToControl = rightHandLimbToControl;
            this.leftHandLimbToPosition = leftHandLimbToPosition;
            this.leftHandLimbToControl = leftHandLimbToControl;
            this.rightFootLimbToPosition = rightFootLimbToPosition;
            this.rightFootLimbToControl = rightFootLimbToControl;
            this.leftFootLimbToPosition = leftFootLimbToPosition;
            this.leftFootLimbToControl = leftFootLimbToControl;
        }

        /// <summary>
        /// Reads the same eight transforms from the sprite, with joints as positions and targets as
        /// controls.
        /// </summary>
        public void SetLimbsToControl(SpriteTransformer spriteToControl)
        {
            this.rightHandLimbToPosition = spriteToControl.GetRightHandJoint();
            this.rightHandLimbToControl = spriteToControl.GetRightHandTarget();
            this.leftHandLimbToPosition = spriteToControl.GetLeftHandJoint();
            this.leftHandLimbToControl = spriteToControl.GetLeftHandTarget();
            this.rightFootLimbToPosition = spriteToControl.GetRightFootJoint();
            this.rightFootLimbToControl = spriteToControl.GetRightFootTarget();
            this.leftFootLimbToPosition = spriteToControl.GetLeftFootJoint();
            this.leftFootLimbToControl = spriteToControl.GetLeftFootTarget();
        }

        public void EnableControls() {
            rightHandKnob.SetLimbs(rightHandLimbToPosition, rightHandLimbToControl);
            leftHandKnob.SetLimbs(leftHandLimbToPosition, leftHandLimbToControl);
            rightFootKnob.SetLimbs(rightFootLimbToPosition, rightFootLimbToControl);
            leftFootKnob.SetLimbs(leftFootLimbToPosition, leftFootLimbToControl);

            foreach(LimbControl limbControl in limbControls) {
                limbControl.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Each knob flips on its own activeSelf, so a mixed state stays mixed. For example, with
        /// knobs 0 and 1 shown and 2 and 3 hidden, the result is 0 and 1 hidden and 2 and 3 shown.
        /// </summary>
        public void ToggleControls() {
            rightHandKnob.SetLimbs(rightHandLimbToPosition, rightHandLimbToControl);
            leftHandKnob.SetLimbs(leftHandLimbToPosition, leftHandLimbToControl);
            rightFootKnob.SetLimbs(rightFootLimbToPosition, rightFootLimbToControl);
            leftFootKnob.SetLimbs(leftFootLimbToPosition, leftFootLimbToControl);

            foreach (LimbControl limbControl in limbControls) {
                limbControl.gameObject.SetActive(!limbControl.gameObject.activeSelf);
            }
        }

        /// <summary>
        /// Only hides the knobs; their active or inactive highlight is left as it was.
        /// </summary>
        public void DisableControls() {
            foreach(LimbControl limbControl in limbControls) {
                limbControl.gameObject.SetActive(false);
            }
        }

        public void DeactivateOthers() {
            // Includes the calling knob itself, which is why IkKnob activates itself afterwards.
            foreach(LimbControl limbControl in limbControls) {
                limbControl.Deactivate();
            }
        }
    }
}
