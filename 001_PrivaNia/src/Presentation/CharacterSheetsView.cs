/*
 * Runs a screen where the user edits several character sheets one at a time, picking them through
 * a row of selector buttons, and then continues, downloads or goes back. Button clicks and sheet
 * edits become events for a CharacterSheetsPresenter, which is built in OnInitialize from the
 * shared story edition and characters data. LoadCharacters, LoadSingleCharacter and
 * SetCurrentCharacterSheetData fill the buttons and the open sheet. Each selector button holds a
 * finished, in-progress or pending state, and the view derives overall readiness from those states
 * to enable Download and to enable and label Continue. Each outgoing action calls SaveChanges on
 * the sheet first, and OnFinalize writes the presenter's StoryCharactersOutput back to the shared
 * characters data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PrivaNia.UI;
using PrivaNia.Audio;

namespace PrivaNia.Presentation
{
    public class CharacterSheetsView : View<CharacterSheetsPresenter, CharacterSheetsScreen, CharacterSheetsEndMessage>, IThrowErrorView, IThrowConfirmationView
    {
        [Header("Music")]
        [SerializeField]
        private string musicName = "amb_introperc";

        [Header("Character Sheet")]
        [SerializeField]
        private Button continueButton = default;
        [SerializeField]
        private TMP_Text continueButtonText = default;

        [SerializeField]
        private Button downloadButton = default;

        [SerializeField]
        private Button returnButton = default;

        [SerializeField]
        private CharacterSheet characterSheet = default;
        [SerializeField]
        private CharacterSheetSelectorButton[] characterSelectorButtons = default;

        [Header("Input & Output Data")]
        [SerializeField]
        private StoryEditionData storyEditionData = default;
        [SerializeField]
        private StoryCharactersData storyCharactersData = default;

        [Header("Error Data")]
        [SerializeField]
        private ErrorData saveCharactersErrorData = default;

        [Header("Confirmation Data")]
        [SerializeField]
        private ConfirmationData loseChangesConfirmationData = default;

        /// <summary>
        /// Button of the sheet that is open. It is null until SetCurrentCharacterSheetData first
        /// runs, so sheet events that arrive before then are ignored by OnSheetValueChange.
        /// </summary>
        private CharacterSheetSelectorButton currentlySelectedCharacterButton;

        public event Action<int> OnCharacterSheetSelected;
        public event Action OnContinued;
        public event Action OnDownloadSelected;
        public event Action OnReturned;

        public event Action OnApplicationClosed;

        public event Action<ErrorData, string[]> OnErrorThrown;

        public event Action<ConfirmationData> OnConfirmationThrown;



        /// <summary>
        /// Unity calls this when the application quits, so listeners get a last chance to act
        /// before the screen is gone.
        /// </summary>
        private void OnApplicationQuit()
        {
            OnApplicationClosed?.Invoke();
        }



        /* ----- LIFETIME ----- */
        protected override void OnInitialize()
        {
            // The presenter receives the current contents of both data assets, so they must
            // already be filled when the view initialises.
            presenter = new CharacterSheetsPresenter(this, storyEditionData.data, storyCharactersData.data);
        }

        protected override void OnFinalize()
        {
            // Writes the presenter's result back into the shared asset, where later screens can
            // read it.
            storyCharactersData.data = presenter.StoryCharactersOutput;
        }

        protected override void OnStart()
        {
            // Each subscription here has a matching removal in OnDestruction, so the two lists
            // must be changed together.
            characterSheet.OnFieldChanged += OnSheetValueChange;
            characterSheet.OnNameUpdated += OnSheetNameChange;

            continueButton.onClick.AddListener(OnContinue);
            downloadButton.onClick.AddListener(OnDownloadSheet);
            returnButton.onClick.AddListener(OnReturn);

            AddCharacterSelectorListeners();

            BGMusicSceneManager.sceneInstance.PlayTrack(musicName, false);
        }

        protected override void OnDestruction()
        {
            characterSheet.OnFieldChanged -= OnSheetValueChange;
            characterSheet.OnNameUpdated -= OnSheetNameChange;

            continueButton.onClick.RemoveListener(OnContinue);
            downloadButton.onClick.RemoveListener(OnDownloadSheet);
            returnButton.onClick.RemoveListener(OnReturn);

            RemoveCharacterSelectorListeners();
        }

        private void AddCharacterSelectorListeners()
        {
            for (int i = 0; i < characterSelectorButtons.Length; i++)
            {
                characterSelectorButtons[i].OnSelected += OnSelectCharacterSheet;
            }
        }

        private void RemoveCharacterSelectorListeners()
        {
            for (int i = 0; i < characterSelectorButtons.Length; i++)
            {
                characterSelectorButtons[i].OnSelected -= OnSelectCharacterSheet;
            }
        }



        /* ----- PROCESS DATA ----- */
        private bool AreAllCharactersReady()
        {
            // Readiness is read only from the buttons' states, not from the stored sheet data.
            Func<CharacterSheetSelectorButton, bool> isNotFinished = (button) => !button.IsFinished;

            CharacterSheetSelectorButton[] charactersNotFinished = Array.FindAll(characterSelectorButtons, new Predicate<CharacterSheetSelectorButton>(isNotFinished));


            if (charactersNotFinished.Length == 0) return true;

            // With exactly one unfinished button, and that one the open sheet's, the open sheet can
            // still make the set ready if it is complete enough, which covers the case where the
            // button has not caught up with the sheet yet. With two unfinished buttons, or another
            // character's, the result is false, whatever the sheet holds.
            if (charactersNotFinished.Length == 1 && charactersNotFinished[0] == currentlySelectedCharacterButton && characterSheet.IsSufficientlyComplete()) return true;

            return false;
        }

        private void SetSelectorButtonState(CharacterSheetSelectorButton button, CharacterSheetData sheetData, bool isSelected)
        {
            // A null sheet leaves the button in whatever state it already had. LoadCharacters
            // passes null for empty slots.
            if (sheetData == null) return;

            // Completeness outranks selection. A complete sheet is finished; an incomplete
            // selected one is in progress; an incomplete unselected one is pending.
            if (sheetData.IsSufficientlyComplete())
            {
                button.SetAsFinished();
            }
            else if (isSelected)
            {
                button.SetAsInProgress();
            }
            else
            {
                button.SetAsPending();
            }
        }



        /* ----- PROCESS VISUAL INFO ----- */
        private void UpdateContinueButtonState(bool shouldContinueProceedWithStory)
        {
            // Continue depends only on the open character being finished, while the label depends
            // on all of them being ready. For example, with three characters where two are
            // finished, including the open one, Continue is enabled and shows the second label.
            // Once all three are finished it shows the first.
            bool shouldBeInteractable = currentlySelectedCharacterButton != null && currentlySelectedCharacterButton.IsFinished;

            continueButton.interactable = shouldBeInteractable;
            continueButtonText.text = shouldContinueProceedWithStory ? "Continuar con mi historia" : "Continuar con próximo personaje";
        }

        private void UpdateDownloadButtonState(bool hasAllCharactersReady)
        {
            downloadButton.interactable = hasAllCharactersReady;
        }



        /* ----- LISTENERS ----- */
        private void OnSheetValueChange(bool isComplete)
        {
            // Unity's object-to-bool conversion is false for a null or destroyed button.
            if (!currentlySelectedCharacterButton)
            {
                return;
            }

            // An incomplete edit to a sheet that was never finished changes nothing. The buttons
            // only move to finished, or drop from finished back to in progress, and then Download
            // and Continue are refreshed. For example, clearing a field on a finished sheet marks
            // it in progress and disables Download.
            if (isComplete || currentlySelectedCharacterButton.IsFinished)
            { 
                if (isComplete) currentlySelectedCharacterButton.SetAsFinished();
                else currentlySelectedCharacterButton.SetAsInProgress();

                bool hasAllCharactersReady = AreAllCharactersReady();
                UpdateDownloadButtonState(hasAllCharactersReady);
                UpdateContinueButtonState(hasAllCharactersReady);
            }
        }

        private void OnSheetNameChange(string newName)
        {
            // Relies on a sheet having been opened, because currentlySelectedCharacterButton is
            // dereferenced without a check.
            currentlySelectedCharacterButton.UpdateCharacterName(newName);
        }

        private void OnSelectCharacterSheet(CharacterSheetSelectorButton button)
        {
            int currentSelectedBtnIndex = Array.IndexOf(characterSelectorButtons, button);

            // The button being left is restated from the sheet's editing data as not selected, so
            // an incomplete sheet turns pending. Its edits are then saved before listeners hear of
            // the new index.
            SetSelectorButtonState(currentlySelectedCharacterButton, characterSheet.EditingSheetData, false);
            characterSheet.SaveChanges();

            OnCharacterSheetSelected?.Invoke(currentSelectedBtnIndex);
        }

        private void OnContinue()
        {
            // Saving before raising the event means the sheet's edits are stored before any
            // listener runs.
            characterSheet.SaveChanges();
            OnContinued?.Invoke();
        }

        private void OnDownloadSheet()
        {
            characterSheet.SaveChanges();
            OnDownloadSelected?.Invoke();
        }
        private void OnReturn()
        {
            characterSheet.SaveChanges();
            OnReturned?.Invoke();
        }



        /* ----- LOAD CHARACTERS ----- */
        public void LoadCharacters(CharacterData[] charactersData, int firstCharacterIndex)
        {
            // Each button is filled and shown, and only the one at firstCharacterIndex is treated
            // as selected. charactersData needs at least as many entries as there are buttons.
            for (int i = 0; i < characterSelectorButtons.Length; i++)
            {
                CharacterSheetData sheetData;
                Sprite thumbnailSprite;

                // An empty slot gives the button null data, so SetSelectorButtonState keeps its
                // previous state.
                if (charactersData[i] != null)
                {
                    sheetData = charactersData[i].sheetData;
                    thumbnailSprite = charactersData[i].thumbnailSprite;
                }
                else
                {
                    sheetData = null;
                    thumbnailSprite = null;
                }

                characterSelectorButtons[i].SetCharacterData(sheetData, thumbnailSprite);
                characterSelectorButtons[i].gameObject.SetActive(true);

                SetSelectorButtonState(characterSelectorButtons[i], sheetData, i == firstCharacterIndex);
            }

            // The entry at firstCharacterIndex must be non-null, because
            // SetCurrentCharacterSheetData reads its sheetData.
            SetCurrentCharacterSheetData(charactersData[firstCharacterIndex], firstCharacterIndex);
        }

        public void LoadSingleCharacter(CharacterData characterData, int characterDataIndex)
        {
            for (int i = 0; i < characterSelectorButtons.Length; i++)
            {
                // In single-character mode only the edited button is visible. The hidden ones are
                // marked finished, so readiness then depends on the edited character alone.
                bool isEditingSelectedCharacter = (i == characterDataIndex);

                if (isEditingSelectedCharacter)
                {
                    characterSelectorButtons[i].SetCharacterData(characterData.sheetData, characterData.thumbnailSprite);
                    SetSelectorButtonState(characterSelectorButtons[i], characterData.sheetData, isEditingSelectedCharacter);
                }
                else characterSelectorButtons[i].SetAsFinished();

                characterSelectorButtons[i].gameObject.SetActive(isEditingSelectedCharacter);
            }

            SetCurrentCharacterSheetData(characterData, characterDataIndex);
        }

        public void SetCurrentCharacterSheetData(CharacterData characterData, int buttonIndex)
        {
            // Readiness is worked out before the new data replaces the sheet, so at this point the
            // one-unfinished rule in AreAllCharactersReady checks the sheet that was open before,
            // against that sheet's own button.
            bool hasAllCharactersReady = AreAllCharactersReady();

            // The new button becomes current first, and the state set below then uses the sheet's
            // editing data as loaded from characterData.
            currentlySelectedCharacterButton = characterSelectorButtons[buttonIndex];
            characterSheet.SetCharacterData(characterData.sheetData, characterData.fullBodySprite);

            SetSelectorButtonState(currentlySelectedCharacterButton, characterSheet.EditingSheetData, true);
            UpdateDownloadButtonState(hasAllCharactersReady);
            UpdateContinueButtonState(hasAllCharactersReady);
        }



        /* ------ THROW ERROR --------- */
        public void ShowSaveCharactersError()
        {
            // No format arguments are passed with the error.
            OnErrorThrown?.Invoke(saveCharactersErrorData, null);
        }



        /* ----- THROW CONFIRMATION ------- */
        public void ShowLoseChangesConfirmation(Action onAccept)
        {
            // Replaces any earlier accept action on the shared confirmation asset, and the wrapper
            // tolerates a null onAccept.
            loseChangesConfirmationData.acceptAction = () => {
                onAccept?.Invoke();
            };

            OnConfirmationThrown?.Invoke(loseChangesConfirmationData);
        }
    }
}
