/*
 * Unity view for the stage summary. It creates the presenter from the serialized data assets,
 * raises the continue, return and help buttons as events, and fills the stage preview, story text
 * and character slots when the presenter asks. Errors and the continue confirmation are raised as
 * events for another component to show. On finalize it writes the presenter's non-null edition and
 * characters outputs back to their assets.
 */
using System;
using PrivaNia.DataHandling;
using PrivaNia.Communication.Model;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

namespace PrivaNia.Presentation
{
    public class StageSummaryView : View<StageSummaryPresenter, StageSummaryScreen, StageSummaryEndMessage>, IThrowErrorView, IThrowConfirmationView
    {
        [Header("Story Summary")]
        [SerializeField] private Button continueButton = default;
        [SerializeField] private Button returnButton = default;
        [SerializeField] private Button helpButton = default;
        [SerializeField] private Image stagePreview = default;
        [SerializeField] private TMP_Text storyText = default;
        /// <summary>
        /// LoadCharacters indexes this array with the same index as the character array, so that
        /// array must not be longer than this one.
        /// </summary>
        [SerializeField] private CharacterSlotCanvasGroupPair[] characterSlots = new CharacterSlotCanvasGroupPair[StoryData.CharacterSlotsCount];

        [Header("Input & Output Data")]
        [SerializeField] private StoryEditionData storyEditionData = default;
        [SerializeField] private StoryCharactersData storyCharactersData = default;
        [SerializeField] private StageScenariosData stageScenariosData = default;
        [SerializeField] private StageElementsData stageElementsData = default;
        [SerializeField] private StagesMusicData stagesMusicData = default;
        [SerializeField] private StoryTextData storyTextData = default;

        [Header("Error Data")]
        [SerializeField] private ErrorData stageSaveErrorData = default;

        [Header("Confirmation Data")]
        [SerializeField] private ConfirmationData continueConfirmation = default;

        public event Action OnContinued;
        public event Action OnReturned;
        public event Action OnHelpSelected;

        public event Action<ErrorData, string[]> OnErrorThrown;
        public event Action<ConfirmationData> OnConfirmationThrown;
        
        protected override void OnInitialize()
        {
            presenter = new StageSummaryPresenter(this, storyEditionData.data, storyCharactersData.data, stageScenariosData.data, stageElementsData.data, stagesMusicData.data,
            storyTextData.data);
        }

        protected override void OnFinalize()
        {
            // Only the edition and characters are written back. The scenario, elements, music and
            // text assets are read but never replaced here.
            if(presenter.StoryEditionOutput != null)
            {
                storyEditionData.data = presenter.StoryEditionOutput;
            }

            if(presenter.StoryCharactersOutput != null)
            {
                storyCharactersData.data = presenter.StoryCharactersOutput;
            }
        }
    
        protected override void OnStart()
        {
            continueButton.onClick.AddListener(OnContinue);
            returnButton.onClick.AddListener(OnReturn);
            helpButton.onClick.AddListener(OnSelectHelp);
        }

        protected override void OnDestruction()
        {
            continueButton.onClick.RemoveListener(OnContinue);
            returnButton.onClick.RemoveListener(OnReturn);
            helpButton.onClick.RemoveListener(OnSelectHelp);
        }

        private void OnContinue() => OnContinued?.Invoke();
        private void OnReturn() => OnReturned?.Invoke();
        private void OnSelectHelp() => OnHelpSelected?.Invoke();

        public void LoadStagePreview(Sprite stageCapture)
        {
            stagePreview.sprite = stageCapture;
        }

        /// <summary>
        /// Filled slots get name, body type and thumbnail, and null entries are shown empty. A slot
        /// is dimmed to half alpha only when its character is hidden in the given stage; empty and
        /// visible slots stay fully opaque.
        /// </summary>
        public void LoadCharacters(CharacterData[] addedCharacters, int stageIndex)
        {
            for(int i = 0; i < addedCharacters.Length; i++)
            {
                if(addedCharacters[i] != null)
                {
                    string name = addedCharacters[i].sheetData.name;
                    BodyType bodyType = addedCharacters[i].bodyType;
                    Sprite sprite = addedCharacters[i].thumbnailSprite;

                    characterSlots[i].slot.SetCharacterPreview(name, bodyType, sprite, null);
                } else characterSlots[i].slot.SetPreviewEmpty();

                characterSlots[i].canvasGroup.alpha = addedCharacters[i] == null || !addedCharacters[i].IsHidden[stageIndex] ?
                    1f : 0.5f;
            }
        }

        public void LoadStoryText(string storyInput)
        {
            storyText.text = storyInput;
        }

        public void ShowStageSaveError()
        {
            OnErrorThrown?.Invoke(stageSaveErrorData, null);
        }

        public void ShowContinueConfirmation(Action onAccept)
        {
            // The accept action is stored on the shared confirmation asset, replacing any action
            // set before it. The wrapper checks onAccept for null when it runs.
            continueConfirmation.acceptAction = () => onAccept?.Invoke();
            OnConfirmationThrown?.Invoke(continueConfirmation);
        }

        /// <summary>
        /// Serializable pair so the inspector can link each character slot to the canvas group
        /// whose alpha LoadCharacters sets.
        /// </summary>
        [Serializable]
        private struct CharacterSlotCanvasGroupPair
        {
            public PrivaNia.UI.StoryCharacterElement slot;
            public CanvasGroup canvasGroup;
        }
    }
}
