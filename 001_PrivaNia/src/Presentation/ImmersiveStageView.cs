/*
 * Connects the immersive stage editing screen to its presenter. Unity buttons, toggles, popups,
 * the minimap slider and word popups are turned into C# events that the presenter listens to. In
 * the other direction, the presenter calls public methods here to spawn scenarios, characters,
 * objects and music, to show or hide the UI and to raise confirmations or errors. OnInitialize
 * hands the `.data` of the serialized data assets to a new presenter and help trigger. OnFinalize
 * writes the presenter's non-null outputs back into those assets. OnStart subscribes every
 * listener and closes all menus, Update ticks the help trigger each frame, and OnDestruction
 * undoes the subscriptions in matching pairs.
 */
using System;
using System.Collections.Generic;
using PrivaNia.UI;
using PrivaNia.ImmersiveStage;
using PrivaNia.Audio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// Presenter-facing view for the stage editor. Error and confirmation requests leave through
    /// OnErrorThrown and OnConfirmationThrown, carrying the serialized ErrorData and
    /// ConfirmationData assets for whichever subscriber displays them.
    /// </summary>
    public class ImmersiveStageView : View<ImmersiveStagePresenter, ImmersiveStageScreen, ImmersiveStageEndMessage>,
        IThrowErrorView,
        IThrowConfirmationView
    {
        /// <summary>
        /// Exposes the selector whose ForegroundSprites are replaced with the spawned scenario's
        /// sprites on every LoadScenario call.
        /// </summary>
        public SpriteSelector SpriteSelector => spriteSelector;

        #region Inspector Variables
        [Header("Left Menu")]
        [SerializeField] private Toggle leftButton;
        /// <summary>
        /// Shown or hidden by the presenter through leftButton's toggle; ShowUI reopens it only
        /// when that toggle is still on, so the toggle's isOn is the remembered menu state.
        /// </summary>
        [SerializeField] private GameObject leftMenu;
        [SerializeField] private Button returnButton;
        [SerializeField] private Button changeScenarioButton;
        [SerializeField] private Button addMusicButton;
        [SerializeField] private Button addElementsButton;
        [SerializeField] private Button addCharactersButton;
        [SerializeField] private Button cleanStageButton;
        [SerializeField] private AddCharacterPopUp addCharacterPopUp;

        [Header("Right Menu")]
        [SerializeField] private Toggle rightButton;
        [SerializeField] private GameObject rightMenu;
        /// <summary>
        /// Hidden at start and by HideUI; ShowUI reactivates it only together with the right menu
        /// when rightButton is on.
        /// </summary>
        [SerializeField] private Button closeRightMenuAndStoryPopup; // Also closes popups

        [SerializeField] private Button characterSheetsButton;
        [SerializeField] private Button activityButton;

        [SerializeField] private Button achievementsButton;

        [SerializeField] private MyStoryPopupView myStoryPopupView;

        [Header("Visibility")]
        [SerializeField] private Sprite visibleIcon;
        [SerializeField] private Sprite notVisibleIcon;
        [SerializeField] private Button visibilityButton;
        [SerializeField] private Image visibilityButtonIcon;
        [SerializeField] private TMP_Text visibilityButtonText;

        [Header("Other controls")]
        [SerializeField] private GameObject storyNavigationView;
        [SerializeField] private Button finishButton;
        [SerializeField] private TMP_Text finishButtonText;
        [SerializeField] private Button helpButton;

        [SerializeField] private GameObject miniMap;

        /// <summary>
        /// Receives only the word positions whose words are not yet in foundWordsData; each popup
        /// it raises is fed both to the story popup list and to foundWordsData.
        /// </summary>
        [SerializeField] private WordPopupController wordPopupController;
        [SerializeField] private MinimapControls minimapControls;

        [Header("Asset Handling")]
        [SerializeField] private ScenarioSpawner scenarioSpawner;
        [SerializeField] private CameraAnchoring cameraAnchoring;
        [SerializeField] private CameraFocusing cameraFocusing;
        [SerializeField] private SpriteSelector spriteSelector;
        [SerializeField] private AssetSpawner assetSpawner;
        /// <summary>
        /// Kept inactive except for the moment CaptureStage turns it on to take a capture.
        /// </summary>
        [SerializeField] private StageScreenCapture stageCapturer;

        [Header("Input & Output Data")]
        [SerializeField] private StoryEditionData storyEditionData;
        [SerializeField] private StoryCharactersData storyCharactersData;
        [SerializeField] private StageScenariosData stageScenariosData;
        [SerializeField] private StageElementsData stageElementsData;
        [SerializeField] private StagesMusicData stagesMusicData;
        [SerializeField] private StoryTextData storyTextData;
        /// <summary>
        /// Persistent set of found words; LoadScenario checks it to drop positions whose word was
        /// already found and to list those words again.
        /// </summary>
        [SerializeField] private FoundWordsData foundWordsData;
        [SerializeField] private LocalAchievementsStatusData localAchievementsStatusData;

        [Header("Confirmations")] 
        [SerializeField] private ConfirmationData loseChangesConfirmation;
        [SerializeField] private ConfirmationData removeCharacterConfirmation;
        [SerializeField] private ConfirmationData cleanStageConfirmation;

        [Header("Error Data")]
        [SerializeField] private ErrorData deleteCharacterError;
        [SerializeField] private ErrorData unlockLocalAchievementError;

        [Header("Other Data")]
        [SerializeField] private MyStoryPopUpData myStoryPopUpData;
        #endregion

        #region Public events
        public event Action OnReturned;
        public event Action OnVisibilityToggled;
        public event Action OnHelpSelected;

        public event Action<bool> OnLeftMenuToggled;
        public event Action OnChangeScenarioSelected;
        public event Action OnAddMusicSelected;
        /// <summary>
        /// Carries the camera's current world x at the moment the add-element button is pressed.
        /// </summary>
        public event Action<float> OnAddElementSelected;
        public event Action OnOpenCharactersSelected;
        /// <summary>
        /// Slot index from the character popup plus the camera's current world x.
        /// </summary>
        public event Action<int, float> OnAddCharacterSelected;
        public event Action<int> OnCharacterFaceSelected;
        public event Action<int> OnEditCharacterSelected;
        public event Action<int> OnRemoveCharacterSelected;
        public event Action<int, bool> OnCharacterVisibilityToggled;
        public event Action<int> OnChangeExpressionSelected;
        public event Action<int, int> OnExpressionSelected;
        public event Action OnCleanStageSelected;
        public event Action OnEditingFinished;

        public event Action<bool> OnRightMenuToggled;
        public event Action OnCharactersSheetsSelected;
        public event Action OnShowActivitySelected;
        public event Action OnShowAchievementsSelected;
        public event Action<string> OnStoryTextInput;
        public event Action OnStoryFinishEnabled;
        public event Action OnStoryFinishDisabled;
        public event Action<float> OnMinimapSliderChangeEvent;
        #endregion

        /// <summary>
        /// Created in OnInitialize, ticked every frame in Update with whether the story popup is
        /// open, and disposed in OnDestruction.
        /// </summary>
        private ImmersiveStageHelpEventsTrigger immersiveStageHelpEventsTrigger;

        public event Action<ErrorData, string[]> OnErrorThrown;
        public event Action<ConfirmationData> OnConfirmationThrown;

        // Initialization
        
        protected override void OnInitialize()
        {
            // The presenter receives this view, so it can call the public methods below, plus the
            // live data objects of seven assets; foundWordsData and myStoryPopUpData stay with the
            // view only.
            presenter = new ImmersiveStagePresenter(this, storyEditionData.data, storyCharactersData.data, 
                stageScenariosData.data, stageElementsData.data, stagesMusicData.data, storyTextData.data, 
                localAchievementsStatusData.data);
            
            immersiveStageHelpEventsTrigger = new ImmersiveStageHelpEventsTrigger(this, storyEditionData.data,
                storyCharactersData.data, stageScenariosData.data, stageElementsData.data);
        }

        protected override void OnFinalize()
        {
            // Each output is copied back only when non-null, so a null output keeps the asset's
            // previous data; music and achievement data are not written back here.
            if(presenter.StoryEditionOutput != null)
            {
                storyEditionData.data = presenter.StoryEditionOutput;
            }

            if(presenter.StoryCharactersOutput != null)
            {
                storyCharactersData.data = presenter.StoryCharactersOutput;
            }

            if(presenter.StageScenariosOutput != null)
            {
                stageScenariosData.data = presenter.StageScenariosOutput;
            }

            if(presenter.StageElementsOutput != null)
            {
                stageElementsData.data = presenter.StageElementsOutput;
            }

            if(presenter.StoryTextOutput != null)
            {
                storyTextData.data = presenter.StoryTextOutput;
            }

            // Ambient stage sound started by LoadStageMusic is stopped when the view finalizes.
            AmbientSoundSceneManager.sceneInstance.StopAmbientSound(true);
        }

        protected override void OnStart()
        {
            returnButton.onClick.AddListener(OnReturn);
            // Listeners are lambdas, so they cannot be removed by reference; OnDestruction clears
            // these two buttons with RemoveAllListeners instead.
            visibilityButton.onClick.AddListener(() => OnVisibilityToggled?.Invoke());
            helpButton.onClick.AddListener(() => OnHelpSelected?.Invoke());
            finishButton.onClick.AddListener(OnFinishEditing);
            // Both subscribers run for each popped word: it appears in the story popup list and is
            // recorded in foundWordsData, so the next LoadScenario skips its position.
            wordPopupController.OnWordPopup += myStoryPopupView.AddWordToList;
            wordPopupController.OnWordPopup += foundWordsData.AddWord;
            minimapControls.GetSlider().onValueChanged.AddListener(OnMinimapSliderChange);

            AddLeftMenuButtonsListeners();
            AddCharactersPopUpListeners();
            AddRightMenuButtonsListeners();
            closeRightMenuAndStoryPopup.onClick.AddListener(CloseRightMenuAndStoryPopup);

            // Everything starts closed. Because the right toggle's listener was added just above,
            // CloseRightMenuAndStoryPopup setting isOn to false raises OnRightMenuToggled(false)
            // if the toggle had been on.
            closeRightMenuAndStoryPopup.gameObject.SetActive(false);
            leftMenu.SetActive(false);
            rightMenu.SetActive(false);
            addCharacterPopUp.Hide();
            CloseRightMenuAndStoryPopup();

            stageCapturer.gameObject.SetActive(false);

            // Background music is stopped here; the stage's own audio comes from the ambient sound
            // manager through LoadStageMusic.
            BGMusicSceneManager.sceneInstance.StopTrack();
        }

        private void Update()
        {
            // Guards against frames that run before initialization has created the help trigger.
            if(wasInitialized && immersiveStageHelpEventsTrigger != null)
            {
                immersiveStageHelpEventsTrigger.Update(Time.deltaTime, myStoryPopupView.gameObject.activeSelf);
            }
        }

        protected override void OnDestruction()
        {
            // The help trigger is disposed before listeners are removed; this assumes OnInitialize
            // ran, since the field is not null-checked here.
            immersiveStageHelpEventsTrigger.Dispose();

            returnButton.onClick.RemoveListener(OnReturn);
            // Clears the lambda listeners added in OnStart, along with any other listeners on
            // these buttons.
            visibilityButton.onClick.RemoveAllListeners();
            helpButton.onClick.RemoveAllListeners();
            finishButton.onClick.RemoveListener(OnFinishEditing);
            wordPopupController.OnWordPopup -= myStoryPopupView.AddWordToList;
            wordPopupController.OnWordPopup -= foundWordsData.AddWord;
            minimapControls.GetSlider().onValueChanged.RemoveListener(OnMinimapSliderChange);

            RemoveLeftMenuButtonsListeners();
            RemoveCharactersPopUpListeners();
            RemoveRightMenuButtonsListeners();

            closeRightMenuAndStoryPopup.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Each Add... method has a matching Remove... that must list the same handlers, or the
        /// destroyed view would stay subscribed.
        /// </summary>
        private void AddLeftMenuButtonsListeners()
        {
            leftButton.onValueChanged.AddListener(OnToggleLeftMenu);
            changeScenarioButton.onClick.AddListener(OnSelectChangeScenario);
            addMusicButton.onClick.AddListener(OnSelectAddMusic);
            addElementsButton.onClick.AddListener(OnSelectAddElement);
            addCharactersButton.onClick.AddListener(OnSelectOpenCharacters);
            cleanStageButton.onClick.AddListener(OnSelectCleanStage);
        }

        private void RemoveLeftMenuButtonsListeners()
        {
            leftButton.onValueChanged.RemoveListener(OnToggleLeftMenu);
            changeScenarioButton.onClick.RemoveListener(OnSelectChangeScenario);
            addMusicButton.onClick.RemoveListener(OnSelectAddMusic);
            addElementsButton.onClick.RemoveListener(OnSelectAddElement);
            addCharactersButton.onClick.RemoveListener(OnSelectOpenCharacters);
            cleanStageButton.onClick.RemoveListener(OnSelectCleanStage);
        }

        /// <summary>
        /// Popup events carry slot indices; the handlers re-raise them as view events, and adding a
        /// character also appends the camera x.
        /// </summary>
        private void AddCharactersPopUpListeners()
        {
            addCharacterPopUp.OnAddCharacterSelected += OnSelectAddCharacter;
            addCharacterPopUp.OnCharacterFaceSelected += OnSelectCharacterFace;
            addCharacterPopUp.OnEditCharacterSelected += OnSelectEditCharacter;
            addCharacterPopUp.OnRemoveCharacterSelected += OnSelectRemoveCharacter;
            addCharacterPopUp.OnToggleCharacterVisibilitySelected += OnToggleCharacterVisibility;
            addCharacterPopUp.OnChangeExpressionSelected += OnSelectChangeExpression;
            addCharacterPopUp.OnExpressionSelected += OnSelectExpression;
        }

        private void RemoveCharactersPopUpListeners()
        {
            addCharacterPopUp.OnAddCharacterSelected -= OnSelectAddCharacter;
            addCharacterPopUp.OnCharacterFaceSelected -= OnSelectCharacterFace;
            addCharacterPopUp.OnEditCharacterSelected -= OnSelectEditCharacter;
            addCharacterPopUp.OnRemoveCharacterSelected -= OnSelectRemoveCharacter;
            addCharacterPopUp.OnToggleCharacterVisibilitySelected -= OnToggleCharacterVisibility;
            addCharacterPopUp.OnChangeExpressionSelected -= OnSelectChangeExpression;
            addCharacterPopUp.OnExpressionSelected -= OnSelectExpression;
        }

        private void AddRightMenuButtonsListeners()
        {
            rightButton.onValueChanged.AddListener(OnToggleRightMenu);
            // Text typed in the story popup is forwarded to the presenter as OnStoryTextInput.
            myStoryPopupView.OnStoryTextUpdated += OnUpdateStoryText;
            characterSheetsButton.onClick.AddListener(OnSelectShowCharactersSheets);
            activityButton.onClick.AddListener(OnSelectShowActivity);
            achievementsButton.onClick.AddListener(OnSelectShowAchievements);
        }

        private void RemoveRightMenuButtonsListeners()
        {
            rightButton.onValueChanged.RemoveListener(OnToggleRightMenu);
            myStoryPopupView.OnStoryTextUpdated -= OnUpdateStoryText;
            characterSheetsButton.onClick.RemoveListener(OnSelectShowCharactersSheets);
            activityButton.onClick.RemoveListener(OnSelectShowActivity);
            achievementsButton.onClick.RemoveListener(OnSelectShowAchievements);
        }

        /// <summary>
        /// Setting isOn to true fires the toggle's onValueChanged when the value changes, which
        /// raises OnRightMenuToggled(true); the close button is not activated here.
        /// </summary>
        public void ShowRightMenuAndStoryPopup()
        {
            rightButton.isOn = true;
            rightMenu.SetActive(true);
            myStoryPopupView.gameObject.SetActive(true);
        }

        /// <summary>
        /// Setting isOn to false also fires onValueChanged when it changes, so the presenter hears
        /// the menu closing.
        /// </summary>
        public void CloseRightMenuAndStoryPopup()
        {
            rightButton.isOn = false;
            rightMenu.SetActive(false);
            myStoryPopupView.gameObject.SetActive(false);
        }

        private void OnMinimapSliderChange(float value)
        {
            // Forwards the minimap slider's raw value to the presenter.
            OnMinimapSliderChangeEvent?.Invoke(value);
        }

        // Callbacks methods
        
        private void OnReturn() => OnReturned?.Invoke();

        // Left menu

        private void OnToggleLeftMenu(bool isOn) => OnLeftMenuToggled?.Invoke(isOn);
        private void OnSelectChangeScenario() => OnChangeScenarioSelected?.Invoke();
        private void OnSelectAddMusic() => OnAddMusicSelected?.Invoke();
        /// <summary>
        /// The camera's world x tells the presenter which part of the stage is in view when an
        /// element is added.
        /// </summary>
        private void OnSelectAddElement() => OnAddElementSelected?.Invoke(viewCamera.transform.position.x);
        
        private void OnSelectOpenCharacters() => OnOpenCharactersSelected?.Invoke();
        
        /// <summary>
        /// Same camera x as for elements, passed with the slot index the character is added to.
        /// </summary>
        private void OnSelectAddCharacter(int slotIndex) => OnAddCharacterSelected?.Invoke(slotIndex, viewCamera.transform.position.x);
        private void OnSelectCharacterFace(int slotIndex) => OnCharacterFaceSelected?.Invoke(slotIndex);
        private void OnSelectEditCharacter(int slotIndex) => OnEditCharacterSelected?.Invoke(slotIndex);
        private void OnSelectRemoveCharacter(int slotIndex) => OnRemoveCharacterSelected?.Invoke(slotIndex);
        private void OnToggleCharacterVisibility(int slotIndex, bool isOn) => OnCharacterVisibilityToggled?.Invoke(slotIndex, isOn);
        private void OnSelectChangeExpression(int slotIndex) => OnChangeExpressionSelected?.Invoke(slotIndex);
        private void OnSelectExpression(int slotIndex, int expressionIndex) => OnExpressionSelected?.Invoke(slotIndex, expressionIndex);

        private void OnSelectCleanStage() => OnCleanStageSelected?.Invoke();

        // Right menu

        private void OnToggleRightMenu(bool isOn) => OnRightMenuToggled?.Invoke(isOn);
        private void OnSelectShowCharactersSheets() => OnCharactersSheetsSelected?.Invoke();
        private void OnSelectShowActivity() => OnShowActivitySelected?.Invoke();
        private void OnSelectShowAchievements() => OnShowAchievementsSelected?.Invoke();
        private void OnUpdateStoryText(string text) => OnStoryTextInput?.Invoke(text);

        private void OnFinishEditing() => OnEditingFinished?.Invoke();

        /// <summary>
        /// Null entries are empty slots. The popup receives the whole array, but only non-null
        /// characters are spawned; for example, [A, null, B] gives the popup three slots and spawns
        /// two characters.
        /// </summary>
        public void LoadAddedCharacters(CharacterData[] charactersData, int stageIndex)
        {
            addCharacterPopUp.SetCharactersData(charactersData, stageIndex);
        
            for (int i = 0; i < charactersData.Length; i++)
            {
                if(charactersData[i] != null)
                {
                    assetSpawner.SpawnCharacter(charactersData[i], stageIndex);
                }
            }
        }

        public void LoadScenario(ScenarioContentData scenarioContentData, Vector3? cameraPosition)
        {
            // Spawns the scenario first, because its sprites, anchors and word positions feed the
            // steps below.
            Scenario scenario = scenarioSpawner.SpawnScenario(scenarioContentData);

            spriteSelector.ForegroundSprites = scenario.ForegroundSprites;
            cameraAnchoring.SetAnchors(scenario.LeftAnchors, scenario.RightAnchors);
            // Placeholder texts are indexed by the stage being edited, so the array needs an entry
            // for every stage index that can be edited.
            myStoryPopupView.SetStoryPlaceholderText(
                myStoryPopUpData.stagePlaceholderTexts[storyEditionData.data.stageBeingEditedIndex].text,
                storyEditionData.data.stageBeingEditedIndex);
        
            // Copies the child components into a list so found words can be removed from it.
            List<WordPopupPosition> wordPositions = new List<WordPopupPosition>(
                scenario.WordPositionsParent.GetComponentsInChildren<WordPopupPosition>());

            // Iterates backwards so RemoveAt never shifts an unvisited index. With [w0, w1, w2]
            // where w1 and w2 are found, i=2 removes w2 and i=1 removes w1, leaving [w0].
            for(int i = wordPositions.Count - 1; i >= 0; i--)
            {
                var wordPosition = wordPositions[i];
                string word = wordPosition.GetWord();

                if(foundWordsData.CheckWordExists(word))
                {
                    myStoryPopupView.AddWordToList(word);
                    wordPositions.RemoveAt(i);
                }
            }

            // Only positions of words not yet found remain for the popup controller.
            wordPopupController.SetWordPositions(wordPositions);

            // A null position leaves the camera where it already is.
            if(cameraPosition != null)
            {
                viewCamera.transform.position = (Vector3)cameraPosition;
            }
        }

        public void LoadAddedObjects(List<StageElement> objectsAdded)
        {
            // A null list spawns nothing; an empty list also falls through the loop without
            // spawning.
            if(objectsAdded == null)
            {
                return;
            }

            for(int i = 0; i < objectsAdded.Count; i++)
            {
                assetSpawner.SpawnObject(objectsAdded[i]);
            }
        }

        /// <summary>
        /// Crossfades into the given clip through the ambient sound manager, the same one
        /// OnFinalize stops.
        /// </summary>
        public void LoadStageMusic(AudioClip scenarioMusicClip) => AmbientSoundSceneManager.sceneInstance.PlayAmbientSoundWithCrossFade(scenarioMusicClip);

        /// <summary>
        /// Passes the texts and both stage indices straight to the story popup.
        /// </summary>
        public void LoadInputTexts(string[] inputTexts, int stageBeingEditedIndex, int lastCompletedStageIndex) => myStoryPopupView.SetUpTextsFields(inputTexts, stageBeingEditedIndex, lastCompletedStageIndex);

        public void SetFinishButtonText(string text) => finishButtonText.text = text;
        
        /// <summary>
        /// Hides every control but leaves the toggles' isOn values untouched, so ShowUI can restore
        /// whichever menus were open. The label text is swapped together with the icon.
        /// </summary>
        public void HideUI()
        {
            visibilityButtonIcon.sprite = visibleIcon;
            visibilityButtonText.text = "Mostrar";

            returnButton.gameObject.SetActive(false);
            leftButton.gameObject.SetActive(false);
            leftMenu.SetActive(false);
            rightButton.gameObject.SetActive(false);
            rightMenu.SetActive(false);
            myStoryPopupView.gameObject.SetActive(false);
            closeRightMenuAndStoryPopup.gameObject.SetActive(false);
            storyNavigationView.SetActive(false);
            finishButton.gameObject.SetActive(false);
            helpButton.gameObject.SetActive(false);
            miniMap.SetActive(false);
        }

        /// <summary>
        /// Reopens the left menu, the right menu, the story popup and its close button only when
        /// their toggle is still on; the other controls are always reactivated.
        /// </summary>
        public void ShowUI()
        {
            visibilityButtonIcon.sprite = notVisibleIcon;
            visibilityButtonText.text = "Ocultar";

            returnButton.gameObject.SetActive(true);
            leftButton.gameObject.SetActive(true);
            if(leftButton.isOn)
            {
                leftMenu.SetActive(true);
            }
            rightButton.gameObject.SetActive(true);
            if(rightButton.isOn)
            {
                myStoryPopupView.gameObject.SetActive(true);
                closeRightMenuAndStoryPopup.gameObject.SetActive(true);
                rightMenu.SetActive(true);
            }
            storyNavigationView.SetActive(true);
            finishButton.gameObject.SetActive(true);
            helpButton.gameObject.SetActive(true);
            miniMap.SetActive(true);
        }

        /// <summary>
        /// Changes only whether the finish button can be pressed; its visibility is handled by
        /// HideUI and ShowUI.
        /// </summary>
        public void EnableFinishButton() => finishButton.interactable = true;

        public void DisableFinishButton() => finishButton.interactable = false;

        /// <summary>
        /// Stores the current transforms of the spawned assets under the given stage index.
        /// </summary>
        public void SaveAssetsTransformations(int stageIndex) => assetSpawner.SaveStageAssetsTransformations(stageIndex);

        /// <summary>
        /// Empties the popup slot and removes the spawned character, keeping the popup and the
        /// stage in step.
        /// </summary>
        public void RemoveCharacterFromStage(CharacterData characterData, int slotIndex)
        {
            addCharacterPopUp.RemoveCharacterFromSlot(slotIndex);
            assetSpawner.RemoveStageCharacter(characterData);
        }

        public void RemoveObjectFromStage(StageElement stageElement) => assetSpawner.RemoveStageObject(stageElement);

        public void SetCharacterVisible(CharacterData characterData, bool isVisible) => assetSpawner.SetCharacterVisible(characterData, isVisible);

        public void SetCharacterExpression(CharacterData characterData, CharacterExpression characterExpression) => assetSpawner.SetCharacterExpression(characterData, characterExpression);

        public void HideAllCharacters() => addCharacterPopUp.HideAllCharacters();

        /// <summary>
        /// Turns the capturer on only for the capture, then off again. Returns null when no texture
        /// was produced; otherwise the sprite covers the whole texture with a centered pivot, so a
        /// 1920x1080 texture gives the rect (0, 0, 1920, 1080).
        /// </summary>
        public Sprite CaptureStage()
        {
            Sprite capturedStage = null;

            stageCapturer.gameObject.SetActive(true);
            stageCapturer.Capture();
            stageCapturer.gameObject.SetActive(false);

            if(stageCapturer.StageScreen != null)
            {
                var screenTexture = stageCapturer.StageScreen;

                Rect spriteRect = new Rect(0f, 0f, screenTexture.width, screenTexture.height);
                Vector2 pivot = new Vector2(0.5f, 0.5f);

                capturedStage = Sprite.Create(screenTexture, spriteRect, pivot);
            }

            return capturedStage;
        }

        public Vector3 GetCameraPosition() => viewCamera.transform.position;

        public void ShowLoseChangesConfirmation(Action onAccept)
        {
            // Wrapping onAccept lets a null callback be passed without the accept action failing.
            loseChangesConfirmation.acceptAction = () => onAccept?.Invoke();
            OnConfirmationThrown?.Invoke(loseChangesConfirmation);
        }

        public void ShowCharacterRemovalConfirmation(Action onAccept)
        {
            removeCharacterConfirmation.acceptAction = () => onAccept?.Invoke();
            OnConfirmationThrown?.Invoke(removeCharacterConfirmation);
        }

        public void ShowStageCleanUpConfirmation(Action onAccept)
        {
            cleanStageConfirmation.acceptAction = () => onAccept?.Invoke();
            OnConfirmationThrown?.Invoke(cleanStageConfirmation);
        }

        /// <summary>
        /// These only raise events; no UI here changes directly.
        /// </summary>
        public void EnableStoryFinish() => OnStoryFinishEnabled?.Invoke();

        public void DisableStoryFinish() => OnStoryFinishDisabled?.Invoke();

        public void ShowCharactersPopup() => addCharacterPopUp.Show();

        /// <summary>
        /// Does nothing when the character's object is inactive in the hierarchy. The target x is
        /// clamped to the camera anchoring range: with a range of -5 to 5, a character at x = 8 is
        /// focused at 5. When selecting for transformation, the popup is hidden first and the
        /// sprite is selected in the callback passed to StartFocusing.
        /// </summary>
        public void FocusOnCharacter(CharacterData characterData, bool selectForTransformation)
        {
            SpriteTransformer spriteTransformer = assetSpawner.GetSpriteTransformer(characterData);

            if(spriteTransformer.gameObject.activeInHierarchy)
            {
                float minCameraX = cameraAnchoring.MinInitialCameraPosition;
                float maxCameraX = cameraAnchoring.MaxInitialCameraPosition;
            
                float focusPointX = Mathf.Clamp(spriteTransformer.transform.position.x, minCameraX, maxCameraX);

                if(selectForTransformation)
                {
                    addCharacterPopUp.Hide();
                }

                cameraFocusing.StartFocusing(focusPointX, () => 
                {
                    if(selectForTransformation)
                    {
                        spriteSelector.SelectSpriteTransformer(spriteTransformer);
                    }
                });
            }
        }

        /// <summary>
        /// Hides the activity button entirely rather than disabling it.
        /// </summary>
        public void SetActivityButtonAvailable(bool isAvailable) => activityButton.gameObject.SetActive(isAvailable);
        
        /// <summary>
        /// Raises the stored error asset with null as the argument array.
        /// </summary>
        public void ShowRemoveCharacterError() => OnErrorThrown?.Invoke(deleteCharacterError, null);

        public void ShowLocalAchievementError() => OnErrorThrown?.Invoke(unlockLocalAchievementError, null);
    }
}
