/*
 * Runs the stage summary screen: it shows the edited stage's characters, screenshot and text, and
 * saves that stage when continuing is confirmed. Saving builds a phase request and creates or
 * updates the phase, then its thumbnail image. It then reloads the phase to learn the ids given to
 * its characters and publishes a new StoryEdition pointing to the next stage, plus a
 * StoryCharacters with the mapped ids. A failed storage call shows a save error without finishing
 * the screen, while return and help finish it with the input edition as output.
 */
using System;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;
using PrivaNia.Common;
using PrivaNia.DataHandling;
using PrivaNia.UI;

namespace PrivaNia.Presentation
{
    public class StageSummaryPresenter : Presenter<StageSummaryView>
    {
        public StoryEdition StoryEditionOutput { get; private set; }
        public StoryCharacters StoryCharactersOutput { get; private set; }

        private readonly IStorySaver storySaver;
        private readonly IStoryLoader storyLoader;
        private readonly StoryEdition storyEdition;
        private readonly StoryCharacters storyCharacters;
        private readonly StageScenarios stageScenarios;
        private readonly StageElements stageElements;
        private readonly StagesMusic stagesMusic;
        private readonly StoryText storyText;

        public StageSummaryPresenter(StageSummaryView view, StoryEdition storyEdition, StoryCharacters storyCharacters,
        StageScenarios stageScenarios, StageElements stageElements, StagesMusic stagesMusic, StoryText storyText) : base(view)
        {
            // The saver and loader come from a platform factory, and every storage call goes
            // through these two.
            this.storySaver = DataSavingUtility.CreateStorySaverForPlatform();
            this.storyLoader = DataSavingUtility.CreateStoryLoaderForPlatform();
            this.storyEdition = storyEdition;
            this.storyCharacters = storyCharacters;
            this.stageScenarios = stageScenarios;
            this.stageElements = stageElements;
            this.stagesMusic = stagesMusic;
            this.storyText = storyText;

            // Stays -1 when there is no edition. Each load below indexes per-stage arrays with
            // this value.
            int currentStageIndex = -1;
            if(storyEdition != null)
            {
                currentStageIndex = storyEdition.stageBeingEditedIndex;
            }

            if (storyCharacters != null)
            {
                view.LoadCharacters(storyCharacters.addedCharacters, currentStageIndex);
            }

            if (stageScenarios != null)
            {
                view.LoadStagePreview(stageScenarios.stageScreenshotsPerStage[currentStageIndex]);
            }

            if (storyText != null)
            {
                view.LoadStoryText(storyText.textsPerStage[currentStageIndex]);
            }
            
            SetInitialScreen();
        }

        protected override void AddViewListeners()
        {
            view.OnContinued += OnContinue;
            view.OnReturned += OnReturn;
            view.OnHelpSelected += OnSelectHelp;
        }

        protected override void RemoveViewListeners()
        {
            view.OnContinued -= OnContinue;
            view.OnReturned -= OnReturn;
            view.OnHelpSelected -= OnSelectHelp;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(StageSummaryScreen.StageSummary);
        }

        private void OnContinue()
        {
            // ConfirmContinue is handed to the view as the confirmation's accept action, so saving
            // waits for that acceptance.
            view.ShowContinueConfirmation(ConfirmContinue);
        }
        
        /// <summary>
        /// Stages are indexed 0 to 2. With last completed 0 and editing 1: new last completed is 1,
        /// next stage is 2, the message is ContinuedToNextStage, and the stage is newly saved since
        /// 0 &lt; 1. With last completed 2 and editing 1: new last completed stays 2, next is
        /// min(3, 2) = 2, the message is ContinuedToFinish, and the stored stage is updated.
        /// </summary>
        private void ConfirmContinue()
        {
            int currentStageIndex = storyEdition.stageBeingEditedIndex;
            int lastStageIndex = 2;
            int lastCompletedStageIndex = storyEdition.lastCompletedStageIndex;
            int newLastCompletedStageIndex = Math.Max(lastCompletedStageIndex, storyEdition.stageBeingEditedIndex);
            int nextStageIndex = Math.Min(newLastCompletedStageIndex + 1, lastStageIndex);

            StageSummaryEndMessage endMessage = newLastCompletedStageIndex != lastStageIndex ?
                StageSummaryEndMessage.ContinuedToNextStage :
                StageSummaryEndMessage.ContinuedToFinish;

            bool completed = endMessage == StageSummaryEndMessage.ContinuedToFinish;

            // A stage counts as already stored when it is at or below the last completed index, or
            // when every stage is completed. In that case its stored phase and image are updated
            // instead of new ones being created.
            bool isEditingPreviousStage = lastCompletedStageIndex >= currentStageIndex || lastCompletedStageIndex == lastStageIndex;

            SaveStageData(currentStageIndex, isEditingPreviousStage, (phase, phaseImage) =>
            {
                UpdateSavedStageData(currentStageIndex, phase, phaseImage, (stagesIds, stageImagesIds, phaseCharactersIds) =>
                {
                    // phaseCharactersIds is the same array that UpdateSavedStageData read from
                    // this field, so this assignment puts back the array its loop already filled.
                    int[][] phaseCharactersIdsPerStage = storyCharacters.phaseCharactersIdsPerStage;
                    phaseCharactersIdsPerStage[currentStageIndex] = phaseCharactersIds;
                    
                    // Only the stage pointers, the completion flag and the stored ids change. The
                    // identity fields are copied from the input edition.
                    StoryEditionOutput = new StoryEdition
                    {
                        storyId = storyEdition.storyId,
                        linkedActivityId = storyEdition.linkedActivityId,
                        stageBeingEditedIndex = nextStageIndex,
                        lastCompletedStageIndex = newLastCompletedStageIndex,
                        isNewStory = storyEdition.isNewStory,
                        isComplete = completed,
                        stagesIds = stagesIds, stageImagesIds = stageImagesIds
                    };
                    StoryCharactersOutput = new StoryCharacters
                    {
                        addedCharacters = storyCharacters.addedCharacters,
                        storyCharactersIds = storyCharacters.storyCharactersIds,
                        phaseCharactersIdsPerStage = phaseCharactersIdsPerStage
                    };
                    view.Finalize(endMessage);
                });
            });
        }

        /// <summary>
        /// Gathers the stage's characters, scenario, elements, music, text and camera X into one
        /// phase request. Camera X is 0 when no camera position is stored. It then encodes the
        /// stage screenshot and chooses create or update; the update path reads the stored ids at
        /// this stage's index from the edition.
        /// </summary>
        private void SaveStageData(int currentStageIndex, bool isEditingPreviousStage, Action<Phase, PhaseImage> callback)
        {
            CharacterData[] addedCharacters = storyCharacters.addedCharacters;
            StageScenario addedScenario = stageScenarios.scenariosPerStage[currentStageIndex];
            System.Collections.Generic.List<StageElement> addedElements = stageElements.elementsPerStage[currentStageIndex];
            StageMusic addedMusic = stagesMusic.musicPerStage[currentStageIndex];
            int[] storyCharactersIds = storyCharacters.storyCharactersIds;
            int[] phaseCharactersIds = storyCharacters.phaseCharactersIdsPerStage[currentStageIndex];
            string text = storyText.textsPerStage[currentStageIndex];
            float cameraPositionX = stageScenarios.cameraPositionsPerStage[currentStageIndex].HasValue ? stageScenarios.cameraPositionsPerStage[currentStageIndex].Value.x : 0f;
            int storyId = storyEdition.storyId;

            PhaseRequest phaseRequest = SingletonMonoBehaviour<DatabaseTranslationManager>.Instance.GetPhaseRequest(addedCharacters, addedScenario, addedElements, addedMusic, storyCharactersIds, phaseCharactersIds, storyId, currentStageIndex, text, cameraPositionX);
            byte[] phaseThumbnail = stageScenarios.GetEncodedStageScreenshot(currentStageIndex, storyEdition.storyId, out string fileName);

            if (!isEditingPreviousStage)
            {
                SaveStage(phaseRequest, phaseThumbnail, fileName, callback);
                return;
            }

            int currentlyStoredStageId = storyEdition.stagesIds[currentStageIndex];
            int currentlyStoredImageId = storyEdition.stageImagesIds[currentStageIndex];
            UpdateStage(currentlyStoredStageId, currentlyStoredImageId, phaseRequest, phaseThumbnail, fileName, callback);
        }

        /// <summary>
        /// The phase is saved before the image because the image call needs the new phase id. The
        /// callback receives both saved records. A failure at either step ends with the error
        /// prompt and no callback.
        /// </summary>
        private void SaveStage(PhaseRequest phaseRequest, byte[] phaseThumbnail, string fileName, Action<Phase, PhaseImage> callback)
        {
            view.ShowLoading();

            storySaver.SavePhase(phaseRequest, (savedPhase) =>
            {
                storySaver.SavePhaseImage(phaseRequest.story_id, savedPhase.id, phaseThumbnail, fileName, (savedPhaseImage) =>
                {
                    view.HideLoading();
                    callback?.Invoke(savedPhase, savedPhaseImage);
                },
                () =>
                {
                    view.HideLoading();
                    view.ShowStageSaveError();
                });
            },
            () =>
            {
                view.HideLoading();
                view.ShowStageSaveError();
            });
        }

        /// <summary>
        /// Same two-step order as SaveStage, but against the phase and image ids already stored for
        /// the stage.
        /// </summary>
        private void UpdateStage(int phaseId, int phaseImageId, PhaseRequest phaseRequest, byte[] phaseThumbnail, string fileName, Action<Phase, PhaseImage> callback)
        {
            view.ShowLoading();

            storySaver.UpdatePhase(phaseId, phaseRequest, (updatedPhase) =>
            {
                storySaver.UpdatePhaseImage(phaseImageId, phaseRequest.story_id, phaseId, phaseThumbnail, fileName, (updatedPhaseImage) =>
                {
                    view.HideLoading();
                    callback?.Invoke(updatedPhase, updatedPhaseImage);
                },
                () =>
                {
                    view.HideLoading();
                    view.ShowStageSaveError();
                });
            },
            () =>
            {
                view.HideLoading();
                view.ShowStageSaveError();
            });
        }

        /// <summary>
        /// Writes the new phase and image ids into the edition's arrays in place before the reload,
        /// so the arrays hold them even if the reload fails. For each story character index i, the
        /// loaded phase character whose story_character_id matches storyCharactersIds[i] supplies
        /// phaseCharactersIds[i]. Indices with no match keep their old value.
        /// </summary>
        private void UpdateSavedStageData(int currentStageIndex, Phase phase, PhaseImage phaseImage, Action<int[], int[], int[]> callback)
        {
            int[] stagesIds = storyEdition.stagesIds;
            int[] stageImagesIds = storyEdition.stageImagesIds;
            int[] phaseCharactersIds = storyCharacters.phaseCharactersIdsPerStage[currentStageIndex];

            view.ShowLoading();

            stagesIds[currentStageIndex] = phase.id;
            stageImagesIds[currentStageIndex] = phaseImage.id;

            storyLoader.GetPhase(phase.id, (updatedPhase) =>
            {
                view.HideLoading();

                for(int i = 0; i < storyCharacters.storyCharactersIds.Length; i++)
                {
                    int indexOfCharacterInPhase =
                        Array.FindIndex(updatedPhase.characters, (c) => c.story_character_id == storyCharacters.storyCharactersIds[i]);
                    if(indexOfCharacterInPhase != -1)
                    {
                        phaseCharactersIds[i] = updatedPhase.characters[indexOfCharacterInPhase].id;
                    }
                }
                
                callback?.Invoke(stagesIds, stageImagesIds, phaseCharactersIds);
            },
            () =>
            {
                view.HideLoading();
                view.ShowStageSaveError();
            });
        }

        /// <summary>
        /// StoryCharactersOutput stays null here, so the view leaves the characters data asset
        /// untouched.
        /// </summary>
        private void OnReturn()
        {
            StoryEditionOutput = storyEdition;
            view.Finalize(StageSummaryEndMessage.Returned);
        }

        private void OnSelectHelp()
        {
            StoryEditionOutput = storyEdition;
            view.Finalize(StageSummaryEndMessage.SelectedHelp);
        }
    }
}
