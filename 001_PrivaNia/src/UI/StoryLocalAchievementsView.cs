/*
 * Fills story achievement stars from saved status data at start by spreading the flat list of
 * unlocked flags over the step views.
 */
using UnityEngine;
using PrivaNia.Presentation;

namespace PrivaNia.UI
{
    public class StoryLocalAchievementsView : MonoBehaviour
    {
		[Header("Parts")]
		[SerializeField]
		private StepLocalAchievementsView[] storyStructXsViews;

		[Header("Input Data")]
		[SerializeField]
        private LocalAchievementsStatusData localAchievementsStatusData;

		private void Start()
		{
			
			if (localAchievementsStatusData == null ||
				localAchievementsStatusData.data == null ||
				localAchievementsStatusData.data.unlocked == null)
			{
				Debug.LogWarning("No local achievements status data set", this.gameObject);
				return;
			}
			
			for (int i = 0; i < localAchievementsStatusData.data.unlocked.Length; i++)
			{
				// Each flag maps to step i / LocalAchievementsPerStage and star i %
				// LocalAchievementsPerStage; with 3 per stage, flag 7 lands on step 2, star 1.
				ChangeStarStateFromStep(i / StoryData.LocalAchievementsPerStage, i % StoryData.LocalAchievementsPerStage, localAchievementsStatusData.data.unlocked[i]);
			}
		}

		public void ChangeStarStateFromStep(int indexStep, int indexStar, bool fill)
		{
			// Flags beyond the last step view are dropped.
			if (indexStep >= 0 && indexStep < storyStructXsViews.Length)
			{
				storyStructXsViews[indexStep].ToggleStar( indexStar, fill );
			}
		}
	}
}
