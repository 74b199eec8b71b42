/*
 * Reads the story edition data at start and shows how far editing has gone across three step
 * views: earlier steps are completed, the one being edited is in progress and later ones are
 * empty.
 */
using PrivaNia.Presentation;
using UnityEngine;

namespace PrivaNia.UI
{
	public class StoryProgressView : MonoBehaviour
	{
		[SerializeField]
		private StepView[] steps;

		[SerializeField]
		private StoryEditionData storyEditionData;

		private void Start()
		{
			// Without data, the steps keep whatever look they already have.
			if (storyEditionData == null || 
				storyEditionData.data == null)
			{
				return;
			}

			SetCurrentState( GetCurrentProgressState() );
		}

		private StoryProgressState GetCurrentProgressState()
		{
			StoryProgressState state;
			if (!storyEditionData.data.isComplete)
			{
				// A stage index of 0 to 2 selects the matching editing state, and any other value
				// counts as not started. A complete story is Finished whatever its index.
				switch (storyEditionData.data.stageBeingEditedIndex)
				{
					case 0:
						state = StoryProgressState.EditingFirstStage;
						break;
					case 1:
						state = StoryProgressState.EditingSecondStage;
						break;
					case 2:
						state = StoryProgressState.EditingThirdStage;
						break;
					default:
						state = StoryProgressState.NotStarted;
						break;
				}
			}
			else
			{
				state = StoryProgressState.Finished;
			}

			return state;
		}

		public void SetCurrentState( StoryProgressState state )
		{
			// Needs at least three StepView entries; for example, EditingSecondStage gives
			// completed, in progress and none.
			switch (state)
			{
				case StoryProgressState.NotStarted:
					steps[0].StepStage = StepStage.NONE;
					steps[1].StepStage = StepStage.NONE;
					steps[2].StepStage = StepStage.NONE;
					break;
				case StoryProgressState.EditingFirstStage:
					steps[0].StepStage = StepStage.INPROGRESS;
					steps[1].StepStage = StepStage.NONE;
					steps[2].StepStage = StepStage.NONE;
					break;
				case StoryProgressState.EditingSecondStage:
					steps[0].StepStage = StepStage.COMPLETED;
					steps[1].StepStage = StepStage.INPROGRESS;
					steps[2].StepStage = StepStage.NONE;
					break;
				case StoryProgressState.EditingThirdStage:
					steps[0].StepStage = StepStage.COMPLETED;
					steps[1].StepStage = StepStage.COMPLETED;
					steps[2].StepStage = StepStage.INPROGRESS;
					break;
				case StoryProgressState.Finished:
					steps[0].StepStage = StepStage.COMPLETED;
					steps[1].StepStage = StepStage.COMPLETED;
					steps[2].StepStage = StepStage.COMPLETED;
					break;
			}
		}
	}
}
