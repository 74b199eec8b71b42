/*
 * Runs the editing screen for one stage of a story. The constructor reads the stage index from
 * storyEdition, loads that stage's characters, scenario, elements, music and text into the view,
 * and subscribes to achievement unlocks, which OnDispose undoes. While the screen is open, edits
 * go to presenter-owned copies: cloned characters, a copied element list and the latest story
 * text. Leaving for another screen runs WriteChanges and then Finalize, which fills the Output
 * properties. Returning instead hands back the input objects and only moves the stage index
 * forward. Character removals are saved right away through storySaver, and their assets are
 * released on the next WriteChanges.
 */
using System;
using System.Collections.Generic;
using PrivaNia.DataHandling;
using UnityEngine;

namespace PrivaNia.Presentation
{
    public class ImmersiveStagePresenter : Presenter<ImmersiveStageView>
    {
        /// <summary>
        /// Created in the constructor for the current platform. It is used for the immediate
        /// character deletion and for saving unlocked objectives; stage edits are not saved through
        /// it.
        /// </summary>
        private readonly IStorySaver storySaver;

        private readonly StoryEdition storyEdition;
        private readonly StoryCharacters storyCharacters;
        private readonly StageScenarios stageScenarios;
        private readonly StageElements stageElements;
        private readonly StagesMusic stagesMusic;
        private readonly StoryText storyText;
        private readonly LocalAchievementsStatus localAchievementsStatus;

        /// <summary>
        /// Clones of the input characters, indexed by slot. A removed character leaves a null slot,
        /// so the indices of the other slots do not change.
        /// </summary>
        private CharacterData[] addedCharacters;
        /// <summary>
        /// This stage's elements as a list owned by this presenter. It stays null when no
        /// stageElements was given.
        /// </summary>
        private List<StageElement> addedElementsForStage;
        /// <summary>
        /// Holds assets from removed characters and cleaned elements. They are released only when
        /// WriteChanges runs.
        /// </summary>
        private RemovedAssetsReleaser removedAssetsReleaser;
        /// <summary>
        /// The latest story text for this stage. It decides whether finishing is enabled and is
        /// written into the text output.
        /// </summary>
        private string storyInputForStage;
        /// <summary>
        /// These outputs have no initial value and stay null until WriteChanges or OnConfirmReturn
        /// sets them.
        /// </summary>
        public StoryEdition StoryEditionOutput { get; private set; }
        public StageScenarios StageScenariosOutput { get; private set; }
        public StoryCharacters StoryCharactersOutput { get; private set; }
        public StageElements StageElementsOutput { get; private set; }
        public StoryText StoryTextOutput { get; private set; }

        /// <summary>
        /// The view starts with its UI shown, so the first toggle hides it.
        /// </summary>
        private bool isUiVisible = true;

        public ImmersiveStagePresenter(
            ImmersiveStageView view,
            StoryEdition storyEdition,
            StoryCharacters storyCharacters,
            StageScenarios stageScenarios,
            StageElements stageElements,
            StagesMusic stagesMusic,
            StoryText storyText,
            LocalAchievementsStatus localAchievementsStatus
        ) : base(view)
        {
            storySaver = DataSavingUtility.CreateStorySaverForPlatform();

            this.storyEdition = storyEdition;
            this.storyCharacters = storyCharacters;
            this.stageScenarios = stageScenarios;
            this.stagesMusic = stagesMusic;
            this.stageElements = stageElements;
            this.storyText = storyText;
            this.localAchievementsStatus = localAchievementsStatus;

            removedAssetsReleaser = new RemovedAssetsReleaser();

            // Both indices default to -1, meaning no stage or activity, when no storyEdition is
            // given.
            var stageBeingEditedIndex = -1;
            var linkedActivityId = -1;

            if (storyEdition != null)
            {
                stageBeingEditedIndex = storyEdition.stageBeingEditedIndex;
                linkedActivityId = storyEdition.linkedActivityId;
            }

            if (storyCharacters != null)
            {
                // Each character is cloned, so expression and visibility edits here do not reach
                // storyCharacters.addedCharacters until they are written out.
                addedCharacters = Array.ConvertAll(storyCharacters.addedCharacters,
                    character => CharacterData.GetClone(character)
                );

                view.LoadAddedCharacters(addedCharacters, stageBeingEditedIndex);
            }

            if (stageScenarios != null)
            {
                view.LoadScenario(
                    stageScenarios.scenariosPerStage[stageBeingEditedIndex].contentObject.content,
                    stageScenarios.cameraPositionsPerStage[stageBeingEditedIndex]
                );
            }

            if (stageElements != null)
            {
                // A stage with no element list yet gets an empty one, so later clean-up and
                // write-out always have a list for this stage. The list is a copy, so a clean-up
                // reaches the input only when it is written out.
                addedElementsForStage = stageElements.elementsPerStage[stageBeingEditedIndex] != null
                    ? new List<StageElement>(stageElements.elementsPerStage[stageBeingEditedIndex])
                    : new List<StageElement>();
                view.LoadAddedObjects(addedElementsForStage);
            }

            // Music is loaded only when this stage has a music entry whose content is set.
            if (stagesMusic != null && null != stagesMusic.musicPerStage[stageBeingEditedIndex].contentObject.content)
            {
                view.LoadStageMusic(stagesMusic.musicPerStage[stageBeingEditedIndex].contentObject.content.audioClip);
            }

            // LoadInputText runs OnStoryTextInput, which sets the finish buttons to match the
            // loaded text.
            LoadInputText();

            // This handler is removed again in OnDispose.
            localAchievementsStatus.OnUnlocked += OnUnlockLocalAchievement;

            // The activity button is offered only when a real activity id is linked, that is, when
            // the id is not -1.
            view.SetActivityButtonAvailable(linkedActivityId != -1);

            // Stages 0 and 1 get "Continuar" and stage 2 or later gets "Finalizar"; for example,
            // index 1 gives "Continuar".
            view.SetFinishButtonText(stageBeingEditedIndex < 2 ? "Continuar" : "Finalizar");

            SetInitialScreen();
        }

        protected override void OnDispose()
        {
            localAchievementsStatus.OnUnlocked -= OnUnlockLocalAchievement;
        }

        /// <summary>
        /// Each subscription here has a matching removal in RemoveViewListeners, so a handler added
        /// to one list must also be added to the other.
        /// </summary>
        protected override void AddViewListeners()
        {
            view.OnReturned += OnReturn;

            view.OnVisibilityToggled += ToggleUiVisibility;
            view.OnHelpSelected += OnSelectHelp;

            view.OnChangeScenarioSelected += OnSelectChangeScenario;
            view.OnAddMusicSelected += OnSelectAddMusic;
            view.OnAddElementSelected += OnSelectAddElement;
            view.OnOpenCharactersSelected += OnSelectOpenCharacters;
            view.OnAddCharacterSelected += OnSelectAddCharacter;
            view.OnCharacterFaceSelected += OnSelectCharacterFace;
            view.OnEditCharacterSelected += OnSelectEditCharacter;
            view.OnRemoveCharacterSelected += OnSelectRemoveCharacter;
            view.OnCharacterVisibilityToggled += OnToggleCharacterVisibility;
            view.OnChangeExpressionSelected += OnSelectChangeExpression;
            view.OnExpressionSelected += OnSelectExpression;
            view.OnCleanStageSelected += OnSelectCleanStage;
            view.OnEditingFinished += OnFinishEditing;
            view.OnCharactersSheetsSelected += OnSelectShowCharactersSheets;
            view.OnShowActivitySelected += OnSelectShowActivity;
            view.OnShowAchievementsSelected += OnSelectShowAchievements;
            view.OnStoryTextInput += OnStoryTextInput;
        }

        protected override void RemoveViewListeners()
        {
            view.OnReturned -= OnReturn;

            view.OnVisibilityToggled -= ToggleUiVisibility;
            view.OnHelpSelected -= OnSelectHelp;

            view.OnChangeScenarioSelected -= OnSelectChangeScenario;
            view.OnAddMusicSelected -= OnSelectAddMusic;
            view.OnAddElementSelected -= OnSelectAddElement;
            view.OnOpenCharactersSelected -= OnSelectOpenCharacters;
            view.OnAddCharacterSelected -= OnSelectAddCharacter;
            view.OnCharacterFaceSelected -= OnSelectCharacterFace;
            view.OnEditCharacterSelected -= OnSelectEditCharacter;
            view.OnRemoveCharacterSelected -= OnSelectRemoveCharacter;
            view.OnCharacterVisibilityToggled -= OnToggleCharacterVisibility;
            view.OnChangeExpressionSelected -= OnSelectChangeExpression;
            view.OnExpressionSelected -= OnSelectExpression;
            view.OnCleanStageSelected -= OnSelectCleanStage;
            view.OnEditingFinished -= OnFinishEditing;
            view.OnCharactersSheetsSelected -= OnSelectShowCharactersSheets;
            view.OnShowActivitySelected -= OnSelectShowActivity;
            view.OnShowAchievementsSelected -= OnSelectShowAchievements;
            view.OnStoryTextInput -= OnStoryTextInput;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(ImmersiveStageScreen.ImmersiveStage);
        }

        /// <summary>
        /// The view gets every stage's text and the last completed stage index, and the current
        /// stage's text then sets the stored input. With no storyText, the input starts empty and
        /// finishing is disabled.
        /// </summary>
        private void LoadInputText()
        {
            if (storyText != null)
            {
                var stageBeingEditedIndex = storyEdition.stageBeingEditedIndex;
                var lastCompletedStageIndex = storyEdition.lastCompletedStageIndex;
                var storyTextForStage = storyText.textsPerStage[stageBeingEditedIndex];
                view.LoadInputTexts(storyText.textsPerStage, stageBeingEditedIndex, lastCompletedStageIndex);
                OnStoryTextInput(storyTextForStage);
            }
            else
            {
                OnStoryTextInput(string.Empty);
            }
        }

        /// <summary>
        /// The flag is flipped after the view call, so it always records the state that the view
        /// now shows.
        /// </summary>
        private void ToggleUiVisibility()
        {
            if (isUiVisible)
            {
                view.HideUI();
            }
            else
            {
                view.ShowUI();
            }

            isUiVisible = !isUiVisible;
        }
        /// <summary>
        /// The deletion is saved first, and the local state changes only in the success callback.
        /// When the save fails, the character stays on stage and only an error is shown.
        /// </summary>
        private void RemoveCharacter(int slotIndex)
        {
            // Out-of-range slots are ignored. For example, with 3 slots, index 3 or -1 returns
            // without any effect.
            if (slotIndex < 0 || slotIndex >= addedCharacters.Length)
            {
                return;
            }

            // The id is read from storyCharactersIds at the same index as the character, so that
            // array and addedCharacters must stay aligned by slot.
            storySaver.DeleteStoryCharacter(
                storyCharacters.storyCharactersIds[slotIndex],
                storyEdition.storyId,
                onOpComplete: () =>
                {
                    // A slot that is already null has no assets to queue. Both the item reference
                    // and the object reference are queued when they are present.
                    if (addedCharacters[slotIndex] != null)
                    {
                        if (addedCharacters[slotIndex].objectItemReference != null)
                        {
                            removedAssetsReleaser.AddAssetToRemove(addedCharacters[slotIndex].objectItemReference);
                        }

                        if (addedCharacters[slotIndex].objectReference != null)
                        {
                            removedAssetsReleaser.AddAssetToRemove(addedCharacters[slotIndex].objectReference);
                        }
                    }

                    // The view gets the character before its slot is cleared below.
                    view.RemoveCharacterFromStage(addedCharacters[slotIndex], slotIndex);
                    // The slot is set to null rather than removed, so the other slot indices stay
                    // stable. The deletion is already saved, so the input slot and its id are
                    // cleared too and a return does not bring the character back.
                    addedCharacters[slotIndex] = null;
                    storyCharacters.addedCharacters[slotIndex] = null;
                    storyCharacters.storyCharactersIds[slotIndex] = 0;
                },
                onError: () =>
                {
                    view.ShowRemoveCharacterError();
                }
            );
        }

        private void CleanStage()
        {
            var stageBeingEditedIndex = storyEdition.stageBeingEditedIndex;

            // Characters are only hidden, not removed, while each element's asset is queued for
            // release on the next WriteChanges and the element taken off the stage.
            view.HideAllCharacters();

            if (addedElementsForStage != null)
            {
                for (var i = 0; i < addedElementsForStage.Count; i++)
                {
                    removedAssetsReleaser.AddAssetToRemove(addedElementsForStage[i].ContentReference);
                    view.RemoveObjectFromStage(addedElementsForStage[i]);
                }

                // This screen's copy is cleared in place, and it is the list later written out for
                // this stage.
                addedElementsForStage.Clear();
            }
        }

        /// <summary>
        /// Every exit that keeps the session's edits goes through here. The positions, slot index
        /// and sheet flags are handed on to the next screen through the outputs.
        /// </summary>
        private void WriteChanges(
            float characterSpawnPositionX = 0,
            float elementSpawnPositionX = 0,
            int nextCharacterSlotIndex = -1,
            bool isSingleSheet = false,
            bool preserveSheetsOnReturn = false
        )
        {
            // The view first records the current transformations for this stage, before any output
            // is written.
            view.SaveAssetsTransformations(storyEdition.stageBeingEditedIndex);
            // Assets queued by character removal and clean-up are released here, just before the
            // data leaves this screen.
            removedAssetsReleaser.ReleaseRemovedAssets();
            WriteStoryEditionOutput(storyEdition.stageBeingEditedIndex);
            // The outputs are written in a fixed order. Each writer reads the current stage index
            // from storyEdition, which this presenter does not change.
            WriteStoryCharactersOutput(nextCharacterSlotIndex, characterSpawnPositionX, isSingleSheet, preserveSheetsOnReturn);
            WriteStageScenariosOutput();
            WriteStageElementsOutput(elementSpawnPositionX);
            WriteStoryTextOutput();
        }

        /// <summary>
        /// Every field is copied from the input except the stage index. WriteChanges keeps the
        /// current index, and OnConfirmReturn passes the next one.
        /// </summary>
        private void WriteStoryEditionOutput(int newCurrentStageIndex)
        {
            StoryEditionOutput = new StoryEdition
            {
                storyId = storyEdition.storyId,
                linkedActivityId = storyEdition.linkedActivityId,
                stageBeingEditedIndex = newCurrentStageIndex,
                lastCompletedStageIndex = storyEdition.lastCompletedStageIndex,
                isNewStory = storyEdition.isNewStory,
                stagesIds = storyEdition.stagesIds,
                stageImagesIds = storyEdition.stageImagesIds
            };
        }

        /// <summary>
        /// The clones, including any null slots from removals, become the output characters, while
        /// the id arrays are passed on as they are.
        /// </summary>
        private void WriteStoryCharactersOutput(int nextSlotIndex = -1, float positionX = 0, bool isSingleSheet = false, bool preserveSheetsOnReturn = false)
        {
            StoryCharactersOutput = new StoryCharacters
            {
                addedCharacters = addedCharacters,
                nextSlotToAddIndex = nextSlotIndex,
                isEditingSingleSheet = isSingleSheet,
                shouldPreserveSheetsOnReturn = preserveSheetsOnReturn,
                nextCharacterPositionX = positionX,
                storyCharactersIds = storyCharacters.storyCharactersIds,
                phaseCharactersIdsPerStage = storyCharacters.phaseCharactersIdsPerStage
            };
        }

        /// <summary>
        /// No copy is made: newElementsPerStage is the input's own per-stage collection. This
        /// stage's entry is replaced by the presenter's list, so stageElements shows the change
        /// too.
        /// </summary>
        private void WriteStageElementsOutput(float positionX = 0)
        {
            var newElementsPerStage = stageElements.elementsPerStage;
            newElementsPerStage[storyEdition.stageBeingEditedIndex] = addedElementsForStage;

            StageElementsOutput = new StageElements
            {
                elementsPerStage = newElementsPerStage,
                nextElementPositionX = positionX
            };
        }

        /// <summary>
        /// The output reuses the input's scenario, screenshot and camera arrays. The two writes
        /// below therefore also change the arrays held by stageScenarios.
        /// </summary>
        private void WriteStageScenariosOutput()
        {
            var stageBeingEditedIndex = storyEdition.stageBeingEditedIndex;

            StageScenariosOutput = new StageScenarios
            {
                scenariosPerStage = stageScenarios.scenariosPerStage,
                stageScreenshotsPerStage = stageScenarios.stageScreenshotsPerStage,
                cameraPositionsPerStage = stageScenarios.cameraPositionsPerStage
            };

            // The screenshot and camera position are taken when the write happens, so they show
            // the stage after any clean-up or removal.
            StageScenariosOutput.stageScreenshotsPerStage[stageBeingEditedIndex] = view.CaptureStage();
            StageScenariosOutput.cameraPositionsPerStage[stageBeingEditedIndex] = view.GetCameraPosition();
        }

        /// <summary>
        /// The input's textsPerStage is reused here as well, and only this stage's entry is
        /// replaced with the latest typed text.
        /// </summary>
        private void WriteStoryTextOutput()
        {
            var stageBeingEditedIndex = storyEdition.stageBeingEditedIndex;

            var newTextsPerStage = storyText.textsPerStage;
            newTextsPerStage[stageBeingEditedIndex] = storyInputForStage;

            StoryTextOutput = new StoryText
            {
                textsPerStage = newTextsPerStage
            };
        }

        /// <summary>
        /// Like most handlers below, this one saves the session into the outputs and then ends the
        /// screen with a message that tells the caller where to go next.
        /// </summary>
        private void OnSelectHelp()
        {
            WriteChanges();
            view.Finalize(ImmersiveStageEndMessage.SelectedShowHelp);
        }

        private void OnSelectChangeScenario()
        {
            WriteChanges();
            view.Finalize(ImmersiveStageEndMessage.SelectedChangeScenario);
        }

        private void OnSelectAddMusic()
        {
            WriteChanges();
            view.Finalize(ImmersiveStageEndMessage.SelectedAddMusic);
        }

        /// <summary>
        /// Only the element spawn position is passed. The character fields keep their defaults of
        /// slot -1 and position 0.
        /// </summary>
        private void OnSelectAddElement(float spawnPositionX)
        {
            WriteChanges(elementSpawnPositionX: spawnPositionX);
            view.Finalize(ImmersiveStageEndMessage.SelectedAddElement);
        }

        /// <summary>
        /// This only opens a popup and does not leave the screen, so nothing is written.
        /// </summary>
        private void OnSelectOpenCharacters()
        {
            view.ShowCharactersPopup();
        }

        private void OnSelectAddCharacter(int slotIndex, float spawnPositionX)
        {
            // The arguments are positional. The character spawns at spawnPositionX, the element
            // position is 0, the target is slotIndex, and isSingleSheet is true.
            WriteChanges(spawnPositionX, 0, slotIndex, true);
            view.Finalize(ImmersiveStageEndMessage.SelectedAddCharacter);
        }

        private void OnSelectCharacterFace(int slotIndex)
        {
            // This reads the cloned addedCharacters that the stage was loaded with.
            var character = addedCharacters[slotIndex];
            view.FocusOnCharacter(character, true);
        }

        private void OnSelectEditCharacter(int slotIndex)
        {
            // The character slot is set but isSingleSheet is left false, which sets this apart
            // from adding a character.
            WriteChanges(nextCharacterSlotIndex: slotIndex);
            view.Finalize(ImmersiveStageEndMessage.SelectedEditCharacter);
        }

        /// <summary>
        /// RemoveCharacter runs only from the confirmation callback, so the saved deletion happens
        /// only after the user agrees.
        /// </summary>
        private void OnSelectRemoveCharacter(int slotIndex)
        {
            view.ShowCharacterRemovalConfirmation(
                () =>
                {
                    RemoveCharacter(slotIndex);
                }
            );
        }

        private void OnToggleCharacterVisibility(int slotIndex, bool isOn)
        {
            // Visibility is set on the clone shown on stage.
            view.SetCharacterVisible(addedCharacters[slotIndex], isOn);
        }

        private void OnSelectChangeExpression(int slotIndex)
        {
            view.FocusOnCharacter(addedCharacters[slotIndex], false);
        }

        /// <summary>
        /// The index is cast to CharacterExpression without a check. The expression is stored only
        /// for the current stage, on the clone.
        /// </summary>
        private void OnSelectExpression(int slotIndex, int expressionIndex)
        {
            var character = addedCharacters[slotIndex];
            var newExpression = (CharacterExpression)expressionIndex;
            var stageBeingEditedIndex = storyEdition.stageBeingEditedIndex;

            character.Expressions[stageBeingEditedIndex] = newExpression;

            view.SetCharacterExpression(character, newExpression);
        }

        /// <summary>
        /// CleanStage is passed as the callback, so nothing is hidden or queued unless the user
        /// confirms.
        /// </summary>
        private void OnSelectCleanStage()
        {
            view.ShowStageCleanUpConfirmation(CleanStage);
        }

        private void OnSelectShowCharactersSheets()
        {
            // This is the only exit that asks for the character sheets to be kept when the user
            // comes back.
            WriteChanges(preserveSheetsOnReturn: true);
            view.Finalize(ImmersiveStageEndMessage.SelectedShowCharactersSheets);
        }

        private void OnSelectShowActivity()
        {
            WriteChanges();
            view.Finalize(ImmersiveStageEndMessage.SelectedShowActivity);
        }

        private void OnSelectShowAchievements()
        {
            WriteChanges();
            view.Finalize(ImmersiveStageEndMessage.SelectedShowAchievements);
        }
        
        /// <summary>
        /// The text is stored before any check. Null and empty both disable finishing, while any
        /// other text, including whitespace, enables it.
        /// </summary>
        private void OnStoryTextInput(string text)
        {
            storyInputForStage = text;

            if (string.IsNullOrEmpty(text) == true)
            {
                view.DisableFinishButton();
                view.DisableStoryFinish();
            }
            else
            {
                view.EnableFinishButton();
                view.EnableStoryFinish();
            }
        }

        /// <summary>
        /// The achievement index is mapped to an objective id and saved for this story. No success
        /// callback is passed, so only a failure reaches the view.
        /// </summary>
        private void OnUnlockLocalAchievement(int index)
        {
            var objectiveId = DatabaseTranslationManager.Instance.GetStoryObjectiveId(index);

            storySaver.SaveStoryObjective(storyEdition.storyId, objectiveId, null, () =>
            {
                view.ShowLocalAchievementError();
            });
        }

        /// <summary>
        /// Finishing saves the session like the other exits but ends with Completed.
        /// </summary>
        private void OnFinishEditing()
        {
            WriteChanges();
            view.Finalize(ImmersiveStageEndMessage.Completed);
        }

        /// <summary>
        /// Leaving by return needs a confirmation, because OnConfirmReturn drops the session's
        /// edits.
        /// </summary>
        private void OnReturn()
        {
            view.ShowLoseChangesConfirmation(OnConfirmReturn);
        }

        private void OnConfirmReturn()
        {
            // The next stage index is the stage after the last completed one, capped at 2. For
            // example, a last index of -1 gives 0, 1 gives 2, and 2 stays at 2.
            var nextStageIndex = Math.Min(storyEdition.lastCompletedStageIndex + 1, 2);

            // Return discards this session's edits by handing back the input objects unchanged,
            // except that addedCharacters here is the original array, not the clones edited in
            // this presenter; a removal, already saved, is cleared from it as well.
            StoryCharactersOutput = storyCharacters;
            StageScenariosOutput = stageScenarios;
            StageElementsOutput = stageElements;
            StoryTextOutput = storyText;

            WriteStoryEditionOutput(nextStageIndex);

            // Slots may be null after a removal, so only present characters have their
            // transformations for the edited stage reset; a stage saved before keeps its saved
            // ones.
            for (var i = 0; i < StoryCharactersOutput.addedCharacters.Length; ++i)
            {
                // The reset happens only when the edited stage has never been completed. For
                // example, editing stage 1 with a last completed index of 0 resets it, while
                // editing stage 0 with the same index does not.
                if (StoryCharactersOutput.addedCharacters[i] != null && storyEdition.stageBeingEditedIndex > storyEdition.lastCompletedStageIndex)
                {
                    StoryCharactersOutput.addedCharacters[i].ResetTransformationsForStage(storyEdition.stageBeingEditedIndex);
                }
            }

            // WriteChanges is not called on this path, so queued assets are not released and no
            // screenshot or camera position is taken.
            view.Finalize(ImmersiveStageEndMessage.Returned);
        }
    }
}
