/*
 * Presenter for the character sheets screen. It clones the story's characters into a working
 * array, lets the view switch between sheets, and on continue or download saves each filled slot
 * through a platform story saver before finishing or exporting. In single-sheet mode only the slot
 * at nextSlotToAddIndex is shown and selection changes are ignored. Returning may ask for
 * confirmation and resets sheet data on the input before finishing, while closing the application
 * in single-sheet mode deletes the character being edited.
 */
using System;
using PrivaNia.Common;
using PrivaNia.Communication.Requests;
using PrivaNia.DataHandling;

namespace PrivaNia.Presentation
{

    public class CharacterSheetsPresenter : Presenter<CharacterSheetsView>
    {

        private readonly IStorySaver storySaver;
        private readonly IContentExporter contentExporter;
        private readonly StoryEdition storyEdition;
        private readonly StoryCharacters storyCharacters;

        /// <summary>
        /// Clones of the input characters, so edits do not touch the input until continue builds
        /// the output from them; null entries are empty slots.
        /// </summary>
        private CharacterData[] charactersToEdit;

        /// <summary>
        /// Slot whose sheet is shown; in single-sheet mode it stays at nextSlotToAddIndex because
        /// OnSelectCharacterSheet returns early.
        /// </summary>
        private int selectedSheetIndex;

        /// <summary>
        /// Null until continue or a confirmed return sets it.
        /// </summary>
        public StoryCharacters StoryCharactersOutput { get; private set; }

        public CharacterSheetsPresenter(CharacterSheetsView view, StoryEdition storyEdition, StoryCharacters storyCharacters) : base(view)
        {
            storySaver = DataSavingUtility.CreateStorySaverForPlatform();
            contentExporter = ContentExporterCreator.GetContentExporter();

            this.storyCharacters = storyCharacters;
            this.storyEdition = storyEdition;

            // When addedCharacters is null nothing is loaded and charactersToEdit stays null.
            if (storyCharacters.addedCharacters != null)
            {
                // Partially defined characters, when present, take priority over addedCharacters
                // as the source of the editable copies.
                CharacterData[] characters = storyCharacters.partiallyDefinedCharacters == null ? storyCharacters.addedCharacters : storyCharacters.partiallyDefinedCharacters;
                this.charactersToEdit = Array.ConvertAll<CharacterData, CharacterData>(characters, character => CharacterData.GetClone(character));

                if (!storyCharacters.isEditingSingleSheet)
                {
                    // -1 means no remembered sheet, so the first filled slot is shown; for
                    // example, slots [null, A, B] give index 1. If every slot is null, FindIndex
                    // also returns -1.
                    this.selectedSheetIndex = storyCharacters.lastSheetInViewIndex == -1 ? Array.FindIndex<CharacterData>(this.charactersToEdit, (character) => character != null) : storyCharacters.lastSheetInViewIndex;
                    view.LoadCharacters(this.charactersToEdit, this.selectedSheetIndex);
                }
                else
                {
                    this.selectedSheetIndex = storyCharacters.nextSlotToAddIndex;
                    view.LoadSingleCharacter(this.charactersToEdit[this.selectedSheetIndex], this.selectedSheetIndex);
                }
            }

            SetInitialScreen();
        }

        protected override void AddViewListeners()
        {
            view.OnCharacterSheetSelected += OnSelectCharacterSheet;
            view.OnContinued += OnContinue;
            view.OnDownloadSelected += OnDownloadSheets;
            view.OnReturned += OnReturn;
            view.OnApplicationClosed += OnCloseApplication;
        }

        protected override void RemoveViewListeners()
        {
            view.OnCharacterSheetSelected -= OnSelectCharacterSheet;
            view.OnContinued -= OnContinue;
            view.OnDownloadSelected -= OnDownloadSheets;
            view.OnReturned -= OnReturn;
            view.OnApplicationClosed -= OnCloseApplication;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(CharacterSheetsScreen.CharacterSheet);
        }

        private bool HasMadeChanges()
        {
            bool hasMadeChanges = false;

            // Compares sheet data slot by slot over CharacterSlotsCount entries, skipping slots
            // empty on either side; the first difference ends the loop with true.
            for (int i = 0; i < StoryData.CharacterSlotsCount; i++)
            {
                if (storyCharacters.addedCharacters[i] != null && charactersToEdit[i] != null && !storyCharacters.addedCharacters[i].sheetData.Equals(charactersToEdit[i].sheetData))
                {
                    hasMadeChanges = true;
                    break;
                }
            }

            return hasMadeChanges;
        }

        private void UpdateCharacters(Action onAllUpdated)
        {
            view.ShowLoading();

            // Counts finished slots: empty slots count at once, saved ones in the success
            // callback, and onAllUpdated runs when the count reaches
            // StoryData.CharacterSlotsCount. For example, with 4 slots of which 2 are empty, it
            // runs after both saves succeed. A failed save hides loading, shows the save error and
            // is not counted, so onAllUpdated does not run.
            int charactersUpdatedCount = 0;

            for (int i = 0; i < charactersToEdit.Length; i++)
            {
                if (charactersToEdit[i] != null)
                {
                    int storyId   = storyEdition.storyId;
                    // Ids are read by slot index, so storyCharactersIds must line up with
                    // charactersToEdit.
                    int characterId  = storyCharacters.storyCharactersIds[i];
                    CharacterData character = charactersToEdit[i];

                    StoryCharacterRequest request = SingletonMonoBehaviour<DatabaseTranslationManager>.Instance.GetStoryCharacterRequest(character, storyId);

                    storySaver.UpdateStoryCharacter(characterId, request, storyId, () =>
                    {
                        if (++charactersUpdatedCount == StoryData.CharacterSlotsCount)
                        {
                            view.HideLoading();
                            onAllUpdated?.Invoke();
                        }
                    }, errorHandler: () =>
                    {
                        view.HideLoading();
                        view.ShowSaveCharactersError();
                    });
                }
                else
                {
                    if (++charactersUpdatedCount == StoryData.CharacterSlotsCount)
                    {
                        view.HideLoading();
                        onAllUpdated?.Invoke();
                    }
                }
            }
        }

        private void ResetOutput()
        {
            // In multi-sheet mode every filled slot's sheet is cleared unless sheets are preserved
            // on return. In single-sheet mode only the edited slot is cleared.
            if (!storyCharacters.isEditingSingleSheet && !storyCharacters.shouldPreserveSheetsOnReturn)
            {
                for (int i = 0; i < storyCharacters.addedCharacters.Length; i++)
                {
                    if (storyCharacters.addedCharacters[i] != null)
                        storyCharacters.addedCharacters[i].sheetData.Reset();
                }
            }
            else if (storyCharacters.isEditingSingleSheet)
                storyCharacters.addedCharacters[storyCharacters.nextSlotToAddIndex].sheetData.Reset();

            // The input object becomes the output, with its partially defined characters cleared.
            StoryCharactersOutput = storyCharacters;
            StoryCharactersOutput.partiallyDefinedCharacters = null;
        }

        #region Listeners

        private void OnSelectCharacterSheet(int slotIndex)
        {
            // Selection is fixed in single-sheet mode.
            if (storyCharacters.isEditingSingleSheet)
                return;

            selectedSheetIndex = slotIndex;
            view.SetCurrentCharacterSheetData(charactersToEdit[slotIndex], slotIndex);
        }

        private void OnContinue()
        {
            // Finds the first filled slot whose sheet is not sufficiently complete; -1 means every
            // filled sheet passes.
            int incompleteIndex = Array.FindIndex<CharacterData>(charactersToEdit, (character) => character != null && !character.sheetData.IsSufficientlyComplete());

            if (incompleteIndex == -1)
            {
                CharacterSheetsEndMessage endMessage = storyCharacters.isEditingSingleSheet ? CharacterSheetsEndMessage.ContinuedFromSingleSheet : CharacterSheetsEndMessage.Continued;

                // The output takes the edited clones and the input ids; the end message is sent
                // only after the saves report every slot done.
                StoryCharactersOutput = new StoryCharacters() { addedCharacters = charactersToEdit, storyCharactersIds = storyCharacters.storyCharactersIds, phaseCharactersIdsPerStage = storyCharacters.phaseCharactersIdsPerStage };
                UpdateCharacters(onAllUpdated: () => view.Finalize(endMessage));

                return;
            }

            // Otherwise the incomplete sheet is brought into view; in single-sheet mode this call
            // does nothing.
            OnSelectCharacterSheet(incompleteIndex);
        }

        private void OnDownloadSheets()
        {
            // The export for the story runs only after all characters have been saved.
            UpdateCharacters(onAllUpdated: () => contentExporter.ExportCharacterSheets(storyEdition.storyId));
        }

        private void OnReturn()
        {
            // Confirmation is asked when any sheet differs from the input or sheets are not
            // preserved on return; otherwise the return goes through at once.
            if (HasMadeChanges() || (!storyCharacters.shouldPreserveSheetsOnReturn))
            {
                view.ShowLoseChangesConfirmation(OnConfirmReturn);
                return;
            }

            OnConfirmReturn();
        }

        private void OnConfirmReturn()
        {
            ResetOutput();
            view.Finalize(CharacterSheetsEndMessage.Returned);
        }

        #endregion

        #region Close Application

        private void OnCloseApplication()
        {
            if (!storyCharacters.isEditingSingleSheet)
                return;

            // In single-sheet mode selectedSheetIndex is still nextSlotToAddIndex, so this is the
            // id of the slot being edited.
            int characterIdToDelete = storyCharacters.storyCharactersIds[selectedSheetIndex];

            storySaver.DeleteStoryCharacter(characterIdToDelete, storyEdition.storyId);
        }

        #endregion
    }

}
