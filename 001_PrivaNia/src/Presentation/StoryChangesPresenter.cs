/*
 * Runs the screen where one stage of a story is changed by adding, replacing or removing its
 * scenario, its character and its element. The constructor reads which stage is being edited from
 * the story edition input and fills the three view slots from the shared input data. View events
 * then lead either to a confirmed removal that empties one slot, or to a handler that writes all
 * outputs and finalizes the view with a message naming the choice. The three Write...Output
 * methods change the input arrays in place and wrap the same array instances in new output
 * objects, so inputs and outputs share state. The view copies each non-null output back into its
 * data holders when it finalizes.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using PrivaNia.DataHandling;
using PrivaNia.Common;

namespace PrivaNia.Presentation
{
    public class StoryChangesPresenter : Presenter<StoryChangesView>
    {
        /// <summary>
        /// Stay null until one of the Write...Output methods runs; the view's finalize step copies
        /// only the non-null ones into its data holders.
        /// </summary>
        public StageScenarios StageScenariosOutput { get; private set; }
        public StagesMusic StagesMusicOutput { get; private set; }
        public StoryCharacters StoryCharactersOutput { get; private set; }
        public StageElements StageElementsOutput { get; private set; }

        /// <summary>
        /// Used here only to delete a removed character from the stored story.
        /// </summary>
        private readonly IStorySaver storySaver;

        private readonly StoryEdition storyEdition;

        private readonly StageScenarios stageScenarios;
        private readonly StagesMusic stagesMusic;

        private readonly StoryCharacters storyCharacters;
        private readonly StageElements stageElements;

        /// <summary>
        /// Scenario currently shown in the stage slot. It is null when the stage has none or when
        /// it was removed on this screen, and then WriteScenarioAndMusicOutput either fills or
        /// clears that stage.
        /// </summary>
        private StageScenario updatedScenario;
        /// <summary>
        /// Character added through story changes for this stage. It is set to null after a
        /// confirmed removal.
        /// </summary>
        private CharacterData addedCharacter;
        /// <summary>
        /// Same list instance as the stage's entry in stageElements.elementsPerStage, so clearing
        /// it on removal also empties the input's list.
        /// </summary>
        private List<StageElement> addedElementsForStage;
        /// <summary>
        /// Array position where addedCharacter was found, or -1. It is kept after the character is
        /// removed, so the output can clear that slot and a new character can reuse it.
        /// </summary>
        private int addedCharacterIndex;

        public StoryChangesPresenter(StoryChangesView view, StoryEdition storyEdition,
                                     StoryNameEdition storyNameEdition, StageScenarios stageScenarios,
                                     StagesMusic stagesMusic, StoryCharacters storyCharacters,
                                     StageElements stageElements) : base(view)
        {
            storySaver = DataSavingUtility.CreateStorySaverForPlatform();

            this.storyEdition = storyEdition;

            this.stageScenarios = stageScenarios;
            this.stagesMusic = stagesMusic;

            this.storyCharacters = storyCharacters;
            this.stageElements = stageElements;


            // Stays -1 when there is no story edition input.
            int currentStageIndex = -1;

            if (storyEdition != null)
            {
                currentStageIndex = storyEdition.stageBeingEditedIndex;
                view.SetHeaderSpriteBasedOnStoryStage(storyEdition.stageBeingEditedIndex);
            }

            // The three loads set the fields that UpdateContinueButtonText reads, so they must run
            // before it.
            LoadScenario(currentStageIndex);
            // Reads the stage index from storyEdition itself rather than from the local copy.
            LoadAddedCharacter();
            LoadAddedElement(currentStageIndex);

            if (storyNameEdition != null)
                view.SetStoryTitle(storyNameEdition.storyName);
            
            UpdateContinueButtonText();
            SetInitialScreen();
        }


        /// <summary>
        /// Every subscription here has a matching unsubscription in RemoveViewListeners; keep the
        /// two lists in step.
        /// </summary>
        protected override void AddViewListeners()
        {
            view.OnGoSomewhereSelected += OnSelectGoSomewhere;
            view.OnRemoveScenarioSelected += OnSelectRemoveScenario;

            view.OnFindSomeoneSelected += OnSelectFindSomeone;
            view.OnRemoveCharacterSelected += OnSelectRemoveCharacter;

            view.OnFindSomethingSelected += OnSelectFindSomething;
            view.OnRemoveElementSelected += OnSelectRemoveElement;

            view.OnContinued += OnContinue;
            view.OnReturned += OnReturn;
        }

        protected override void RemoveViewListeners()
        {
            view.OnGoSomewhereSelected -= OnSelectGoSomewhere;
            view.OnRemoveScenarioSelected -= OnSelectRemoveScenario;

            view.OnFindSomeoneSelected -= OnSelectFindSomeone;
            view.OnRemoveCharacterSelected -= OnSelectRemoveCharacter;

            view.OnFindSomethingSelected -= OnSelectFindSomething;
            view.OnRemoveElementSelected -= OnSelectRemoveElement;

            view.OnContinued -= OnContinue;
            view.OnReturned -= OnReturn;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(StoryChangesScreen.StoryChanges);
        }

        private void UpdateContinueButtonText()
        {
            // && binds tighter than ||, so the check is: a scenario, or a character, or a
            // non-empty element list. For example, with no scenario, no character and one element,
            // the stage counts as changed.
            bool wasStageChanged = updatedScenario != null || addedCharacter != null
                                   || addedElementsForStage != null && addedElementsForStage.Count > 0;

            // The first text is chosen when the stage has changed, the second when nothing was
            // changed.
            view.SetContinueButtonText(wasStageChanged ? "Continuar mi historia" : "Continuar sin cambios");
        }

        private void LoadScenario(int currentStageIndex)
        {
            // A null entry means the stage has no scenario, and the slot is then shown as empty.
            updatedScenario = stageScenarios.scenariosPerStage[currentStageIndex];

            if (updatedScenario != null)
                view.LoadScenarioForStage(updatedScenario.ThumbnailSprite, updatedScenario.ObjectName);
            else
                view.SetEmptyScenarioSlot();
        }

        private void LoadAddedCharacter()
        {
            CharacterData[] characters = storyCharacters.addedCharacters;
            int currentStageIndex = storyEdition.stageBeingEditedIndex;

            // Takes the first character flagged as added through changes for this stage. For
            // example, on stage 1 with [A added on stage 0, null, B added on stage 1], the result
            // is B and the index is 2.
            addedCharacter = Array.Find(characters, (c) => c != null && 
                                                         c.wasAddedThroughStoryChanges &&
                                                         c.stageIndexOfAddition == currentStageIndex);

            if (addedCharacter != null)
            {
                addedCharacterIndex = Array.IndexOf(characters, addedCharacter);
                view.LoadCharacterForStage(addedCharacter.thumbnailSprite, addedCharacter.sheetData.name);
            }
            else
            {
                addedCharacterIndex = -1;
                view.SetEmptyCharacterSlot();
                // With no character, the add option is enabled only when GetFirstEmptySlotIndex
                // finds a free slot, meaning it returns something other than -1.
                view.SetAddCharacterInteractable(storyCharacters.GetFirstEmptySlotIndex() != -1);
            }
        }

        private void LoadAddedElement(int currentStageIndex)
        {
            // Keeps a reference to the stage's own list, not a copy.
            addedElementsForStage = stageElements.elementsPerStage[currentStageIndex];

            StageElement justAddedElement = stageElements.elementAddedThroughChanges;

            // Whenever the stage's list is non-empty, the slot shows elementAddedThroughChanges,
            // not an item taken from the list.
            if (addedElementsForStage != null && addedElementsForStage.Count > 0)
                view.LoadElementForStage(justAddedElement.ThumbnailSprite, justAddedElement.ObjectName);
            else
                view.SetEmptyElementSlot();
        }

        /// <summary>
        /// Changes the arrays only when the stage has no scenario. When continuing, it fills the
        /// stage from a neighbour; otherwise it makes sure the stage's entry is null.
        /// </summary>
        private void WriteScenarioAndMusicOutput(bool isContinuing = false)
        {
            StageScenario[] scenariosPerStage = stageScenarios.scenariosPerStage;
            StageMusic[] musicPerStage = stagesMusic.musicPerStage;

            if (updatedScenario == null)
            {
                int stageIndex = storyEdition.stageBeingEditedIndex;

                if (isContinuing)
                {
                    // The stage index minus one is clamped to the range 0 to 2. Stage 2 copies
                    // from stage 1, stage 1 copies from stage 0, and stage 0 copies from itself.
                    int contextStageIndex = Math.Min(Math.Max(stageIndex - 1, 0), 2);

                    scenariosPerStage[stageIndex] = scenariosPerStage[contextStageIndex];
                    musicPerStage[stageIndex] = musicPerStage[contextStageIndex];

                    // The copied scenario and music now sit in two stages, so their addressable
                    // references are marked active again for this stage. A source stage with no
                    // scenario or music copies an empty slot, which has no references.
                    AddressableAssetsManager assetsManager = Singleton<AddressableAssetsManager>.Instance;

                    assetsManager.AddActiveReference(scenariosPerStage[stageIndex]?.ItemReference);
                    assetsManager.AddActiveReference(scenariosPerStage[stageIndex]?.ContentReference);
                    assetsManager.AddActiveReference(musicPerStage[stageIndex]?.ItemReference);
                    assetsManager.AddActiveReference(musicPerStage[stageIndex]?.ContentReference);
                }
                else
                {
                    // Only the scenario is cleared here; the stage's music entry is left as it
                    // was.
                    if (scenariosPerStage[stageIndex] != null)
                        scenariosPerStage[stageIndex] = null;
                }
            }

            // New wrapper objects around the same arrays. Screenshots and camera positions pass
            // through unchanged.
            StageScenariosOutput = new StageScenarios
            {
                scenariosPerStage = scenariosPerStage,
                stageScreenshotsPerStage = stageScenarios.stageScreenshotsPerStage,
                cameraPositionsPerStage = stageScenarios.cameraPositionsPerStage
            };

            StagesMusicOutput = new StagesMusic
            {
                musicPerStage = musicPerStage
            };
        }

        /// <summary>
        /// Callers that are not adding a character use the defaults: no target slot and both flags
        /// false.
        /// </summary>
        private void WriteStoryCharactersOutput(int nextSlotToAddIndex = -1, bool isEditingSingleSheet = false, bool isAddingThroughChanges = false)
        {
            CharacterData[] addedCharactersArray = storyCharacters.addedCharacters;

            // A character removed on this screen still has its index, so its array slot is set to
            // null. For example, removing the character at index 2 leaves addedCharacters[2] empty
            // in the output.
            if (addedCharacter == null && addedCharacterIndex != -1)
                addedCharactersArray[addedCharacterIndex] = null;

            StoryCharactersOutput = new StoryCharacters
            {
                addedCharacters = addedCharactersArray,
                nextSlotToAddIndex = nextSlotToAddIndex,
                isEditingSingleSheet = isEditingSingleSheet,
                isAddingThroughChanges = isAddingThroughChanges,

                storyCharactersIds = storyCharacters.storyCharactersIds,
                phaseCharactersIdsPerStage = storyCharacters.phaseCharactersIdsPerStage,
            };
        }

        /// <summary>
        /// shouldReplaceFirstElement is true only on the find-something path.
        /// </summary>
        private void WriteStageElementsOutput(bool shouldReplaceFirstElement = false)
        {
            List<StageElement>[] elementsPerStage = stageElements.elementsPerStage;

            // Puts the current list back into the stage's slot. After a removal this is the
            // emptied list.
            elementsPerStage[storyEdition.stageBeingEditedIndex] = addedElementsForStage;

            StageElementsOutput = new StageElements
            {
                elementsPerStage = elementsPerStage,
                elementAddedThroughChanges = stageElements.elementAddedThroughChanges,
                shouldReplaceFirstElement = shouldReplaceFirstElement
            };
        }

        private void OnSelectGoSomewhere()
        {
            // Not continuing, so a removed scenario stays cleared instead of being copied from
            // another stage.
            WriteScenarioAndMusicOutput();
            WriteStoryCharactersOutput();
            WriteStageElementsOutput();

            view.Finalize(StoryChangesEndMessage.WentSomewhere);
        }

        private void OnSelectRemoveScenario()
        {
            // The callback runs only if the user accepts. The scenario's content and its default
            // music are released before the field is cleared.
            view.ShowRemoveScenarioConfirmation(
                delegate
                {
                    AddressableAssetsManager assetsManager = Singleton<AddressableAssetsManager>.Instance;

                    assetsManager.AddReferenceToRemove(updatedScenario.ContentReference);
                    assetsManager.AddReferenceToRemove(updatedScenario.contentObject.content.defaultMusicReference);

                    assetsManager.ReleaseRemovedAssets();

                    updatedScenario = null;
                    
                    view.SetEmptyScenarioSlot();
                    UpdateContinueButtonText();
                });
        }

        private void OnSelectFindSomeone()
        {
            int slotIndex;
            bool isNewCharacter;

            // With no current character, the slot freed by a removal on this screen is reused;
            // otherwise the first empty slot is used. For example, after removing the character at
            // index 2, slotIndex is 2.
            if (addedCharacter == null)
            {
                slotIndex = addedCharacterIndex == -1 ?
                    storyCharacters.GetFirstEmptySlotIndex() : addedCharacterIndex;

                isNewCharacter = true;
            }
            else
            {
                // An existing character is located in the array by reference.
                slotIndex = Array.FindIndex(storyCharacters.addedCharacters, (character) => character == addedCharacter);

                isNewCharacter = false;
            }

            WriteScenarioAndMusicOutput();
            // Passes the chosen slot, passes the new-character flag as isEditingSingleSheet, and
            // marks the add as coming through changes.
            WriteStoryCharactersOutput(slotIndex, isNewCharacter, true);
            WriteStageElementsOutput();

            view.Finalize(StoryChangesEndMessage.FoundSomeone);
        }

        private void OnSelectRemoveCharacter()
        {
            view.ShowRemoveCharacterConfirmation(
                delegate
                {
                    // Deletes the stored character by the id at the character's own slotIndex,
                    // within this story. Local state changes only in the success callback; on
                    // failure the view shows its error and the character stays.
                    storySaver.DeleteStoryCharacter(
                        storyCharacters.storyCharactersIds[addedCharacter.slotIndex],
                        storyEdition.storyId,
                        delegate
                        {
                            // Solamente remover assets si NO es un personaje default

                            if (addedCharacter.objectId != -1)
                            {
                                AddressableAssetsManager assetsManager = Singleton<AddressableAssetsManager>.Instance;

                                assetsManager.AddReferenceToRemove(addedCharacter.objectItemReference);
                                assetsManager.AddReferenceToRemove(addedCharacter.objectReference);

                                assetsManager.ReleaseRemovedAssets();
                            }

                            // addedCharacterIndex is kept, so the output clears that slot and a
                            // later find-someone reuses it.
                            addedCharacter = null;
                            view.SetEmptyCharacterSlot();
                            UpdateContinueButtonText();
                        },
                        view.ShowRemoveCharacterError
                    );
                });
        }

        private void OnSelectFindSomething()
        {
            WriteScenarioAndMusicOutput();
            WriteStoryCharactersOutput();
            // The only path that asks for the first element to be replaced.
            WriteStageElementsOutput(shouldReplaceFirstElement: true);

            view.Finalize(StoryChangesEndMessage.FoundSomething);
        }

        private void OnSelectRemoveElement()
        {
            view.ShowRemoveElementConfirmation(
                delegate
                {
                    AddressableAssetsManager assetsManager = Singleton<AddressableAssetsManager>.Instance;

                    // Only the first element's content reference is released before the whole list
                    // is cleared. The clear also empties the list held in stageElements.
                    assetsManager.AddReferenceToRemove(addedElementsForStage[0].ContentReference);

                    assetsManager.ReleaseRemovedAssets();

                    addedElementsForStage.Clear();

                    view.SetEmptyElementSlot();
                    UpdateContinueButtonText();
                });
        }

        private void OnContinue()
        {
            // Continuing fills an empty scenario slot from the previous stage instead of clearing
            // it.
            WriteScenarioAndMusicOutput(isContinuing: true);
            WriteStoryCharactersOutput();
            WriteStageElementsOutput();

            view.Finalize(StoryChangesEndMessage.Continued);
        }

        private void OnReturn()
        {
            // Escribir Outputs en caso se sienta la necesidad de ello

            WriteScenarioAndMusicOutput();
            // Writes the same outputs as the go-somewhere path, but finalizes with the Returned
            // message.
            WriteStoryCharactersOutput();
            WriteStageElementsOutput();

            view.Finalize(StoryChangesEndMessage.Returned);
        }
    }
}
