/*
 * Builds a row of achievement stars from configured data and keeps their fill in sync with unlock
 * status. Awake labels each star from the achievement list by position, so achievement i always
 * maps to stars[i]. It then fills stars from the status flags and subscribes to unlock
 * notifications. OnDestroy removes that subscription only if Awake made it.
 */
using UnityEngine;
using PrivaNia.Presentation;

namespace PrivaNia.UI
{
    public class LocalAchievementsStarsGroup : MonoBehaviour
    {
        [Header("Parts")]
        [SerializeField] private LocalAchievementStar[] stars;

        [Header("Input Data")]
        [SerializeField] private LocalAchievementsData localAchievementsData;
        [SerializeField] private LocalAchievementsStatusData localAchievementsStatusData;

        /// <summary>
        /// Set only when Awake subscribed to OnUnlocked, so OnDestroy never removes a handler that
        /// was never added.
        /// </summary>
        private bool registered;

        private void Awake()
        {
            // if there aren't local achievements configured, do nothing
            if (localAchievementsData == null) return;

            // Labels are set before any fill, and without achievement data Awake returns early, so
            // no fill or subscription happens at all.
            SetupStarsLabels(localAchievementsData.LocalAchievements);

            // if there's not status configured, but there are stars with labels, just display them empty
            if (localAchievementsStatusData != null && localAchievementsStatusData.data != null)
            {
                SetupStarsFill(localAchievementsStatusData.data);
                localAchievementsStatusData.data.OnUnlocked += FillStar;
                registered = true;
            }
        }

        private void OnDestroy()
        {
            if (localAchievementsStatusData != null && localAchievementsStatusData.data != null)
            {
                if (registered) localAchievementsStatusData.data.OnUnlocked -= FillStar;
            }
        }

        private void SetupStarsLabels(LocalAchievementData[] localAchievements)
        {
            if (localAchievements == null) return;

            for (int i = 0; i < localAchievements.Length; i++)
                stars[i].SetLabel(localAchievements[i].text);
        }

        private void SetupStarsFill(LocalAchievementsStatus localAchievementsStatus)
        {
            // Each unlocked[i] flag drives stars[i]; a null array leaves every star in its current
            // fill state.
            if (localAchievementsStatus.unlocked == null) return;

            for (int i = 0; i < localAchievementsStatus.unlocked.Length; i++)
                ToggleStar(i, localAchievementsStatus.unlocked[i]);
        }

        /// <summary>
        /// Out-of-range indexes are ignored, so for example index 5 with three stars does nothing
        /// instead of throwing.
        /// </summary>
        public void ToggleStar(int index, bool fill)
        {
            if (index < 0 || index >= stars.Length) return;
            
            stars[index].ToggleFill(fill);
        }

        /// <summary>
        /// Used as the OnUnlocked handler: it receives the index of a newly unlocked achievement
        /// and only ever turns the fill on, never off.
        /// </summary>
        public void FillStar(int index)
        {
            if (index < 0 || index >= stars.Length) return;

            stars[index].ToggleFill(true);
        }
    }
}
