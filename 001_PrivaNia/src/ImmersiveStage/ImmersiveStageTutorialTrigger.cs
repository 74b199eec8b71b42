/*
 * Drives the opening of an immersive stage: a big notification with the edited stage's start text
 * and narration, followed on the first story's first stage by a chain of named tutorials. Awake
 * pauses notifications, sets the start text and decides two flags: whether this is the first
 * stage, and whether tutorials apply. Start wires the listeners and shows the big notification
 * only while its state asset is not yet completed. Dismissing the notification either continues
 * the tutorial chain through the view or resumes notifications. Finishing "Tutorial Mi Historia"
 * starts "Tutorial General", and finishing that tutorial resumes notifications. OnDestroy removes
 * the listeners, stops narration and clears notifications.
 */
using UnityEngine.UI;
using PrivaNia.ImmersiveStage.Tutorial;
using PrivaNia.Presentation;
using TMPro;
using PrivaNia.Audio;
using PrivaNia.Common;

namespace PrivaNia.ImmersiveStage
{
    public class ImmersiveStageTutorialTrigger : UnityEngine.MonoBehaviour
    {
        [UnityEngine.SerializeField]
        private TutorialControls tutorialControls;
        [UnityEngine.SerializeField]
        private TutorialStateData bigNotificationState;
        [UnityEngine.SerializeField]
        private ImmersiveStageView view;
        [UnityEngine.SerializeField]
        private Button bigNotificationDismissButton;
        [UnityEngine.SerializeField]
        private TMP_Text bitNotificationText;

        [UnityEngine.Header("Input Data")]
        [UnityEngine.SerializeField]
        private StoryEditionData storyEditionData;
        [UnityEngine.SerializeField]
        private UserData userData;
        [UnityEngine.SerializeField]
        private HelpData[] stageStartTexts;

        /// <summary>
        /// Only a stage index above 0 clears this flag, so missing story edition data counts as the
        /// first stage.
        /// </summary>
        private bool firstStage = true;
        /// <summary>
        /// Cleared only when user data exists and is not the first story, so missing user data
        /// keeps tutorials on.
        /// </summary>
        private bool shouldShowTutorials = true;

        private void Awake()
        {
            // Notifications stay paused until a resume path runs: the big notification was already
            // done, a dismissal outside the tutorial chain, or the General tutorial finishing.
            NotificationManager.instance.PauseNotifications();
            if (storyEditionData != null && storyEditionData.data != null)
            {
                // The edited stage index picks the entry directly, so stageStartTexts needs one
                // entry per stage; for example, index 2 reads the third entry.
                bitNotificationText.SetText(stageStartTexts[storyEditionData.data.stageBeingEditedIndex].text);

                if (storyEditionData.data.stageBeingEditedIndex > 0)
                {
                    firstStage = false;
                }
            }
            
            if (userData != null && userData.data != null && !userData.data.isFirstStory)
            {
                shouldShowTutorials = false;
            }
        }

        private void Start()
        {
            if (shouldShowTutorials)
            {
                // OnDestroy unsubscribes under the same flag, so shouldShowTutorials must not
                // change after Awake or the pairing breaks.
                tutorialControls.OnFinishTutorial += OnFinishTutorial;
            }
            bigNotificationDismissButton.onClick.AddListener(OnDismissBigNotification);

            // The view-triggered tutorials are hooked up only on the first stage of a first story.
            if (firstStage && shouldShowTutorials)
            {
                AddViewListeners();
            }

            // Completed is set to true the moment the notification is shown, so while the asset
            // stays loaded, later calls to Start skip straight to resuming notifications.
            if (bigNotificationState.Completed)
            {
                HideBigNotification();
                NotificationManager.instance.ResumeNotifications();
            }
            else
            {
                // The stage's narration needs the same story edition data that Awake checks.
                if (storyEditionData != null && storyEditionData.data != null)
                {
                    // The narration comes from the same indexed entry as the text set in Awake.
                    AudioSourceSFX.Instance.PlaySFXLocutionQueue(stageStartTexts[storyEditionData.data.stageBeingEditedIndex].audio);
                }
                ShowBigNotification();
                bigNotificationState.Completed = true;
            }
        }

        private void OnDestroy()
        {
            if (shouldShowTutorials)
            {
                tutorialControls.OnFinishTutorial -= OnFinishTutorial;
            }
            bigNotificationDismissButton.onClick.RemoveListener(OnDismissBigNotification);

            if (firstStage && shouldShowTutorials)
            {
                RemoveViewListeners();
            }

            // Stops queued narration and drops pending notifications, so neither carries on past
            // this stage.
            AudioSourceSFX.Instance.ForceStopSFXLocutionQueue();
            NotificationManager.instance.RemoveAllNotifications();
        }

        private void AddViewListeners()
        {
            view.OnLeftMenuToggled += ShowTutorialEdit;
            view.OnRightMenuToggled += ShowTutorialMyStory;
            view.OnOpenCharactersSelected += ShowTutorialEditCharacters;
            view.SpriteSelector.OnCharacterSelected += ShowTutorialCharacter;
        }

        private void RemoveViewListeners()
        {
            view.OnLeftMenuToggled -= ShowTutorialEdit;
            view.OnRightMenuToggled -= ShowTutorialMyStory;
            view.OnOpenCharactersSelected -= ShowTutorialEditCharacters;
            view.SpriteSelector.OnCharacterSelected -= ShowTutorialCharacter;
        }

        private void ShowBigNotification()
        {
            bigNotificationDismissButton.gameObject.SetActive(true);
        }

        private void HideBigNotification()
        {
            bigNotificationDismissButton.gameObject.SetActive(false);
        }

        private void OnDismissBigNotification()
        {
            HideBigNotification();
            // Only the first stage with tutorials defers resuming notifications; in that case the
            // view's right menu and story popup carry the tutorial chain on.
            if (firstStage)
            {
                if (shouldShowTutorials)
                {
                    view.ShowRightMenuAndStoryPopup();
                }
                else
                {
                    NotificationManager.instance.ResumeNotifications();
                }
            }
            else
            {
                NotificationManager.instance.ResumeNotifications();
            }
        }

        private void OnFinishTutorial(string tutorialName)
        {
            // Names must match each Tutorial's tutorialName exactly; the tutorial that just
            // finished is already cleared in TutorialControls, so ShowTutorialGeneral can start
            // the next one right away. Names not listed here are ignored.
            if (tutorialName == "Tutorial Mi Historia")
            {
                view.CloseRightMenuAndStoryPopup();
                ShowTutorialGeneral();
            }
            else if (tutorialName == "Tutorial General")
            {
                NotificationManager.instance.ResumeNotifications();
            }
        }

        private void ShowTutorialGeneral()
        {
            tutorialControls.ActivateTutorial("Tutorial General");
        }

        private void ShowTutorialEdit(bool isOn)
        {
            // Closing the menu (isOn false) does nothing; ActivateTutorial also ignores the call
            // if another tutorial is running or this one is completed.
            if (isOn)
            {
                tutorialControls.ActivateTutorial("Tutorial Editar");
            }
        }

        private void ShowTutorialEditCharacters()
        {
            tutorialControls.ActivateTutorial("Tutorial Editar Personaje");
        }

        private void ShowTutorialMyStory(bool isOn)
        {
            if (isOn)
            {
                tutorialControls.ActivateTutorial("Tutorial Mi Historia");
            }
        }
        private void ShowTutorialCharacter()
        {
            tutorialControls.ActivateTutorial("Tutorial Personaje");
        }
    }
}
