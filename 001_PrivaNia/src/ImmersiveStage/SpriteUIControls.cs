/*
 * Shows screen-space handles around one SpriteTransformer and turns pointer input on them into
 * resize, move, rotate and flip calls. Awake caches the handles' RectTransforms and subscribes
 * handlers. Each drag handler forwards to the target and then calls SetControlPositions, which
 * Update also runs every frame while a target is set. Rotation and move start events capture
 * per-drag state (starting angle, pivot, grab offset) that the drag handlers read, and end events
 * clear it. EnableControls binds a target and shows the overlay, DisableControls unbinds and hides
 * it, and Start hides it at first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.ImmersiveStage
{
    public class SpriteUIControls : MonoBehaviour
    {
        /// <summary>
        /// Raised after each move drag step, once the handles have been repositioned.
        /// OnMovementStopped follows the move control's drag end. Neither event fires when
        /// disableMovement is set.
        /// </summary>
        public event Action OnMoved;
        public event Action OnMovementStopped;

        /// <summary>
        /// Read only in Awake, where they decide which drag handlers get subscribed, so changing
        /// them later has no effect.
        /// </summary>
        [SerializeField] private bool disableMovement;
        [SerializeField] private bool disableScaling;
        [SerializeField] private SpriteResizeControl topRightControl;
        [SerializeField] private SpriteResizeControl topLeftControl;
        [SerializeField] private SpriteResizeControl bottomRightControl;
        [SerializeField] private SpriteResizeControl bottomLeftControl;
        [SerializeField] private SpriteFlipControl flipControl;
        [SerializeField] private SpriteRotationControl rotationControl;
        [SerializeField] private SpriteMoveControl moveControl;
        [SerializeField] private Image selectionOutline;

        /// <summary>
        /// Told when a pointer goes down on a resize, rotate or flip handle; the move control does
        /// not notify it.
        /// </summary>
        [SerializeField] private SpriteSelector spriteSelector;

        /// <summary>
        /// Screen-pixel offsets from the top corner. When there is no room above,
        /// SetControlPositions mirrors the y component below the bottom corner.
        /// </summary>
        [SerializeField]
        private Vector3 flipControlOffset = Vector3.zero;

        [SerializeField]
        private Vector3 rotationControlOffset = Vector3.zero;

        /// <summary>
        /// Null after DisableControls; the handlers below use it without a null check.
        /// </summary>
        private SpriteTransformer spriteToControl;

        private RectTransform topRightRectTransform;
        private RectTransform topLeftRectTransform;
        private RectTransform bottomRightRectTransform;
        private RectTransform bottomLeftRectTransform;
        private RectTransform rotationControlRectTransform;
        private RectTransform flipControlRectTransform;

        /// <summary>
        /// Target's z rotation at rotation start, passed to ApplyRotation as its offset; 0 outside
        /// a rotation drag.
        /// </summary>
        private float offsetRotation;
        /// <summary>
        /// Origin minus the grab point, added to the mouse position so the sprite keeps its grab
        /// point under the cursor.
        /// </summary>
        private Vector3 offsetMovement;

        /// <summary>
        /// Box center captured at rotation start and fixed for the whole drag, rather than
        /// recomputed from bounds that change as the sprite turns.
        /// </summary>
        private Vector3 rotationPivot;

        private void Awake()
        {
            // SetControlPositions writes screen-pixel points into these positions, and the resize
            // handlers read them back through ScreenToWorldPoint.
            topRightRectTransform = topRightControl.gameObject.GetComponent<RectTransform>();
            topLeftRectTransform = topLeftControl.gameObject.GetComponent<RectTransform>();
            bottomRightRectTransform = bottomRightControl.gameObject.GetComponent<RectTransform>();
            bottomLeftRectTransform = bottomLeftControl.gameObject.GetComponent<RectTransform>();
            rotationControlRectTransform = rotationControl.gameObject.GetComponent<RectTransform>();
            flipControlRectTransform = flipControl.gameObject.GetComponent<RectTransform>();

            if (!disableScaling)
            {
                topRightControl.SubscribeToPointerDrag(ResizeTopRight);
                topLeftControl.SubscribeToPointerDrag(ResizeTopLeft);
                bottomRightControl.SubscribeToPointerDrag(ResizeBottomRight);
                bottomLeftControl.SubscribeToPointerDrag(ResizeBottomLeft);
            }

            if (!disableMovement)
            {
                moveControl.SubscribeToPointerDrag(Move);
                moveControl.OnMoveEnd += OnStopMoving;
            }
            
            // Flip and rotate are wired regardless of the two disable flags.
            flipControl.SubscribeToPointerClick(Flip);
            rotationControl.SubscribeToPointerDrag(Rotate);

            topRightControl.SubscribeToPointerDown(spriteSelector.StartedControlling);
            topLeftControl.SubscribeToPointerDown(spriteSelector.StartedControlling);
            bottomRightControl.SubscribeToPointerDown(spriteSelector.StartedControlling);
            bottomLeftControl.SubscribeToPointerDown(spriteSelector.StartedControlling);
            rotationControl.SubscribeToPointerDown(spriteSelector.StartedControlling);
            flipControl.SubscribeToPointerDown(spriteSelector.StartedControlling);

            // OnRotateStart runs SetOffsetRotation and SetRotationPivot, which both read
            // spriteToControl, so a target must be bound before a rotation drag begins.
            offsetRotation = 0f;
            rotationControl.OnRotateStart += SetOffsetRotation;
            rotationControl.OnRotateStart += SetRotationPivot;
            rotationControl.OnRotateEnd += ResetOffsetRotation;

            offsetMovement = Vector3.zero;
            moveControl.OnMoveStart += SetOffsetMovement;
            moveControl.OnMoveEnd += ResetOffsetMovement;
        }

        /// <summary>
        /// Starts hidden and unbound; Awake has already run, so the subscriptions stay in place
        /// while the object is inactive.
        /// </summary>
        private void Start()
        {
            DisableControls();
        }

        /// <summary>
        /// Refreshes handle positions each frame so they follow the target even when it changes by
        /// means other than these handles.
        /// </summary>
        private void Update()
        {
            
            if (spriteToControl != null)
            {
                SetControlPositions();
            }
        }

        /// <summary>
        /// Removes the rotate and move start/end handlers that Awake added.
        /// </summary>
        private void OnDestroy()
        {
            rotationControl.OnRotateStart -= SetOffsetRotation;
            rotationControl.OnRotateEnd -= ResetOffsetRotation;
            rotationControl.OnRotateStart -= SetRotationPivot;

            moveControl.OnMoveStart -= SetOffsetMovement;
            moveControl.OnMoveEnd -= ResetOffsetMovement;
        }

        private void SetOffsetRotation()
        {
            offsetRotation = spriteToControl.transform.eulerAngles.z;
        }

        private void SetRotationPivot()
        {
            rotationPivot = spriteToControl.GetCenterWorldPos();
        }

        private void ResetOffsetRotation()
        {
            offsetRotation = 0f;
        }

        private void SetOffsetMovement()
        {
            // offset − 2 × offset negates it, leaving origin − mouse. With origin (3, 1) and mouse
            // (4, 2) the offset is (−1, −1), and dragging to (6, 2) moves the origin to (5, 1).
            // The z part has no effect, since Move keeps the origin's z.
            offsetMovement = Camera.main.ScreenToWorldPoint(Input.mousePosition) - spriteToControl.transform.position;
            offsetMovement -= offsetMovement * 2f;
        }
        private void ResetOffsetMovement()
        {
            offsetMovement = Vector3.zero;
        }

        /// <summary>
        /// Binds the target and shows the overlay; the handles are placed by the next Update rather
        /// than here.
        /// </summary>
        public void EnableControls(SpriteTransformer spriteToControl)
        {
            this.spriteToControl = spriteToControl;

            gameObject.SetActive(true);
        }

        /// <summary>
        /// Clears the target and hides the overlay, which also stops Update.
        /// </summary>
        public void DisableControls()
        {
            if (spriteToControl != null)
            {
                spriteToControl = null;
            }
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Each resize handler measures the current frame in world units from where the top-right
        /// and bottom-left handles were last placed, i.e. the target's box corners. It passes that
        /// frame to Resize with its corner and then moves the handles to the new box.
        /// </summary>
        private void ResizeTopRight(Vector3 mouseWorldPosition)
        {
            var topRightPos = Camera.main.ScreenToWorldPoint(topRightRectTransform.transform.position);
            var bottomLeftPos = Camera.main.ScreenToWorldPoint(bottomLeftRectTransform.transform.position);
            var frameWidth = topRightPos.x - bottomLeftPos.x;
            var frameHeight = topRightPos.y - bottomLeftPos.y;
            spriteToControl.Resize(mouseWorldPosition, SpriteControlPosition.TopRight, frameWidth, frameHeight);
            SetControlPositions();    
        }

        private void ResizeTopLeft(Vector3 mouseWorldPosition)
        {
            var topRightPos = Camera.main.ScreenToWorldPoint(topRightRectTransform.transform.position);
            var bottomLeftPos = Camera.main.ScreenToWorldPoint(bottomLeftRectTransform.transform.position);
            var frameWidth = topRightPos.x - bottomLeftPos.x;
            var frameHeight = topRightPos.y - bottomLeftPos.y;
            spriteToControl.Resize(mouseWorldPosition, SpriteControlPosition.TopLeft, frameWidth, frameHeight);
            SetControlPositions();
        }

        private void ResizeBottomRight(Vector3 mouseWorldPosition)
        {
            var topRightPos = Camera.main.ScreenToWorldPoint(topRightRectTransform.transform.position);
            var bottomLeftPos = Camera.main.ScreenToWorldPoint(bottomLeftRectTransform.transform.position);
            var frameWidth = topRightPos.x - bottomLeftPos.x;
            var frameHeight = topRightPos.y - bottomLeftPos.y;
            spriteToControl.Resize(mouseWorldPosition, SpriteControlPosition.BottomRight, frameWidth, frameHeight);
            SetControlPositions();
        }

        private void ResizeBottomLeft(Vector3 mouseWorldPosition)
        {
            var topRightPos = Camera.main.ScreenToWorldPoint(topRightRectTransform.transform.position);
            var bottomLeftPos = Camera.main.ScreenToWorldPoint(bottomLeftRectTransform.transform.position);
            var frameWidth = topRightPos.x - bottomLeftPos.x;
            var frameHeight = topRightPos.y - bottomLeftPos.y;
            spriteToControl.Resize(mouseWorldPosition, SpriteControlPosition.BottomLeft, frameWidth, frameHeight);
            SetControlPositions();
        }

        /// <summary>
        /// Unlike the other handlers, does not call SetControlPositions; Update catches up on the
        /// next frame.
        /// </summary>
        private void Flip()
        {
            spriteToControl.Flip();
        }

        /// <summary>
        /// rotationValue is passed on as ApplyRotation's start position, which converts it from
        /// screen to world coordinates.
        /// </summary>
        private void Rotate(Vector3 rotationValue)
        {
            spriteToControl.ApplyRotation(rotationPivot, rotationValue, offsetRotation);
            SetControlPositions();
        }

        /// <summary>
        /// Restores identity rotation and re-places the handles.
        /// </summary>
        private void ResetRotation()
        {
            spriteToControl.ResetRotation();
            SetControlPositions();
        }

        /// <summary>
        /// offsetMovement turns the mouse point into the origin position that keeps the grab point
        /// under the cursor.
        /// </summary>
        private void Move(Vector3 mouseWorldPosition)
        {
            spriteToControl.Move(mouseWorldPosition + offsetMovement);
            SetControlPositions();
            OnMoved?.Invoke();
        }

        private void OnStopMoving()
        {
            OnMovementStopped?.Invoke();
        }

        /// <summary>
        /// Projects the target's box corners and center to screen pixels for the handles and
        /// outline. It places the rotate and flip handles above the top corners or, near the screen
        /// top, below the bottom corners, then sizes the outline from the corner handles it has
        /// just placed.
        /// </summary>
        private void SetControlPositions()
        {
            topRightRectTransform.position = Camera.main.WorldToScreenPoint(spriteToControl.GetTopRightVertexWorldPos());
            topLeftRectTransform.position = Camera.main.WorldToScreenPoint(spriteToControl.GetTopLeftVertexWorldPos());
            bottomRightRectTransform.position = Camera.main.WorldToScreenPoint(spriteToControl.GetBottomRightVertexWorldPos());
            bottomLeftRectTransform.position = Camera.main.WorldToScreenPoint(spriteToControl.GetBottomLeftVertexWorldPos());
            selectionOutline.rectTransform.position = Camera.main.WorldToScreenPoint(spriteToControl.GetCenterWorldPos());
            
            // Switches sides when the handle's height above the top-left corner would pass
            // Screen.height. The lower placement subtracts (−x, y, z), which adds the x offset and
            // subtracts y. With offset (−20, 40, 0), corner top at 1070 and handle height 50, the
            // sum is 1120 > 1080, so the handle lands at (left − 20, bottom − 40).
            if (Camera.main.WorldToScreenPoint(spriteToControl.GetTopLeftVertexWorldPos()).y + rotationControlRectTransform.sizeDelta.y > Screen.height)
            {
                rotationControlRectTransform.position =
                    new Vector3(Camera.main.WorldToScreenPoint(spriteToControl.GetTopLeftVertexWorldPos()).x,
                                    Camera.main.WorldToScreenPoint(spriteToControl.GetBottomLeftVertexWorldPos()).y,
                                    rotationControlRectTransform.position.z)
                                -
                                new Vector3(-rotationControlOffset.x,
                                    rotationControlOffset.y, rotationControlOffset.z);
                
            }
            else
            {
                rotationControlRectTransform.position =
                    new Vector3(Camera.main.WorldToScreenPoint(spriteToControl.GetTopLeftVertexWorldPos()).x,
                                    Camera.main.WorldToScreenPoint(spriteToControl.GetTopLeftVertexWorldPos()).y,
                                    rotationControlRectTransform.position.z)
                                + rotationControlOffset;
            }

            // Same rule for the flip handle, using the right corners and flipControlOffset.
            if (Camera.main.WorldToScreenPoint(spriteToControl.GetTopRightVertexWorldPos()).y + flipControlRectTransform.sizeDelta.y > Screen.height)
            {
                flipControlRectTransform.position =
                    new Vector3(Camera.main.WorldToScreenPoint(spriteToControl.GetTopRightVertexWorldPos()).x,
                                    Camera.main.WorldToScreenPoint(spriteToControl.GetBottomRightVertexWorldPos()).y,
                                    flipControlRectTransform.position.z)
                                -
                                new Vector3(-flipControlOffset.x,
                                    flipControlOffset.y, flipControlOffset.z);
                
            }
            else
            {
                flipControlRectTransform.position =
                    new Vector3(Camera.main.WorldToScreenPoint(spriteToControl.GetTopRightVertexWorldPos()).x,
                                    Camera.main.WorldToScreenPoint(spriteToControl.GetTopRightVertexWorldPos()).y,
                                    flipControlRectTransform.position.z)
                                + flipControlOffset;
            }

            // Must follow the corner placement above, since it reads those handles' new positions;
            // width and height are in screen pixels.
            var selectionOutlineWidth = topRightRectTransform.position.x - topLeftRectTransform.position.x;
            var selectionOutlineHeight = topRightRectTransform.position.y - bottomRightRectTransform.position.y;
            selectionOutline.rectTransform.sizeDelta = new Vector2(selectionOutlineWidth, selectionOutlineHeight);
        }

        /// <summary>
        /// Swaps the target without showing the overlay and places the handles at once; a null
        /// argument would throw inside SetControlPositions.
        /// </summary>
        public void SetSpriteToControl(SpriteTransformer newSpriteToControl)
        {
            spriteToControl = newSpriteToControl;
            SetControlPositions();
        }
    }
}
