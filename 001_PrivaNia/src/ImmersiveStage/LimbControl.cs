/*
 * Switches a limb knob's image between its active and inactive colour and sprite, and shows its
 * rotator child only while active. The image is fetched in Awake, so both methods need Awake to
 * have run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.ImmersiveStage {

    public class LimbControl : MonoBehaviour {

        private Image image;

        [SerializeField] 
        private Color activeColor;

        [SerializeField] 
        private Color inactiveColor;

        [SerializeField]
        private Sprite activeSprite;

        [SerializeField]
        private Sprite inactiveSprite;

        [SerializeField]
        private GameObject rotatorControl;

        void Awake() {
            image = GetComponent<Image>();
        }

        public void Activate() {
            image.color = activeColor;
            image.sprite = activeSprite;
            rotatorControl.SetActive(true);
        }

        public void Deactivate() {
            image.color = inactiveColor;
            image.sprite = inactiveSprite;
            rotatorControl.SetActive(false);
        }
    }
}
