/*
 * Captures the screen area covered by a UI element as a Sprite, using a dedicated camera that
 * renders a single layer. CaptureSprite computes the pixel rectangle, allocates a matching texture
 * and enables the camera. On that camera's next render, OnPostRender copies the pixels, builds the
 * sprite, disables the camera again and passes the sprite to the stored callback. The camera's
 * enabled flag also marks a capture in progress, so only one capture can be pending at a time.
 */
using System;
using UnityEngine;

namespace PrivaNia
{
    [RequireComponent(typeof(Camera))]
    public class SpriteCapturer : MonoBehaviour
    {
        private Camera captureCamera;
        private Texture2D captureTexture;

        private Rect targetRect;
        private Vector2 targetPivot;

        private Action<Sprite> onSpriteCaptured;

        private void Awake()
        {
            captureCamera = GetComponent<Camera>();
        }
        private void Start()
        {
            captureCamera.enabled = false;
            // Kept off until a capture is requested, and ordered one below the main camera so it
            // renders before it.
            captureCamera.depth = Camera.main.depth - 1;
        }
        private void OnPostRender()
        {
            Sprite capturedSprite = null;

            // Read the pixels in the Rect starting at 0,0 and ending at the target width, height.
            captureTexture.ReadPixels(targetRect, destX: 0, destY: 0);
            // Apply uploads the pixels just read so the sprite shows them.
            captureTexture.Apply();

            // Create a sprite with the captured texture and target rect.
            capturedSprite = Sprite.Create(captureTexture, new Rect(0f, 0f, targetRect.width, targetRect.height), targetPivot);

            captureCamera.enabled = false;

            // Send the captured sprite to the callback.
            onSpriteCaptured?.Invoke(capturedSprite);
        }
        public void CaptureSprite(RectTransform rectTransform, int layer, Action<Sprite> onSpriteCaptured, CaptureOptions? captureOptions = null)
        {
            if (captureCamera.enabled)
            {
                Debug.Log($"Cannot capture another sprite now because a previous capture is in progress.", gameObject);
                return;
            }

            Canvas canvas = rectTransform.GetComponentInParent<Canvas>();

            if (canvas)
            {
                targetRect = rectTransform.GetScreenSpaceOverlayRect();

                int padX, padY;

                if (captureOptions.HasValue)
                {
                    // Padding is given in canvas units, and multiplying by scaleFactor turns it
                    // into screen pixels. Example: scale 2 with paddingLeft 5 and paddingRight 5
                    // gives pLeft 10, pRight 10 and padX 20.
                    float scale = canvas.scaleFactor;

                    float pLeft = captureOptions.Value.paddingLeft * scale;
                    float pRight = captureOptions.Value.paddingRight * scale;

                    float pTop = captureOptions.Value.paddingTop * scale;
                    float pBottom = captureOptions.Value.paddingBottom * scale;

                    padX = Mathf.CeilToInt(pLeft + pRight);
                    padY = Mathf.CeilToInt(pTop + pBottom);

                    // Screen y grows upward, so the origin moves left by the left padding and down
                    // by the bottom padding. Width and height grow by the totals below.
                    targetRect.position = new Vector2(targetRect.position.x - pLeft, targetRect.position.y - pBottom);
                    targetPivot = captureOptions.Value.pivot;
                }
                else
                {
                    padX = 0;
                    padY = 0;

                    targetPivot = new Vector2(0.5f, 0.5f);
                }

                // Continuing the example, a width of 100.4 becomes 101 + 20 = 121 pixels. Rounding
                // up keeps partial pixels inside the capture.
                targetRect.width = Mathf.Ceil(targetRect.width) + padX;
                targetRect.height = Mathf.Ceil(targetRect.height) + padY;

                this.onSpriteCaptured = onSpriteCaptured;
                captureTexture = new Texture2D((int)targetRect.width, (int)targetRect.height, format: TextureFormat.RGBA32, mipChain: false);

                // Only objects on the given layer are drawn, so the capture holds that layer
                // alone.
                captureCamera.cullingMask = 1 << layer;
                captureCamera.enabled = true;
            }
            else
            {
                Debug.Log($"Cannot capture sprites from an object that is not inside a canvas.", gameObject);
            }    
        }
    }
}
