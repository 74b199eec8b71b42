/*
 * Uses the same outside-click test as EventIfClickOutside, but deactivates its own GameObject
 * instead of raising an event.
 */
using UnityEngine;
using UnityEngine.Events;

public class HideIfClickOutside : MonoBehaviour
{
    RectTransform rectTransform;
    Camera mainCamera;

    private void Awake()
    {
        rectTransform = transform as RectTransform;

        Canvas[] canvases = GetComponentsInParent<Canvas>();
        Canvas canvas = canvases[canvases.Length - 1];

        mainCamera = ((canvas.renderMode == RenderMode.ScreenSpaceOverlay) ? null : Camera.main);
    }

    private void Update()
    {
        HideIfClickedOutside();
    }

    void HideIfClickedOutside()
    {
        // Update only runs while the object is active, so once hidden it stays hidden until other
        // code reactivates it.
        if (Input.GetMouseButtonDown(0) && gameObject.activeSelf && !RectTransformUtility.RectangleContainsScreenPoint(rectTransform, Input.mousePosition, mainCamera))
        {
            gameObject.SetActive(false);
        }
    }
}
