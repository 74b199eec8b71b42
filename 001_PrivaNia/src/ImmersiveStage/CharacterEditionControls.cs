/*
 * Shows a group of edit icons beside one selected sprite and keeps them sized and placed on screen
 * every frame. EnableControls takes a SpriteTransformer and its SpriteUIControls, brings the
 * sprite to the top, hands its four joint/target pairs to the LimbsControlToggle and activates
 * this object. DisableControls clears the sprite and deactivates the object in the same call.
 * While active, each Update resizes the icon group from the sprite's projected width and then
 * positions it with that new size. EnterEditMode passes the current sprite on to the stored
 * SpriteUIControls.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage {

    public class CharacterEditionControls : MonoBehaviour {

        [SerializeField]
        private LimbsControlToggle limbsControlToggle;

        [SerializeField]
        private RectTransform iconGroupRectTransform;

        [SerializeField]
        private float minWidth;

        [SerializeField]
        private float maxWidth;

        private SpriteTransformer spriteToControl;
        private SpriteUIControls spriteUIControls;
        private float originalAspectRatio;

        /// <summary>
        /// Start runs before the first Update, so DisableControls hides the object before Update
        /// could read a null spriteToControl.
        /// </summary>
        private void Start() {
            DisableControls();
            // Taken from the authored layout so SetSize can keep this shape. For example, a
            // 200x100 rect gives a ratio of 2, so a width clamped to 150 yields a height of 75.
            originalAspectRatio = iconGroupRectTransform.rect.width / iconGroupRectTransform.rect.height; 
        }
        
        private void Update() {
            // Sizing comes first because FindOptimalPosition offsets by the sizeDelta set here.
            SetSize();
            FindOptimalPosition();
        }

        public void EnableControls(SpriteTransformer spriteToControl, SpriteUIControls uiControls) {

            // Only when a sprite is still set, meaning DisableControls was not called in between,
            // are the previous sprite's UI controls hidden before switching.
            if(this.spriteToControl != null) {
                spriteUIControls.gameObject.SetActive(false);
            }

            this.spriteToControl = spriteToControl;
            this.spriteToControl.PutOnTop();
            limbsControlToggle.SetLimbsToControl(spriteToControl.GetRightHandJoint(), spriteToControl.GetRightHandTarget(),
                spriteToControl.GetLeftHandJoint(), spriteToControl.GetLeftHandTarget(),
                spriteToControl.GetRightFootJoint(), spriteToControl.GetRightFootTarget(),
                spriteToControl.GetLeftFootJoint(), spriteToControl.GetLeftFootTarget());

            gameObject.SetActive(true);
            // Stored for EnterEditMode, so EnterEditMode needs EnableControls to have run first.
            spriteUIControls = uiControls;
        }

        public void DisableControls() {
            if(spriteToControl != null)
            {
                spriteToControl = null;
            }

            gameObject.SetActive(false);
        }

        public void EnterEditMode() {
            spriteUIControls.EnableControls(spriteToControl);
        }

        /// <summary>
        /// Checks whether the icons fit above the sprite and whether they fit below it. With no
        /// room on either side, the icons go beside the sprite at its centre height, on the left if
        /// they would pass the right screen edge and on the right otherwise. With no room above
        /// only, they go below the bottom edge. Otherwise they go above the top edge. Each
        /// placement is offset by half the icon size. For example, with a screen height of 1080, a
        /// top at 1000 and a height of 100, 1100 &gt; 1080 means there is no room above.
        /// </summary>
        private void FindOptimalPosition() {
            if (Camera.main.WorldToScreenPoint(spriteToControl.GetTopRightVertexWorldPos()).y + iconGroupRectTransform.sizeDelta.y > Screen.height &&
                Camera.main.WorldToScreenPoint(spriteToControl.GetBottomLeftVertexWorldPos()).y - iconGroupRectTransform.sizeDelta.y < 0) {

                if (Camera.main.WorldToScreenPoint(spriteToControl.GetTopRightVertexWorldPos()).x + iconGroupRectTransform.sizeDelta.x > Screen.width) {
                    iconGroupRectTransform.position = new Vector3(Camera.main.WorldToScreenPoint(spriteToControl.GetTopLeftVertexWorldPos()).x - iconGroupRectTransform.sizeDelta.x / 2,
                        Camera.main.WorldToScreenPoint(spriteToControl.GetCenterWorldPos()).y,
                        iconGroupRectTransform.position.z);
                }
                else {
                    iconGroupRectTransform.position = new Vector3(Camera.main.WorldToScreenPoint(spriteToControl.GetTopRightVertexWorldPos()).x + iconGroupRectTransform.sizeDelta.x / 2,
                        Camera.main.WorldToScreenPoint(spriteToControl.GetCenterWorldPos()).y,
                        iconGroupRectTransform.position.z);
                }
            }
            else if (Camera.main.WorldToScreenPoint(spriteToControl.GetTopRightVertexWorldPos()).y + iconGroupRectTransform.sizeDelta.y > Screen.height) {
                iconGroupRectTransform.position = new Vector3(Camera.main.WorldToScreenPoint(spriteToControl.GetCenterWorldPos()).x,
                    Camera.main.WorldToScreenPoint(spriteToControl.GetBottomLeftVertexWorldPos()).y - iconGroupRectTransform.sizeDelta.y / 2,
                    iconGroupRectTransform.position.z);
            }
            else {
                iconGroupRectTransform.position = new Vector3(Camera.main.WorldToScreenPoint(spriteToControl.GetCenterWorldPos()).x,
                    Camera.main.WorldToScreenPoint(spriteToControl.GetTopLeftVertexWorldPos()).y + iconGroupRectTransform.sizeDelta.y / 2,
                    iconGroupRectTransform.position.z);
            }
        }

        private void SetSize() {
            // Measures the sprite's width as the screen-space gap between its top-left and
            // top-right vertices, then clamps it to minWidth..maxWidth.
            float widthScreenSpace = Camera.main.WorldToScreenPoint(spriteToControl.GetTopRightVertexWorldPos()).x - Camera.main.WorldToScreenPoint(spriteToControl.GetTopLeftVertexWorldPos()).x;
            if (widthScreenSpace < minWidth) {
                widthScreenSpace = minWidth;
            }
            if (widthScreenSpace > maxWidth) {
                widthScreenSpace = maxWidth;
            }
            // The height follows from the clamped width, so the icon group never changes its
            // aspect ratio.
            float heightScreenSpace = widthScreenSpace / originalAspectRatio;
            iconGroupRectTransform.sizeDelta = new Vector2(widthScreenSpace, heightScreenSpace);
        }
    }
}
