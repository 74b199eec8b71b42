/*
 * Unity view for the character editor. It builds content retrievers from serialized item lists and
 * passes them, with the story data, to a CharacterEditorPresenter. After that it mostly relays:
 * button, menu and editor callbacks become public events that the presenter handles, and the
 * presenter calls the public setters here to fill menus, update previews and toggle the save
 * buttons. Saving captures sprites of the current preview before raising a save event. UI
 * listeners are attached in OnStart and detached in OnDestruction, and the presenter's output is
 * written back to the shared characters asset in OnFinalize.
 */
using System;
using System.Collections.Generic;
using PrivaNia.Audio;
using PrivaNia.Common;
using PrivaNia.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Presentation
{

    public class CharacterEditorView : View<CharacterEditorPresenter, CharacterEditorScreen, CharacterEditorEndMessage>, IThrowErrorView, IThrowConfirmationView
    {

        /// <summary>
        /// Track name given to the scene music manager when the screen starts.
        /// </summary>
        [Header("Music")]
        [SerializeField] private string musicName = "amb_introflutes";
        [Header("Body Type")]
        [SerializeField] private BodyTypeButton[] bodyTypeButtons;

        [Header("Humanoid Editor")]
        [SerializeField] private HumanoidCharacterEditor humanoidCharacterEditor;
        /// <summary>
        /// Humanoid preview whose capture rect transforms are resized and then captured, full body
        /// first and head second, when saving.
        /// </summary>
        [SerializeField] private CharacterPreviewer humanoidPreviewer;
        /// <summary>
        /// Shared capturer used by both the humanoid and the object save paths.
        /// </summary>
        [SerializeField] private SpriteCapturer spriteCapturer;
        [SerializeField] private Button randomHumanoidButton;
        [SerializeField] private Button saveHumanoidButton;

        [Header("Object Editor")]
        [SerializeField] private ItemSelectorMenu objectsMenu;
        [SerializeField] private CategoryButtonGroup objectCategoriesButtonsGroup;
        [SerializeField] private Image objectCharacterPreview;
        /// <summary>
        /// Area captured for an object character; a temporary sprite renderer is parented to it
        /// only for the duration of the save.
        /// </summary>
        [SerializeField] private RectTransform objectCaptureRectTransform;
        [SerializeField] private TMP_Text objectNameText;
        [SerializeField] private Button randomObjectButton;
        [SerializeField] private Button saveObjectButton;

        [Header("Common")]
        [SerializeField] private Button[] returnButtons;

        [Header("New Items")]
        [SerializeField] private Button[] newItemButtons;

        [Header("Character Previews Capturing")]
        [SerializeField] private CaptureOptions fullCaptureOptions;
        [SerializeField] private CaptureOptions headCaptureOptions;

        [Header("Input & Output Data")]
        [SerializeField] private StoryEditionData storyEditionData;
        [SerializeField] private StoryCharactersData storyCharactersData;

        [Header("Error Data")]
        [SerializeField] private ErrorData getBodyPartsErrorData;
        [SerializeField] private ErrorData saveCharacterErrorData;
        [SerializeField] private ErrorData getObjectsErrorData;
        [SerializeField] private ErrorData deleteCharacterErrorData;

        [Header("Confirmation Data")]
        [SerializeField] private ConfirmationData changeBodyTypeConfirmation;
        [SerializeField] private ConfirmationData loseCharacterEditionConfirmation;

        #region Test Model

        /// <summary>
        /// Item lists indexed by BodyType in OnInitialize; every body type except Abstract needs an
        /// entry in all three dictionaries.
        /// </summary>
        [Header("Test Model")]
        [SerializeField] private HumanoidFacesDictionary humanoidFacesDictionary;
        [SerializeField] private HumanoidHeadsDictionary humanoidHeadsDictionary;
        [SerializeField] private HumanoidBodiesDictionary humanoidBodiesDictionary;
        [SerializeField] private CharacterExpressionItemDataList humanoidExpressions;

        #endregion

        [Header("Lists")]
        [SerializeField] private ElementItemsDataList objectItemsList;

        /// <summary>
        /// These events carry user actions to the presenter, which subscribes to them; the view
        /// itself holds no editing state.
        /// </summary>
        public event Action<CharacterEditorScreen> OnReturned;
        public event Action<BodyType> OnBodyTypeSelected;
        public event Action<ElementCategory> OnObjectCategoryChanged;
        public event Action<CharacterItemData, Color?> OnHumanoidItemUpdated;
        public event Action<Color> OnHumanoidSkinColorUpdated;
        public event Action OnRandomHumanoidCharacterSelected;
        public event Action OnRandomObjectCharacterSelected;
        public event Action<CharacterPreviews, CharacterEditorItemSetUp[]> OnHumanoidCharacterSaved;
        public event Action<ElementItemData> OnObjectCharacterUpdated;
        public event Action<CharacterPreviews> OnObjectCharacterSaved;
        public event Action OnNewItemInfoSelected;

        /// <summary>
        /// Raised with an error asset and no message arguments by the Show...Error methods.
        /// </summary>
        public event Action<ErrorData, string[]> OnErrorThrown;

        public event Action<ConfirmationData> OnConfirmationThrown;

        protected override void OnInitialize()
        {
            Dictionary<BodyType, ContentRetriever<CharacterHeadItemData, CharacterHeadContentData>> headRetrieversPerBodyType = new Dictionary<BodyType, ContentRetriever<CharacterHeadItemData, CharacterHeadContentData>>();
            Dictionary<BodyType, ContentRetriever<CharacterFaceItemData, CharacterFaceContentData>> faceRetrieversPerBodyType = new Dictionary<BodyType, ContentRetriever<CharacterFaceItemData, CharacterFaceContentData>>();
            Dictionary<BodyType, ContentRetriever<CharacterBodyItemData, CharacterBodyContentData>> bodyRetrieversPerBodyType = new Dictionary<BodyType, ContentRetriever<CharacterBodyItemData, CharacterBodyContentData>>();

            ContentRetriever<CharacterExpressionItemData, CharacterExpressionContentData> expressionRetriever = new ContentRetriever<CharacterExpressionItemData, CharacterExpressionContentData>(humanoidExpressions);
            ContentRetriever<ElementItemData, ElementContentData> elementRetriever = new ContentRetriever<ElementItemData, ElementContentData>(objectItemsList);

            // Walks every BodyType value below the COUNT sentinel except Abstract, so Abstract
            // gets no head, face or body retriever and a lookup for it in these dictionaries would
            // throw KeyNotFoundException.
            for (int i = 0; i < (int)BodyType.COUNT; i++)
            {
                var bodyType = (BodyType)i;

                if (bodyType == BodyType.Abstract)
                    continue;

                headRetrieversPerBodyType.Add(bodyType, new ContentRetriever<CharacterHeadItemData, CharacterHeadContentData>(humanoidHeadsDictionary[bodyType]));
                faceRetrieversPerBodyType.Add(bodyType, new ContentRetriever<CharacterFaceItemData, CharacterFaceContentData>(humanoidFacesDictionary[bodyType]));
                bodyRetrieversPerBodyType.Add(bodyType, new ContentRetriever<CharacterBodyItemData, CharacterBodyContentData>(humanoidBodiesDictionary[bodyType]));
            }

            // The presenter is created here, before OnStart attaches the UI listeners; it later
            // exposes StoryCharactersOutput, which OnFinalize reads.
            presenter = new CharacterEditorPresenter(
                this,
                headRetrieversPerBodyType,
                faceRetrieversPerBodyType,
                bodyRetrieversPerBodyType,
                expressionRetriever,
                elementRetriever,
                storyEditionData.data,
                storyCharactersData.data
            );
        }

        protected override void OnFinalize()
        {
            // Only a non-null output replaces the shared characters data; otherwise the asset
            // keeps the data it had on entry.
            if (presenter.StoryCharactersOutput != null)
                storyCharactersData.data = presenter.StoryCharactersOutput;
        }

        protected override void OnStart()
        {
            BGMusicSceneManager.sceneInstance.PlayTrack(musicName, false);

            // Each Add call here has a matching Remove in OnDestruction using the same method
            // references, so a handler added to one must be added to the other or it stays
            // subscribed.
            AddBodyTypeButtonsListeners();
            AddCharacterEditorsListeners();
            AddReturnButtonsListeners();
        }

        protected override void OnDestruction()
        {
            RemoveBodyTypeButtonsListeners();
            RemoveCharacterEditorsListeners();
            RemoveReturnButtonsListeners();
        }

        #region Listeners

        private void AddBodyTypeButtonsListeners()
        {
            for (int i = 0; i < bodyTypeButtons.Length; i++)
                bodyTypeButtons[i].OnBodyTypeSelected += OnSelectBodyType;
        }

        private void RemoveBodyTypeButtonsListeners()
        {
            for (int i = 0; i < bodyTypeButtons.Length; i++)
                bodyTypeButtons[i].OnBodyTypeSelected -= OnSelectBodyType;
        }

        private void AddCharacterEditorsListeners()
        {
            humanoidCharacterEditor.OnUpdateSelectedItem += OnUpdateHumanoidItem;
            humanoidCharacterEditor.OnUpdateSkinColor += OnUpdateHumanoidSkinColor;
            objectsMenu.OnSelectionChanged += OnUpdateObjectCharacter;
            objectCategoriesButtonsGroup.OnSelectionChanged += OnChangeObjectCategory;
            randomHumanoidButton.onClick.AddListener(OnSelectRandomHumanoidCharacter);
            randomObjectButton.onClick.AddListener(OnSelectRandomObjectCharacter);
            saveHumanoidButton.onClick.AddListener(OnSaveHumanoidCharacter);
            saveObjectButton.onClick.AddListener(OnSaveObjectCharacter);

            for (int i = 0; i < newItemButtons.Length; i++)
                newItemButtons[i].onClick.AddListener(OnSelectNewItemInfo);
        }

        private void RemoveCharacterEditorsListeners()
        {
            humanoidCharacterEditor.OnUpdateSelectedItem -= OnUpdateHumanoidItem;
            humanoidCharacterEditor.OnUpdateSkinColor -= OnUpdateHumanoidSkinColor;
            objectsMenu.OnSelectionChanged -= OnUpdateObjectCharacter;
            objectCategoriesButtonsGroup.OnSelectionChanged -= OnChangeObjectCategory;
            randomHumanoidButton.onClick.RemoveListener(OnSelectRandomHumanoidCharacter);
            randomObjectButton.onClick.RemoveListener(OnSelectRandomObjectCharacter);
            saveHumanoidButton.onClick.RemoveListener(OnSaveHumanoidCharacter);
            saveObjectButton.onClick.RemoveListener(OnSaveObjectCharacter);

            for (int i = 0; i < newItemButtons.Length; i++)
                newItemButtons[i].onClick.RemoveListener(OnSelectNewItemInfo);
        }

        private void AddReturnButtonsListeners()
        {
            for (int i = 0; i < returnButtons.Length; i++)
                returnButtons[i].onClick.AddListener(OnReturn);
        }

        private void RemoveReturnButtonsListeners()
        {
            for (int i = 0; i < returnButtons.Length; i++)
                returnButtons[i].onClick.RemoveListener(OnReturn);
        }

        #endregion

        #region Actions

        private void OnSaveHumanoidCharacter()
        {
            CharacterPreviews previews = new CharacterPreviews();
            // NameToLayer returns -1 if the "Character" layer is not defined in the project.
            int characterLayer = LayerMask.NameToLayer("Character");
            // Resizing first makes the full and head capture rects fit the current setup before
            // either capture reads them.
            humanoidPreviewer.ResizeCaptureRectTransforms();

            // The head capture starts only inside the full-body callback, so the save event fires
            // once, after both sprites are set, carrying the editor's current per-category setups.
            spriteCapturer.CaptureSprite(humanoidPreviewer.FullCaptureRectTransform, characterLayer, (fullSprite) =>
            {
                previews.fullBodySprite = fullSprite;
                spriteCapturer.CaptureSprite(humanoidPreviewer.HeadCaptureRectTransform, characterLayer, (headSprite) =>
                {
                    previews.thumbnailSprite = headSprite;
                    OnHumanoidCharacterSaved?.Invoke(previews, humanoidCharacterEditor.SetUpsPerCategory);
                }, headCaptureOptions);
            }, fullCaptureOptions);
        }

        private void OnSaveObjectCharacter()
        {
            CharacterPreviews previews = new CharacterPreviews();

            // The placeholder renderer and the capture share this layer.
            int objectCharacterPreviewLayer = LayerMask.NameToLayer("Object Character Render");

            // Creates a new GameObject to work as placeholder to make the capture
            GameObject characterRenderer = new GameObject("Object Renderer", typeof(SpriteRenderer));
            SpriteRenderer objectSpriteRenderer = characterRenderer.GetComponent<SpriteRenderer>();

            // Set up the placeholder renderer
            characterRenderer.layer = objectCharacterPreviewLayer;
            characterRenderer.transform.parent = objectCaptureRectTransform;
            characterRenderer.transform.localPosition = Vector3.zero;
            characterRenderer.transform.localScale = Vector3.one * 100f;

            // The placeholder copies the sprite shown in the UI preview image, which is whatever
            // ChangeObjectCharacterInPreview last set.
            objectSpriteRenderer.sprite = objectCharacterPreview.sprite;
            objectSpriteRenderer.sortingLayerName = "Overlay UI";

            // Capture the object visible area using a capture Rect Transform configured in the Inspector
            spriteCapturer.CaptureSprite(objectCaptureRectTransform, objectCharacterPreviewLayer, (sprite) =>
            {
                // The placeholder is only needed for the capture.
                Destroy(characterRenderer);
                // One capture serves as both the full-body sprite and the thumbnail for an object
                // character.
                previews.fullBodySprite = sprite;
                previews.thumbnailSprite = sprite;
                OnObjectCharacterSaved?.Invoke(previews);
            });
        }

        private void OnSelectNewItemInfo()
        {
            OnNewItemInfoSelected?.Invoke();
        }

        private void OnSelectBodyType(BodyType bodyType)
        {
            OnBodyTypeSelected?.Invoke(bodyType);
        }

        private void OnChangeObjectCategory(int categoryIndex)
        {
            // The index is cast straight to ElementCategory, so the category buttons must be
            // ordered like the enum; for example, index 2 becomes the member with value 2.
            OnObjectCategoryChanged?.Invoke((ElementCategory)categoryIndex);
        }

        private void OnUpdateHumanoidItem(CharacterItemData itemData, Color? color = default)
        {
            OnHumanoidItemUpdated?.Invoke(itemData, color);
        }

        private void OnUpdateHumanoidSkinColor(Color skinColor)
        {
            OnHumanoidSkinColorUpdated?.Invoke(skinColor);
        }

        private void OnSelectRandomHumanoidCharacter()
        {
            OnRandomHumanoidCharacterSelected?.Invoke();
        }

        private void OnUpdateObjectCharacter(IMenuItemData itemData)
        {
            // The as cast yields null when the selected menu item is not an ElementItemData, and
            // that null is passed on unchanged.
            OnObjectCharacterUpdated?.Invoke(itemData as ElementItemData);
        }

        private void OnSelectRandomObjectCharacter()
        {
            OnRandomObjectCharacterSelected?.Invoke();
        }

        private void OnReturn()
        {
            // Passes the screen showing when return was pressed, so the handler knows which screen
            // is being left.
            OnReturned?.Invoke(currentScreenType);
        }

        #endregion

        #region Character Setting Methods

        public void LoadAvailableHumanoidItems(Dictionary<HumanoidEditorCategory, List<CharacterItemData>> humanoidItems)
        {
            humanoidCharacterEditor.LoadAvailableItems(humanoidItems);
        }

        public void UpdateHumanoidPreview(ICharacterContent characterContent, BodyPart bodyPart, Color? color = null)
        {
            humanoidPreviewer.ChangeBodyPart(characterContent, bodyPart, color);
        }

        public void UpdateHumanoidSkinColor(Color skinColor)
        {
            humanoidPreviewer.ChangeSkinColor(skinColor);
        }

        public void RandomizeCharacter()
        {
            humanoidCharacterEditor.CreateRandomSetUp();
        }

        public void LoadAvailableObjects(List<ElementItemData> objectCharacters, int categoryIndex, int selectedIndex)
        {
            // throwEvent: false updates the category buttons without raising their selection
            // event, so loading objects does not trigger OnObjectCategoryChanged again.
            objectCategoriesButtonsGroup.ChangeSelection(categoryIndex, throwEvent: false);
            objectsMenu.LoadItems(objectCharacters, selectedIndex);
        }

        public void SetUpHumanoidPreview(CharacterEditorItemSetUp[] setUps)
        {
            humanoidCharacterEditor.SetInitialCharacterSetUp(setUps);
        }

        public void ChangeObjectCharacterInPreview(string name, Sprite sprite, AudioClip sound)
        {
            objectCharacterPreview.sprite = sprite;
            objectNameText.text = name;

            PlayObjectCharacterSound(sound);

            // The image is hidden when no sprite is given, though the name is still shown and the
            // sound still played.
            objectCharacterPreview.gameObject.SetActive(sprite != null);
        }

        public void PlayObjectCharacterSound(AudioClip sound)
        {
            // The double negation uses UnityEngine.Object's bool conversion, so a null or
            // destroyed clip plays nothing.
            if (!!sound)
                AudioSourceSFX.Instance.PlaySFXInGame(sound);
        }

        public void SetSaveHumanoidButtonInteractable(bool interactable = true)
        {
            saveHumanoidButton.interactable = interactable;
        }

        public void SetSaveObjectButtonInteractable(bool interactable = true)
        {
            saveObjectButton.interactable = interactable;
        }

        #endregion

        #region IThrowErrorView Implementation

        public void ShowBodyPartsError()
        {
            OnErrorThrown?.Invoke(getBodyPartsErrorData, null);
        }

        public void ShowCharacterSaveError()
        {
            OnErrorThrown?.Invoke(saveCharacterErrorData, null);
        }

        public void ShowObjectsError()
        {
            OnErrorThrown?.Invoke(getObjectsErrorData, null);
        }

        #endregion

        #region IThrowConfirmationView Implementation

        public void ShowChangeBodyTypeConfirmation(Action onAccept)
        {
            // The shared confirmation asset's acceptAction is overwritten on every call, so only
            // the latest callback runs on accept; a null onAccept makes accept do nothing.
            changeBodyTypeConfirmation.acceptAction = () =>
            {
                onAccept?.Invoke();
            };

            OnConfirmationThrown?.Invoke(changeBodyTypeConfirmation);
        }

        public void ShowLoseChangesConfirmation(Action onAccept)
        {
            loseCharacterEditionConfirmation.acceptAction = () =>
            {
                onAccept?.Invoke();
            };

            // The lose-changes asset is reused the same way, keeping only the most recent accept
            // callback.
            OnConfirmationThrown?.Invoke(loseCharacterEditionConfirmation);
        }

        public void ShowRemoveCharacterError()
        {
            // default here is null, as in the other error methods.
            OnErrorThrown?.Invoke(deleteCharacterErrorData, default);
        }

        #endregion
    }

}
