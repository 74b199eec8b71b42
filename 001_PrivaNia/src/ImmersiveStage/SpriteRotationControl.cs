/*
 * A press stores the pointer's screen position, raises OnRotateStart and calls the down callback.
 * Each frame while held, the drag callback receives that stored press position. Release stops the
 * calls and raises OnRotateEnd.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivaNia.ImmersiveStage
{
	/// <summary>
	/// Calculates how much the sprite should be rotated based on the met-class MoveControl.
	/// </summary>
    public class SpriteRotationControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
		public event Action OnRotateStart;
		public event Action OnRotateEnd;

		private bool dragging;

		private Vector3 startRotPos;
		private Action<Vector3> onPointerDrag;
		private Action onPointerDown;

		private void Update()
		{
			if (dragging)
			{
				onPointerDrag?.Invoke(startRotPos);
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			// The Vector2 screen position becomes a Vector3 with z = 0 and stays fixed for the
			// whole drag.
			startRotPos = eventData.position;
			dragging = true;
			OnRotateStart?.Invoke();
			onPointerDown?.Invoke();
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			dragging = false;
			OnRotateEnd?.Invoke();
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
