/*
 * Connects the stage-changes screen's Unity-serialized controls and data holders to
 * StoryChangesPresenter. On initialize it builds the presenter from each holder's data. On start
 * it hooks three StoryChangesNode controls (each with add, edit and remove) and two buttons to
 * private methods, which raise the plain events the presenter subscribes to. The presenter calls
 * the public setters to fill the slots, title, header and continue text. Confirmation and error
 * requests go out as events carrying serialized ConfirmationData or ErrorData. On finalize, each
 * non-null presenter output is copied into its data holder.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using PrivaNia.UI;
using UnityEngine.Events;

namespace PrivaNia.Presentation
{
    public class StoryChangesView : View<StoryChangesPresenter, StoryChangesScreen, StoryChangesEndMessage>, IThrowErrorView, IThrowConfirmationView
    {
        // Events

        public event Action OnGoSomewhereSelected;
        /// <summary>
        /// Each node action is forwarded through one of these events; add and edit on the same node
        /// raise the same event.
        /// </summary>
        public event Action OnFindSomeoneSelected;
        public event Action OnFindSomethingSelected;

        public event Action OnRemoveScenarioSelected;
        public event Action OnRemoveCharacterSelected;
        public event Action OnRemoveElementSelected;

        public event Action OnContinued;
        public event Action OnReturned;

        /// <summary>
        /// Carries the error data plus an argument array; this view always passes null for the
        /// array.
        /// </summary>
        public event Action<ErrorData, string[]> OnErrorThrown;
        /// <summary>
        /// Receives the ConfirmationData after its acceptAction has been set to the presenter's
        /// callback.
        /// </summary>
        public event Action<ConfirmationData> OnConfirmationThrown;


        // Story Changes Info

        [Header("Story Changes")]

        [SerializeField] private GameObject[] headerSprites;
        /// <summary>
        /// Set from the story name input when the presenter has one.
        /// </summary>
        [SerializeField] private TMP_Text storyTitleText;

        /// <summary>
        /// One node per slot: scenario, character and element.
        /// </summary>
        [SerializeField] private StoryChangesNode goSomewhere;
        [SerializeField] private StoryChangesNode findSomeone;
        [SerializeField] private StoryChangesNode findSomething;

        /// <summary>
        /// Used to disable and dim the add-character option when no free character slot exists.
        /// </summary>
        [SerializeField] private CanvasGroup findSomeoneGroup;

        [SerializeField] private Button continueButton, exitButton;
        /// <summary>
        /// Receives the changed or unchanged text chosen by the presenter.
        /// </summary>
        [SerializeField] private TMP_Text continueButtonText;


        // Inputs & Outputs Data Structures

        [Header("Inputs & Outputs")]

        [SerializeField] private StoryEditionData storyEditionData;
        /// <summary>
        /// Read-only input for the title; OnFinalize writes nothing back to it.
        /// </summary>
        [SerializeField] private StoryNameEditionData storyNameEditionData;

        /// <summary>
        /// These four holders are read on initialize and are overwritten on finalize when the
        /// presenter produced the matching output.
        /// </summary>
        [SerializeField] private StageScenariosData stageScenariosData;
        [SerializeField] private StagesMusicData stagesMusicData;

        [SerializeField] private StoryCharactersData storyCharactersData;
        [SerializeField] private StageElementsData stageElementsData;


        // Confirmation Windows

        [Header("Confirmation Data")]

        [SerializeField] private ConfirmationData removeScenarioConfirmation;
        /// <summary>
        /// The acceptAction field of each of these is replaced every time the matching Show...
        /// method runs.
        /// </summary>
        [SerializeField] private ConfirmationData removeCharacterConfirmation;
        [SerializeField] private ConfirmationData removeElementConfirmation;


        // Error Windows

        [Header("Error Data")]

        [SerializeField] private ErrorData deleteCharacterError;


        /// <summary>
        /// The presenter constructor loads slots immediately, so every holder's data must be in
        /// place before this runs.
        /// </summary>
        protected override void OnInitialize()
        {
            presenter = new StoryChangesPresenter(this, storyEditionData.data, storyNameEditionData.data,
                                                  stageScenariosData.data, stagesMusicData.data,
                                                  storyCharactersData.data, stageElementsData.data);
        }

        /// <summary>
        /// A null output leaves that holder's current data untouched.
        /// </summary>
        protected override void OnFinalize()
        {
            if (presenter.StageScenariosOutput != null)
                stageScenariosData.data = presenter.StageScenariosOutput;

            if (presenter.StagesMusicOutput != null)
                stagesMusicData.data = presenter.StagesMusicOutput;

            if (presenter.StoryCharactersOutput != null)
                storyCharactersData.data = presenter.StoryCharactersOutput;

            if (presenter.StageElementsOutput != null)
                stageElementsData.data = presenter.StageElementsOutput;
        }

        /// <summary>
        /// Node and button hooks made here are undone in OnDestruction; keep the two in step.
        /// </summary>
        protected override void OnStart()
        {
            AddGoSomewhereListeners();
            AddFindSomeoneListeners();
            AddFindSomethingListeners();

            continueButton.onClick.AddListener(OnContinue);
            exitButton.onClick.AddListener(OnReturn);
        }

        protected override void OnDestruction()
        {
            RemoveGoSomewhereListeners();
            RemoveFindSomeoneListeners();
            RemoveFindSomethingListeners();

            continueButton.onClick.RemoveListener(OnContinue);
            exitButton.onClick.RemoveListener(OnReturn);
        }

        /// <summary>
        /// Adding and editing a scenario both go to the same presenter path.
        /// </summary>
        private void AddGoSomewhereListeners()
        {
            goSomewhere.OnAddSelected += OnSelectGoSomewhere;
            goSomewhere.OnEditSelected += OnSelectGoSomewhere;
            goSomewhere.OnRemoveSelected += OnSelectRemoveScenario;
        }

        private void AddFindSomeoneListeners()
        {
            findSomeone.OnAddSelected += OnSelectFindSomeone;
            findSomeone.OnEditSelected += OnSelectFindSomeone;
            findSomeone.OnRemoveSelected += OnSelectRemoveCharacter;
        }

        private void AddFindSomethingListeners()
        {
            findSomething.OnAddSelected += OnSelectFindSomething;
            findSomething.OnEditSelected += OnSelectFindSomething;
            findSomething.OnRemoveSelected += OnSelectRemoveElement;
        }

        private void RemoveGoSomewhereListeners()
        {
            goSomewhere.OnAddSelected -= OnSelectGoSomewhere;
            goSomewhere.OnEditSelected -= OnSelectGoSomewhere;
            goSomewhere.OnRemoveSelected -= OnSelectRemoveScenario;
        }

        private void RemoveFindSomeoneListeners()
        {
            findSomeone.OnAddSelected -= OnSelectFindSomeone;
            findSomeone.OnEditSelected -= OnSelectFindSomeone;
            findSomeone.OnRemoveSelected -= OnSelectRemoveCharacter;
        }

        private void RemoveFindSomethingListeners()
        {
            findSomething.OnAddSelected -= OnSelectFindSomething;
            findSomething.OnEditSelected -= OnSelectFindSomething;
            findSomething.OnRemoveSelected -= OnSelectRemoveElement;
        }

        /// <summary>
        /// Each of these forwarders only raises its event, so the presenter's subscription decides
        /// what happens.
        /// </summary>
        private void OnSelectGoSomewhere()
        {
            OnGoSomewhereSelected?.Invoke();
        }

        private void OnSelectFindSomeone()
        {
            OnFindSomeoneSelected?.Invoke();
        }

        private void OnSelectFindSomething()
        {
            OnFindSomethingSelected?.Invoke();
        }

        private void OnSelectRemoveScenario()
        {
            OnRemoveScenarioSelected?.Invoke();
        }

        private void OnSelectRemoveCharacter()
        {
            OnRemoveCharacterSelected?.Invoke();
        }

        private void OnSelectRemoveElement()
        {
            OnRemoveElementSelected?.Invoke();
        }

        private void OnContinue()
        {
            OnContinued?.Invoke();
        }

        private void OnReturn()
        {
            OnReturned?.Invoke();
        }

        public void SetStoryTitle(string title)
        {
            storyTitleText.text = title;
        }

        public void SetContinueButtonText(string text)
        {
            continueButtonText.text = text;
        }

        /// <summary>
        /// Indices outside 0 to 2 leave every header as it was. Otherwise only the matching header
        /// is active; for example, stage 1 turns on headerSprites[1] and turns off all others.
        /// </summary>
        public void SetHeaderSpriteBasedOnStoryStage(int stageIndex)
        {
            if (stageIndex < 0 || stageIndex > 2)
                return;

            for (int i = 0; i < headerSprites.Length; i++)
            {
                if (i == stageIndex)
                    headerSprites[i].SetActive(true);
                else
                    headerSprites[i].SetActive(false);
            }
        }

        public void LoadScenarioForStage(Sprite thumbnail, string scenarioName)
        {
            goSomewhere.SetNodeData(thumbnail, scenarioName);
        }

        public void LoadCharacterForStage(Sprite thumbnail, string characterName)
        {
            findSomeone.SetNodeData(thumbnail, characterName);
        }

        public void LoadElementForStage(Sprite thumbnail, string elementName)
        {
            findSomething.SetNodeData(thumbnail, elementName);
        }

        public void SetEmptyScenarioSlot()
        {
            goSomewhere.SetAsEmpty();
        }

        public void SetEmptyCharacterSlot()
        {
            findSomeone.SetAsEmpty();
        }

        public void SetEmptyElementSlot()
        {
            findSomething.SetAsEmpty();
        }

        /// <summary>
        /// A disabled option is shown at half opacity.
        /// </summary>
        public void SetAddCharacterInteractable(bool interactable)
        {
            findSomeoneGroup.interactable = interactable;
            findSomeoneGroup.alpha = interactable ? 1.0f : 0.5f;
        }

        /// <summary>
        /// Overwrites any earlier callback, so only the latest request runs on accept. Whatever
        /// handles OnConfirmationThrown shows the window.
        /// </summary>
        public void ShowRemoveScenarioConfirmation(Action onAccept)
        {
            removeScenarioConfirmation.acceptAction = delegate
            {
                onAccept?.Invoke();
            };

            OnConfirmationThrown?.Invoke(removeScenarioConfirmation);
        }

        public void ShowRemoveCharacterConfirmation(Action onAccept)
        {
            removeCharacterConfirmation.acceptAction = delegate
            {
                onAccept?.Invoke();
            };

            OnConfirmationThrown?.Invoke(removeCharacterConfirmation);
        }

        public void ShowRemoveElementConfirmation(Action onAccept)
        {
            removeElementConfirmation.acceptAction = delegate
            {
                onAccept?.Invoke();
            };

            OnConfirmationThrown?.Invoke(removeElementConfirmation);
        }

        /// <summary>
        /// Raised by the presenter when deleting a stored character fails.
        /// </summary>
        public void ShowRemoveCharacterError()
        {
            OnErrorThrown?.Invoke(deleteCharacterError, null);
        }
    }
}
