/*
 * Copies a target transform's rotation onto this object in LateUpdate, but only while the target's
 * right axis lies inside an angle window. The window is measured around the forward axis of the
 * parent CharacterBody. Outside the window the last copied rotation is kept.
 */
using UnityEngine;

namespace PrivaNia
{
    public class BoneFollowRotation : MonoBehaviour
    {
        public Transform TargetTransform
        {
            get
            {
                return targetTransform;
            }

            set
            {
                targetTransform = value;
            }
        }

        public float MinAngle
        {
            get
            {
                return minAngle;
            }

            set
            {
                minAngle = value;
            }
        }

        public float MaxAngle
        {
            get
            {
                return maxAngle;
            }

            set
            {
                maxAngle = value;
            }
        }

        private Transform originTransformReference;

        [SerializeField]
        private Transform targetTransform;

        [SerializeField]
        private float minAngle, maxAngle = 90;

        private float angle;

        private void Start()
        {
            // Read once at Start, so a CharacterBody must be on this object or a parent by then,
            // or reading its transform fails.
            originTransformReference = GetComponentInParent<CharacterBody>().transform;
        }

        private void LateUpdate()
        {
           // This is the angle from the origin's down direction to the target's right axis, signed
           // by rotation about the origin's forward axis, so it falls in -180 to 180 degrees.
           angle = Vector3.SignedAngle(-originTransformReference.up, 
                                              targetTransform.right, 
                                              originTransformReference.forward);
            
            // Both bounds are exclusive, so an angle of exactly 90 with the default window does
            // not copy the rotation.
            if(minAngle < angle && angle < maxAngle)
            {
                this.transform.rotation = targetTransform.rotation;
            }

        }

    }
}
