using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivaNia.ImmersiveStage
{
    /// <summary>
    /// A class for controlling the minimap slider's movement on mousedrag.
    /// </summary>
    public class MinimapControls: MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private MiniMapBackground miniMapBackground;

        // Values used to map the minimap slider value to camera position
        private Camera cam;
        private CameraAnchoring cameraAnchoring;
        private CameraMovement cameraMovement;
        private Slider miniMap;
        private float minCameraPos;
        private float maxCameraPos;

        private bool dragging;

        private void Awake()
        {
            cam = Camera.main;
            cameraAnchoring = cam.GetComponent<CameraAnchoring>();
            cameraMovement = cam.GetComponent<CameraMovement>();
            miniMap = GetComponent<Slider>();
        }

        /// <summary>
        /// While dragging, the camera's x follows the slider each frame; y and z are kept. Bounds
        /// are re-read each frame in case anchoring limits change mid-drag.
        /// </summary>
        private void Update()
        {
            if (dragging)
            {
                minCameraPos = cameraAnchoring.GetCameraMinPos();
                maxCameraPos = cameraAnchoring.GetCameraMaxPos();
                // Slider value 0 maps to the minimum position and 1 to the maximum; with bounds
                // -10 and 30, a value of 0.25 gives x = 0.
                float cameraPos = Mathf.Lerp(minCameraPos, maxCameraPos, miniMap.value);
                Vector3 newPosition = new (cameraPos, cam.transform.position.y, cam.transform.position.z);
                // Writes through Camera.main rather than the cached camera, so both must be the
                // same object for the read and write to match.
                Camera.main.transform.position = newPosition;
            }
        }

        public Slider GetSlider()
        {
            return miniMap;
        }

        /// <summary>
        /// Disables all other camera movement methods and sets the position of the camera to the position the user is dragging the handle.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            minCameraPos = cameraAnchoring.GetCameraMinPos();
            maxCameraPos = cameraAnchoring.GetCameraMaxPos();
            cameraAnchoring.enabled = false;
            cameraMovement.enabled = false;
            miniMapBackground.enabled = false;
            dragging = true;
        }

        /// <summary>
        /// Enables all disabled camera movement methods after the pointer is released.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            cameraAnchoring.enabled = true;
            cameraMovement.enabled = true;
            miniMapBackground.enabled = true;
            dragging = false;
        }
    }
}
