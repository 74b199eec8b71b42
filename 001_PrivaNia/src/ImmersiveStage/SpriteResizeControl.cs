/*
 * Works like the move handle without the public events. A press starts dragging and calls the down
 * callback, and each frame until release the drag callback gets the mouse world position.
 * Subscribing replaces the previous callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivaNia.ImmersiveStage
{
    /// <summary>
    /// Calculates how much the sprite should be resized dependent on the mouses'x position.
    /// </summary>
	public class SpriteResizeControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		private bool dragging;
		private Action<Vector3> onPointerDrag;
		private Action onPointerDown;

		private void Update()
		{
			if (dragging)
			{
				onPointerDrag?.Invoke(Camera.main.ScreenToWorldPoint(Input.mousePosition));
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			dragging = true;
			onPointerDown?.Invoke();
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			// Only stops the per-frame drag calls; no callback runs on release.
			dragging = false;
		}

		public void SubscribeToPointerDrag(Action<Vector3> callback)
		{
			onPointerDrag = callback;
		}

		public void SubscribeToPointerDown(Action callback)
		{
			onPointerDown = callback;
		}
	}
}
