/*
 * A character slot in a story screen. It shows either the "added" options (with an optional name
 * panel) or the "not added" options, depending on hasCharacterSet. Its buttons raise events that
 * carry this element, so one listener can serve many slots. SetCharacterPreview fills the
 * thumbnail, the full-body preview and the name, then switches to the added state. The full-body
 * preview height comes from the sprite's pixel height converted through the canvas scale factor,
 * capped at the parent's height; an AspectRatioFitter then derives the width. SetPreviewEmpty only
 * flips the state back. Optional pieces are checked before use, so prefabs may omit buttons, the
 * name panel or the images.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PrivaNia.UI
{
    public class StoryCharacterElement : MonoBehaviour
    {
        [Header("Main Panels")]
        [SerializeField] private GameObject characterAddedOptionsPanel;
        [SerializeField] private GameObject characterNotAddedOptionsPanel;

        [Header("Other Panels")]
        [SerializeField] private GameObject characterNamePanel;

        [Header("Buttons")]
        [SerializeField] private Button addCharacterButton;
        [SerializeField] private Button removeCharacterButton;
        [SerializeField] private Button editCharacterButton;
        [SerializeField] private Button editSheetButton;

        [Header("Texts")]
        [SerializeField] private TMP_Text characterNameText;

        [Header("Preview Images")]
        [SerializeField] private Image previewThumbnail;
        [SerializeField] private Image previewCharacter;
        /// <summary>
        /// Found on the preview image in Awake; SetCharacterPreview writes the sprite's aspect
        /// ratio into it.
        /// </summary>
        private AspectRatioFitter previewFitter;


        public event Action<StoryCharacterElement> OnAddCharacterSelected;
        public event Action<StoryCharacterElement> OnRemoveCharacterSelected;
        public event Action<StoryCharacterElement> OnEditCharacterSelected;
        public event Action<StoryCharacterElement> OnEditSheetSelected;

        /// <summary>
        /// Sole input to UpdateCurrentState: true shows the added options and name panel, false
        /// shows the not-added options.
        /// </summary>
        private bool hasCharacterSet;

        private void Awake()
        {
            if (previewCharacter)
            {
                previewFitter = previewCharacter.GetComponent<AspectRatioFitter>();
                if (previewFitter)
                {
                    // Height-controls-width lets SetCharacterPreview set only the height and have
                    // the width follow the sprite's proportions.
                    previewFitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
                }
                else
                {
                    Debug.LogError("The preview image should have an Aspect Ratio Fitter.", gameObject);
                }
            }
        }

        private void Start()
        {
            addCharacterButton?.onClick.AddListener(OnAddCharacter);
            removeCharacterButton?.onClick.AddListener(OnSelectRemoveCharacter);
            editCharacterButton?.onClick.AddListener(OnEditCharacter);
            editSheetButton?.onClick.AddListener(OnEditSheet);
        }

        private void OnDestroy()
        {
            addCharacterButton?.onClick.RemoveListener(OnAddCharacter);
            removeCharacterButton?.onClick.RemoveListener(OnSelectRemoveCharacter);
            editCharacterButton?.onClick.RemoveListener(OnEditCharacter);
            editSheetButton?.onClick.RemoveListener(OnEditSheet);
        }

        /// <summary>
        /// Exactly one of the two options panels is active after this runs; the name panel follows
        /// the added state when present.
        /// </summary>
        private void UpdateCurrentState()
        {
            characterAddedOptionsPanel.SetActive(hasCharacterSet);
            characterNotAddedOptionsPanel.SetActive(!hasCharacterSet);
            if (characterNamePanel)
            {
                characterNamePanel.SetActive(hasCharacterSet);
            }
        }

        private void OnAddCharacter() => OnAddCharacterSelected?.Invoke(this);
        private void OnSelectRemoveCharacter() => OnRemoveCharacterSelected?.Invoke(this);
        private void OnEditCharacter() => OnEditCharacterSelected?.Invoke(this);
        private void OnEditSheet() => OnEditSheetSelected?.Invoke(this);

        public void SetCharacterPreview(string characterName, BodyType bodyType, Sprite thumbnailSprite, Sprite fullSprite)
        {
            // The state becomes "added" even when no sprites are given; the images then keep
            // whatever they showed before.
            hasCharacterSet = true;
            if (previewThumbnail && thumbnailSprite)
            {
                previewThumbnail.sprite = thumbnailSprite;
            }

            if (previewCharacter && fullSprite)
            {
                // Calculating the new rect size
                RectTransform parentRect = previewCharacter.transform.parent as RectTransform;

                // Pra transformar de pixels pra unidade de rect, divide o tamanho em px pelo scale factor
                float screenScaleFactor = previewCharacter.canvas.scaleFactor;

                // to fit completely, the character sprite must fit inside the resulting rect
                float heightOfFillerInPx = Mathf.Min(fullSprite.rect.height / screenScaleFactor, parentRect.rect.height);

                previewCharacter.sprite = fullSprite;
                // For a 500x1000 sprite the ratio is 0.5, so at a height of 400 the fitter makes
                // the width 200.
                previewFitter.aspectRatio = fullSprite.rect.width / fullSprite.rect.height;
                previewCharacter.rectTransform.sizeDelta = new UnityEngine.Vector2(previewCharacter.rectTransform.sizeDelta.x, heightOfFillerInPx);
            }

            if (characterNameText)
            {
                characterNameText.text = characterName;
            }

            UpdateCurrentState();
        }

        /// <summary>
        /// Only the state flag changes; sprites and name text are left as they were and simply
        /// hidden with their panels.
        /// </summary>
        public void SetPreviewEmpty()
        {
            hasCharacterSet = false;
            UpdateCurrentState();
        }

        public void SetEditCharacterButtonActive(bool activate)
        {
            if (editCharacterButton)
            {
                editCharacterButton.gameObject.SetActive(activate);
            }
        }

        public void SetEditSheetButtonActive(bool activate)
        {
            if (editSheetButton)
            {
                editSheetButton.gameObject.SetActive(activate);
            }
        }

        public void SetRemoveButtonActive(bool activate)
        {
            if (removeCharacterButton)
            {
                removeCharacterButton.gameObject.SetActive(activate);
            }
        }
    }
}
