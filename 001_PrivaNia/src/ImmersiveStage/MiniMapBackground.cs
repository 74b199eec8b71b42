using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivaNia.ImmersiveStage
{
    /// <summary>
    /// A class for controlling the minimap background.
    /// </summary>
    public class MiniMapBackground : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private MinimapControls minimapControls;

        private CameraAnchoring cameraAnchoring;
        private CameraMovement cameraMovement;

        private void Start()
        {
            // Both components must sit on the main camera; a missing one leaves the field null and
            // the pointer handlers throw.
            cameraAnchoring = Camera.main.GetComponent<CameraAnchoring>();
            cameraMovement = Camera.main.GetComponent<CameraMovement>();
        }

        /// <summary>
        /// Disables all other camera movement methods while the pointer is held down on the background.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            cameraAnchoring.enabled = false;
            cameraMovement.enabled = false;
            minimapControls.enabled = false;
        }

        /// <summary>
        /// Enables all other camera movement methods after the pointer is released.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            cameraAnchoring.enabled = true;
            cameraMovement.enabled = true;
            minimapControls.enabled = true;
        }
    }
}
