/*
 * Every frame, raises OnClickOutside when the left mouse button goes down outside this
 * RectTransform.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventIfClickOutside : MonoBehaviour
{
	RectTransform rectTransform;
	Camera mainCamera;

	public UnityEvent OnClickOutside;

	private void Awake()
	{
		rectTransform = transform as RectTransform;

		Canvas[] canvases = GetComponentsInParent<Canvas>();
		// GetComponentsInParent lists the nearest canvas first, so the last entry is the outermost
		// one. Its render mode picks the camera, and overlay canvases hit-test with a null camera.
		Canvas canvas = canvases[canvases.Length - 1];

		mainCamera = ((canvas.renderMode == RenderMode.ScreenSpaceOverlay) ? null : Camera.main);
	}

	private void Update()
	{
		InvokeIfClickedOutside();
	}

	void InvokeIfClickedOutside()
	{
		if (Input.GetMouseButtonDown(0) && gameObject.activeSelf && !RectTransformUtility.RectangleContainsScreenPoint(rectTransform, Input.mousePosition, mainCamera))
		{
			OnClickOutside?.Invoke();
		}
	}
}
