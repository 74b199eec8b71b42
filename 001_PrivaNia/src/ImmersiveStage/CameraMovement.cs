/*
 * Moves the camera horizontally from keyboard, horizontal scroll and mouse drag, or along a fixed
 * direction while auto-scroll is active, and clamps it through CameraAnchoring after each frame's
 * move. Regular movement and auto-scroll exclude each other: starting auto-scroll disables regular
 * movement, and EnableCameraMovement stops auto-scroll. DetermineAutoScroll is called from outside
 * with whether a character is being dragged.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    public class CameraMovement : MonoBehaviour
    {
        [SerializeField] private CameraAnchoring cameraAnchoring;

        [SerializeField] private float cameraMovementSpeed;
        [SerializeField, Range(0, 0.25f)] private float autoEdgeScrollTresholdPercentage = 0.1f;
        
        private bool isDragging = false;
        private bool isAutoScrolling = false;

        private Vector3 autoScrollAxis = Vector3.zero;

        private float lastMouseWorldPosX;

        private bool isRegularMovementEnabled;

        private void Start()
        {
            isRegularMovementEnabled = true;
        }

        private void Update()
        {
            if (isRegularMovementEnabled)
            {
                ProcessRegularMovement();
            }
            else if (isAutoScrolling)
            {
                Displace(autoScrollAxis);
            }

            cameraAnchoring.AnchorCamera();
        }

        private void ProcessRegularMovement()
        {
            // The horizontal axis and horizontal scroll are summed; the sign picks the direction
            // and the magnitude scales the speed.
            float input = Input.GetAxis("Horizontal") + Input.mouseScrollDelta.x;

            if (input != 0)
            {
                Vector3 displacementAxis = input > 0 ? Vector3.right : Vector3.left;
                float normalizedInput = Mathf.Abs(input);
                Displace(displacementAxis, normalizedInput);
            }

            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
                {
                    // The mouse is currently over a UI element. Do not start dragging the camera.
                    return;
                }

                isDragging = true;
                // The world x under the cursor at the moment of the press is kept for the whole
                // drag.
                lastMouseWorldPosX = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
            }
            else if (Input.GetKeyUp(KeyCode.Mouse0))
            {
                isDragging = false;
            }

            if (isDragging)
            {
                float currentMouseWorldPosX = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
                // Each frame compares against the press point after the camera itself has moved,
                // which keeps the clicked world point under the cursor. The camera ends at its
                // press-time x minus the cursor's travel in world units, so the motion does not
                // build up.
                float deltaX = lastMouseWorldPosX - currentMouseWorldPosX;

                transform.position = new Vector3(transform.position.x + deltaX, transform.position.y, transform.position.z);
            }
        }

        private void Displace(Vector3 displacementAxis, float inputIntensity = 1)
        {
            // Frame-rate independent: speed 10, deltaTime 0.016 and intensity 0.5 move the camera
            // 0.08 units.
            transform.position += displacementAxis * Time.deltaTime * cameraMovementSpeed * inputIntensity;
        }

        private void StartAutoScrollAlongAxis(Vector3 axis)
        {
            autoScrollAxis = axis;
            isAutoScrolling = true;
            DisableCameraMovement();
        }

        private void StopAutoScrolling()
        {
            autoScrollAxis = Vector3.zero;
            isAutoScrolling = false;
        }

        /// <summary>
        /// Clearing isDragging means a new press is needed, so a drag never resumes from an old
        /// press point.
        /// </summary>
        public void EnableCameraMovement()
        {
            isDragging = false;
            isRegularMovementEnabled = true;
            StopAutoScrolling();
        }

        public void DisableCameraMovement()
        {
            isDragging = false;
            isRegularMovementEnabled = false;
        }

        public bool IsEnabled()
        {
            return isRegularMovementEnabled;
        }

        public void DetermineAutoScroll(bool isCharacterDragged)
        {
            bool scrollLeft = false;
            bool scrollRight = false;

            if (isCharacterDragged)
            {
                float mouseX = Input.mousePosition.x;
                // The edge zones are a fraction of the screen width in pixels: at 1920 wide and
                // 0.1, scrolling goes left at x ≤ 192 and right at x ≥ 1728.
                float edgeScrollTreshold = Screen.width * autoEdgeScrollTresholdPercentage;
                float leftEdgeScrollTreshold = edgeScrollTreshold;
                float rightEdgeScrollTreshold = Screen.width - edgeScrollTreshold;

                scrollLeft = mouseX <= leftEdgeScrollTreshold;
                scrollRight = mouseX >= rightEdgeScrollTreshold;
            }

            if (scrollLeft)
            {
                // The direction is fixed when scrolling starts; moving straight to the other edge
                // keeps it until the cursor leaves both zones. Stopping does not turn regular
                // movement back on.
                if (!isAutoScrolling)
                {
                    StartAutoScrollAlongAxis(Vector3.left);
                }
            }
            else if (scrollRight)
            {
                if (!isAutoScrolling)
                {
                    StartAutoScrollAlongAxis(Vector3.right);
                }
            }
            else if (isAutoScrolling)
            {
                StopAutoScrolling();
            }
        }
    }
}
