/*
 * Wires one details button per story stage and shows a shared popup with a stage's title, text and
 * preview. Initialize must run first: it stores and hides the popup and enables only the stages up
 * to the last completed one. Clicks on those stages raise OnStageDetailsSelected, and a listener
 * can respond by calling ShowStageDetails.
 */
using UnityEngine;
using UnityEngine.UI;
using Fentetor.MouseCursor;
using UnityEngine.Events;
using System;

namespace PrivaNia.UI
{
    public class StorySummaryPopupsController : MonoBehaviour
	{
		[Header("UI References")]

		[SerializeField]
		private Button[] stageDetailsButtons = new Button[StoryData.StagesCount];
		[SerializeField]
		private MouseCursorChanger[] mouseCursorChanger = new MouseCursorChanger[StoryData.StagesCount];

		private StageDetailsPopUp storyDetailsPopUp;

		public event Action<int> OnStageDetailsSelected;

		private void OnDestroy()
		{
			for (int i = 0; i < stageDetailsButtons.Length; i++)
			{
				stageDetailsButtons[i].onClick.RemoveAllListeners();
			}
		}

		public void Initialize(StageDetailsPopUp storyDetailsPopUp, int lastCompletedStageIndex)
		{
			this.storyDetailsPopUp = storyDetailsPopUp;

			storyDetailsPopUp.gameObject.SetActive( false );

			for (int i = 0; i < StoryData.StagesCount; i++)
			{
				// With lastCompletedStageIndex 1, stages 0 and 1 are clickable, and with -1 none
				// are. Disabled buttons also lose their cursor change.
				bool isButtonEnabled = (i <= lastCompletedStageIndex);

				stageDetailsButtons[i].enabled = isButtonEnabled;
				mouseCursorChanger[i].enabled = isButtonEnabled;
				if (isButtonEnabled)
				{
					// Copied on each iteration so that each handler keeps its own stage instead of
					// the shared loop variable.
					int stageIndex = i;
					stageDetailsButtons[i].onClick.AddListener( new UnityAction(() => 
					{
						OnStageDetailsSelected?.Invoke( stageIndex );
					}));
				}
			}
		}

		public void ShowStageDetails(string title, string story, Sprite preview)
		{
			if (!storyDetailsPopUp)
			{
				Debug.LogWarning( "The controller was not yet initialized." );
				return;
			}

			storyDetailsPopUp.SetTitle( title );
			storyDetailsPopUp.SetStoryText( story );
			storyDetailsPopUp.SetStoryPreview( preview );
			storyDetailsPopUp.gameObject.SetActive(true);
		}
	}
}
