/*
 * Test harness linking a slider and star toggles to the story progress and local achievement
 * views. Start subscribes to the slider, applies the initial stage 0, and subscribes each toggle.
 * Any toggle change pushes the on or off state of every toggle, for the current stage, to the
 * achievements view.
 */
using PrivaNia.UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

namespace PrivaNia.Tests
{
    public class StoryContainerXSViewTest : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI stageLabel;
        [SerializeField]
        private Slider stageSlider;
        [SerializeField]
        private StoryProgressView storyStepsContainerXsView;
        [SerializeField]
        private StoryLocalAchievementsView storyLocalAchievementsContainerXsView;
        [SerializeField]
        private List<Toggle> starToggles = new List<Toggle>();

        private int stage;

        private void Start()
        {
            stageSlider.onValueChanged.AddListener(ChangeStage);
            // Applies stage 0 at once, because the slider event fires only when its value changes.
            ChangeStage(stage);
            
            starToggles.ForEach((item) => item.onValueChanged.AddListener(ActivateStars));
        }

        
        /// <summary>
        /// Truncates the slider value and casts it to StoryProgressState; example: 2.0 gives stage
        /// 2 and the label "Etapa *2*".
        /// </summary>
        private void ChangeStage(float value)
        {
            stage = (int)value;
            stageLabel.text = $"Etapa *{stage}*";
            storyStepsContainerXsView.SetCurrentState((StoryProgressState)stage);
        }

        /// <summary>
        /// Ignores the changed value and sends every toggle's state again, using each toggle's
        /// sibling index as its star index.
        /// </summary>
        private void ActivateStars(bool value)
        {
            starToggles.ForEach
            (
                item => storyLocalAchievementsContainerXsView.ChangeStarStateFromStep
                (
                    stage, 
                    item.transform.GetSiblingIndex(), 
                    item.isOn
                )
            );
        }
    }
}
