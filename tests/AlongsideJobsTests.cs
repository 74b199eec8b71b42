/*
 * Drives a whole app session through scripted commands and checks what it shows on screen, saves
 * in the data folder and plays as audio, for stars, help and hints, tutorials, notifications,
 * volume sliders, sounds, the cursor and the help tabs. NewStoryOnStage and
 * SavedStoryOnSecondStage bring a fresh session to a stage. PassTutorials, or three nextButton
 * clicks, must come next whenever a test needs the stage free of its notice and tutorials.
 * ClickAtOnce acts before views and sounds have settled, so some tests can catch changes made in
 * quick succession. The tests after the divider check the underlying rules, some on bare
 * AchievementManager objects and some on a started session.
 */
using System.IO;
using System.Linq;
using PrivaNia.Achievements;
using PrivaNia.Audio;
using PrivaNia.Communication.Requests;
using PrivaNia.DataHandling;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Video;
using Xunit;

namespace PrivaNia.Tests
{
    /// <summary>Jobs F37–F44: stars, help and hints, tutorials, notifications, volume, sounds, cursor, tabs.</summary>
    public class AlongsideJobsTests : PlayerFixture
    {
        /// <summary>Eighteen words, none of them the scenario's or the character's name.</summary>
        private const string Words = "Había una vez una niña que vivía en una casa muy pequeña junto al río con su abuela";

        /// <summary>A new user's first story: named, one character with its sheet, the forest; its first stage opens.</summary>
        private void NewStoryOnStage()
        {
            // 'El bosque' is the name that NamingTheScenarioCountsOnlyAsAWholeWord looks for, and
            // 'Lobo' is the character's name; the Words text avoids both.
            Player.Start();
            Register("Ana");
            Do("click startButton", "click actionButton", "click startNewStoryButton", "type nameInputField El bosque", "click continueButton",
                "click actionButton", "click storyCharacterElements[0]/characterNotAddedOptionsPanel/addCharacterButton", "click bodyTypeButtons[1]",
                "click saveHumanoidButton", "click continueButton", "click actionButton", "type nameField Lobo", "click continueButton",
                "click selectScenarioButton");
        }

        /// <summary>The stage-start notice dismissed and the two tutorials it leads to gone through.</summary>
        private void PassTutorials() => Do("click bigNotificationDismissButton", "click nextButton", "click nextButton", "click nextButton");

        /// <summary>A story of two stages saved earlier by the app's own saver: My stories → the story → edit its second stage.</summary>
        private void SavedStoryOnSecondStage()
        {
            Player.Start();
            Register("Ana");
            // The story goes through the saver the app picks for its platform, so the story1 entry
            // clicked below exists. SavePhase runs inside SaveStory's callback because the phases
            // need the new story's id.
            IStorySaver saver = DataSavingUtility.CreateStorySaverForPlatform();
            saver.SaveStory("Cuento", -1, story =>
            {
                // Two phases with order 0 and 1 give the story its two stages, and
                // stageEditButtons[1] below opens the second one.
                for (int i = 0; i < 2; i++) saver.SavePhase(new PhaseRequest { story_id = story.id, stage_id = 1, music_asset_id = 1, order = i, text = "Texto" }, null, null);
            }, null);
            // The trailing bigNotificationDismissButton already clears the stage notice. Callers
            // then need only the three nextButton clicks of the tutorials, as
            // AMinuteIdleOnTheSecondStageGivesItsOwnHintThatJoinsItsTab does.
            Do("click startButton", "click actionButton", "click backButton", "click story1/storyPreviewPanel/editButton", "click stageEditButtons[1]",
                "click bigNotificationDismissButton");
        }

        /// <summary>A click followed by a third of a second, not the second or more that a typed command settles for.</summary>
        private void ClickAtOnce(string path)
        {
            Player.Click(Player.Find(path));
            Player.RunFrames(10);
        }

        /// <summary>
        /// Reads an exposed mixer parameter, in decibels, from the mixer asset that the session's
        /// builder holds under audioMixer. The session is passed in because
        /// VolumeSlidersSetTheMixerConfirmSavesAndCancelRestores reads from a second session after
        /// the first is disposed.
        /// </summary>
        private static float Db(PrivaNia.Player.PlayerSession session, string parameter)
        {
            ((AudioMixer)session.Builder.Asset("audioMixer", typeof(AudioMixer))).GetFloat(parameter, out float value);
            return value;
        }

        [Fact]
        public void AStarEarnedOnTheStageIsNotifiedSavedAndShownOnTheAchievementsViewAndTheStage()
        {
            NewStoryOnStage();
            PassTutorials();
            // Words has 18 words, more than the 15 the objective asks for, and none of them names
            // the scenario. So stars[0] fills below and stars[1] does not.
            Do("toggle rightButton", "type storyInputFields[0] " + Words);
            Assert.Contains("\"¡Ganaste una estrella!\"", Shown);
            Assert.Contains("\"Objetivo cumplido: <b>escribe más de 15 palabras</b>\"", Shown);
            // Single fails the test unless exactly one story_objective.json exists anywhere under
            // the data folder; the objective just met is saved there with id 0.
            string objective = Directory.GetFiles(DataFolder, "story_objective.json", SearchOption.AllDirectories).Single();
            Assert.Contains("\"objective_id\": 0,", File.ReadAllText(objective));

            Do("click achievementsButton");
            Assert.True(IsShown("AchievementsView/stars/stars[0]/fillImage"));
            Assert.False(IsShown("AchievementsView/stars/stars[1]/fillImage"));
            Assert.Contains("label: \"Nombra el escenario\"", Shown);
            Assert.Contains("titleField: \"Primera historia\"", Shown);
            Do("click AchievementsView/returnButton");
            Assert.True(IsShown("storyNavigationView/storyStructXsViews[0]/stars[0]"));
            Assert.False(IsShown("storyNavigationView/storyStructXsViews[0]/stars[1]"));
        }

        [Fact]
        public void AMinuteIdleOnTheStageGivesAHintThatJoinsTheHelpCentre()
        {
            NewStoryOnStage();
            PassTutorials();
            Assert.DoesNotContain("¿Necesitas una idea?", Shown);
            // No hint shows before the wait, and sixty idle seconds bring its title up. Help then
            // lists it under stage 1 with 'El comienzo' but without the second stage's 'El
            // cambio'.
            Assert.Contains("titleText: \"¿Necesitas una idea?\"", Do("wait 60"));

            Do("click helpButton");
            Assert.Contains("title1: \"Etapa 1\"", Shown);
            Assert.Contains("\"El comienzo\"", Shown);
            Assert.Contains("\"¿Necesitas una idea?\"", Shown);
            Assert.DoesNotContain("\"El cambio\"", Shown);
            // One frame after the click is enough for the narration source to report Help4.audio
            // in the output.
            Player.Click(Player.Find("buttonSfx#2"));
            Player.RunFrames(1);
            Assert.Contains("Audio Source Locutions: plays Help4.audio", Player.Output());
            // A tutorial video's thumbnail plays that video here; it runs to its end (3 s) while the screen settles.
            Assert.Contains("videoTimeSlider: slider 2.97", Do("click videoThumbnails[2]/button"));
            // The thumbnail points the player at the blank clip under the streaming assets folder;
            // the stub player takes that clip's length from its MP4 header.
            Assert.Equal(Application.streamingAssetsPath + "/Standalone/blank.mp4", Player.Find("videoPlayerController").GetComponent<VideoPlayer>().url);
            Do("click HelpView/returnButton");
            Assert.True(IsShown("ImmersiveStage/ImmersiveStageView"));
        }

        [Fact]
        public void AMinuteIdleOnTheSecondStageGivesItsOwnHintThatJoinsItsTab()
        {
            SavedStoryOnSecondStage();
            // The helper already dismissed the notice, so three clicks pass the tutorials; this
            // stage's hint title differs from the first stage's.
            Do("click nextButton", "click nextButton", "click nextButton");
            Assert.Contains("titleText: \"¿Qué pasa ahora?\"", Do("wait 60"));

            Do("click helpButton");
            // Help opened from the second stage starts with tab2 on, and the hint is listed there.
            Assert.Contains("tab2: toggle on", Shown);
            Assert.Contains("\"¿Qué pasa ahora?\"", Shown);
        }

        [Fact]
        public void TheStageStartsWithItsNoticeAndEachTutorialGoesThroughItsSlidesOnce()
        {
            NewStoryOnStage();
            // The notice comes first, and each dismiss or next then moves one slide: the Mi
            // Historia slide with its popup, then two General slides, after which nextButton is
            // gone.
            Assert.Contains("bitNotificationText: \"Cuenta dónde y con quién empieza tu historia.\"", Shown);
            Do("click bigNotificationDismissButton");
            Assert.True(IsShown("Tutorial Mi Historia/slide1"));
            Assert.True(IsShown("myStoryPopupView"));
            Do("click nextButton");
            Assert.True(IsShown("Tutorial General/slide1"));
            Assert.False(IsShown("myStoryPopupView"));
            Do("click nextButton");
            Assert.True(IsShown("Tutorial General/slide2"));
            Assert.False(IsShown("Tutorial General/slide1"));
            Do("click nextButton");
            Assert.False(IsShown("tutorials/nextButton"));

            // leftButton opens the editing tutorial once. Toggling the buttons again and a trip to
            // help and back bring back neither that tutorial's nextButton nor the stage notice.
            Do("toggle leftButton");
            Assert.True(IsShown("Tutorial Editar/slide1"));
            Do("click nextButton", "toggle leftButton", "toggle leftButton", "toggle rightButton");
            Assert.False(IsShown("tutorials/nextButton"));
            Do("click helpButton", "click HelpView/returnButton");
            Assert.False(IsShown("bigNotificationDismissButton"));
        }

        [Fact]
        public void NotificationsWaitWhileATutorialRunsAndAreDismissed()
        {
            NewStoryOnStage();
            // The star is earned while the first tutorial runs. Its notification stays hidden
            // through two slides and shows once the third next ends the tutorials.
            Do("click bigNotificationDismissButton", "type storyInputFields[0] " + Words);
            var star = Object.FindObjectOfType<Notification>();
            Do("click nextButton", "click nextButton");
            Assert.True(star.IsHidden());
            Do("click nextButton");
            Assert.False(star.IsHidden());

            // Unity names an instantiated copy with a (Clone) suffix, so the close button is
            // looked up under that name.
            Do("click notification(Clone)/closeButton");
            Assert.DoesNotContain("¡Ganaste una estrella!", Shown);
        }

        [Fact]
        public void LeavingTheStageStopsTheNarrationAndDropsWhatWaits()
        {
            NewStoryOnStage();
            PassTutorials();
            Do("click helpButton");
            // Three narration clicks land a third of a second apart, and help is left and reopened
            // before any of them settles. After the return the test expects none of those
            // narrations, and no narration from a new click within a second.
            for (int i = 0; i < 3; i++) ClickAtOnce("buttonSfx");
            ClickAtOnce("HelpView/returnButton");
            ClickAtOnce("helpButton");
            Assert.DoesNotContain("Audio Source Locutions", Player.Output());
            ClickAtOnce("buttonSfx");
            Assert.DoesNotContain("Audio Source Locutions", Do("wait 1"));
        }

        [Fact]
        public void VolumeSlidersSetTheMixerConfirmSavesAndCancelRestores()
        {
            Player.Start();
            Do("click audioButton", "slide musicVolume/slider 0.5");
            // -6.02 dB is 20·log10(0.5), the level of half amplitude, and it is compared to two
            // decimals.
            Assert.Equal(-6.02f, Db(Player, "MusicVolume"), 2);
            Do("click confirmButton");
            Assert.False(IsShown("audioPopup"));

            // Cancel after moving the effects slider puts back 0 dB, the level the effects had
            // before; the music level confirmed earlier stays.
            Do("click audioButton", "slide effectsVolume/slider 0.1", "click cancelButton", "click audioButton");
            Assert.Equal(0f, Db(Player, "EffectsVolume"), 2);

            // The fixture's session is disposed before a second one opens on the same data and
            // exports folders. So the music level and the slider position the second session shows
            // come from what confirm saved.
            Player.Dispose();
            using var again = new PrivaNia.Player.PlayerSession(DataFolder, ExportsFolder);
            again.Start();
            Assert.Equal(-6.02f, Db(again, "MusicVolume"), 2);
            // The \r characters are removed so the expected newline and indent match on any
            // platform.
            Assert.Contains("musicVolume\n        slider: slider 0.5", again.Do("click audioButton").Replace("\r", ""));
        }

        [Fact]
        public void ButtonSoundsMusicAndAmbientTracksPlay()
        {
            SavedStoryOnSecondStage();
            // The two-second wait lets the stage's ambient start; opening the audio popup plays
            // clickSFX as a one-shot on the UI source.
            Assert.Contains("Current Ambient: plays aventura", Do("wait 2"));
            Do("click AudioControls/audioButton");
            Assert.Equal("clickSFX", GameObject.Find("Audio Source UI").GetComponent<AudioSource>().lastOneShotClip.name);

            // The achievements view replaces the stage's ambient with its own music track, and the
            // ambient's name is no longer shown.
            Do("click cancelButton", "toggle rightButton", "click achievementsButton");
            Assert.Contains("Current Track: plays amb_introflutes", Do("wait 2"));
            Assert.DoesNotContain("aventura", Shown);
        }

        [Fact]
        public void AViewLeftAndOpenedAgainAtOnceKeepsItsMusicAndItsAmbient()
        {
            SavedStoryOnSecondStage();
            Do("toggle rightButton", "click achievementsButton");
            // Each ClickAtOnce runs only ten frames, so the view is left and reopened before its
            // sound change settles. After the wait, the track (and, in the second round, the
            // ambient) must still match the view that ended up open.
            ClickAtOnce("AchievementsView/returnButton");
            ClickAtOnce("rightButton");
            ClickAtOnce("achievementsButton");
            Assert.Contains("Current Track: plays amb_introflutes", Do("wait 2"));

            Do("click AchievementsView/returnButton", "toggle rightButton");
            ClickAtOnce("achievementsButton");
            ClickAtOnce("AchievementsView/returnButton");
            Assert.Contains("Current Ambient: plays aventura", Do("wait 2"));
        }

        [Fact]
        public void ASecondAmbientManagerGivesWayToThePersistentOne()
        {
            Player.Start();
            AmbientSoundSceneManager persistent = AmbientSoundSceneManager.sceneInstance;
            // A second manager is added after the persistent one exists, and a frame later
            // sceneInstance must still be the first.
            new GameObject("Ambient").AddComponent<AmbientSoundSceneManager>();
            Do("wait 1");
            Assert.Same(persistent, AmbientSoundSceneManager.sceneInstance);
        }

        [Fact]
        public void TheCursorChangesOverTheHelpTabsThatAreOpen()
        {
            SavedStoryOnSecondStage();
            Do("click helpButton");
            // tab1 is open, so clicking it sets the custom cursor texture with its hotspot at the
            // origin. tab3 is disabled, so clicking it leaves the default cursor and never uses
            // the texture.
            Assert.Contains("log: SetCursor: cursor.texture hotspot (0.00, 0.00) Auto", Do("click tab1"));
            Do("click tab3");
            Assert.Contains("log: SetCursor: default", Shown);
            Assert.DoesNotContain("cursor.texture", Shown);
            Assert.Contains("tab3: toggle off disabled", Shown);
        }

        [Fact]
        public void TabsShowThePanelOfTheToggleThatIsOn()
        {
            SavedStoryOnSecondStage();
            Do("click helpButton");
            // The second stage's help opens on tab2, so panel2 shows 'El cambio' and panel1 stays
            // hidden until tab1 is clicked, which turns tab2 off.
            Assert.Contains("tab2: toggle on", Shown);
            Assert.True(IsShown("panel2"));
            Assert.Contains("\"El cambio\"", Shown);
            Assert.False(IsShown("panel1"));
            Do("click tab1");
            Assert.True(IsShown("panel1"));
            Assert.False(IsShown("panel2"));
            Assert.Contains("tab2: toggle off", Shown);
        }

        // ---------------------------------------------------------------- the rules they rest on

        [Fact]
        public void AnAchievementWithTwoPropertiesUnlocksWhenBothAreActiveAndOnce()
        {
            var manager = new AchievementManager();
            var stage = new Property("stage", 0, ActivationCondition.ActiveIfEqualsTo, 1);
            var words = new Property("words", 0, ActivationCondition.ActiveIfGreaterThan, 15);
            manager.AddProperties(new[] { stage, words });
            manager.AddAchievement(new Achievement("star", new[] { stage, words }));
            int unlocked = 0;
            manager.OnAchievementUnlocked += name => unlocked++;

            // Trace: 20 words while the stage is still 0 leaves one property inactive. Then 15 is
            // not greater than 15, so setting the stage to 1 still unlocks nothing. 16 makes both
            // properties active and unlocks the achievement, and 17 does not unlock it a second
            // time.
            words.Value = 20;
            Assert.Equal(0, unlocked);
            words.Value = 15;
            stage.Value = 1;
            Assert.Equal(0, unlocked);
            words.Value = 16;
            words.Value = 17;
            Assert.Equal(1, unlocked);
            Assert.True(manager.GetAchievement("star").Unlocked);
        }

        [Fact]
        public void AnAchievementUnlocksWithNobodyListening()
        {
            var manager = new AchievementManager();
            var stage = new Property("stage", 0, ActivationCondition.ActiveIfEqualsTo, 1);
            manager.AddProperty(stage);
            manager.AddAchievement(new Achievement("star", new[] { stage }));

            stage.Value = 1;
            Assert.True(manager.GetAchievement("star").Unlocked);
        }

        [Fact]
        public void NamingTheScenarioCountsOnlyAsAWholeWord()
        {
            NewStoryOnStage();
            PassTutorials();
            // 'bosques' holds 'bosque' only inside a longer word, so no objective is met. 'Bosque'
            // after '¡El' then counts despite the capital letter and the punctuation around it.
            Do("toggle rightButton", "type storyInputFields[0] Los bosques");
            Assert.DoesNotContain("nombra el escenario", Shown);
            Do("type storyInputFields[0] Los bosques. ¡El Bosque!");
            Assert.Contains("\"Objetivo cumplido: <b>nombra el escenario</b>\"", Shown);
        }

        [Fact]
        public void AtMostFiveNotificationsShowAndTheNextShowsWhenOneIsDismissed()
        {
            Player.Start();
            var manager = NotificationManager.instance;
            // Six notices are added. Sorting by text puts Logro 1 to Logro 6 in order because each
            // has a single digit, so shown[5] is the sixth, held back by the cap of five.
            for (int i = 1; i <= 6; i++) manager.AddGlobalAchievementNotification("Logro " + i, "");
            Do("wait 1");
            var shown = Object.FindObjectsOfType<Notification>().OrderBy(n => n.GetComponentInChildren<TMPro.TMP_Text>().text).ToList();
            Assert.Equal(5, shown.Count(n => !n.IsHidden()));
            Assert.True(shown[5].IsHidden());

            // Closing Logro 1 frees a place, and two seconds later the sixth notice shows.
            Player.Click(shown[0].transform.Find("closeButton").gameObject);
            Do("wait 2");
            Assert.DoesNotContain("Logro 1", Shown);
            Assert.False(shown[5].IsHidden());
        }

        [Fact]
        public void NoticesHeldWhilePausedShowUpToTheCapOnResume()
        {
            Player.Start();
            var manager = NotificationManager.instance;
            // Notices added while paused are held, and on resume the same cap of five applies as
            // when they arrive one at a time.
            manager.PauseNotifications();
            for (int i = 1; i <= 6; i++) manager.AddGlobalAchievementNotification("Logro " + i, "");
            manager.ResumeNotifications();
            Do("wait 1");
            Assert.Equal(5, Object.FindObjectsOfType<Notification>().Count(n => !n.IsHidden()));
        }

        [Fact]
        public void SavedVolumesAreClampedToTheMixerRange()
        {
            // The folder is created and the PlayerPrefs file written before Start, so the session
            // begins from these values. The saved 5 is above the slider's top and gives 0 dB, and
            // 0 gives -80 dB, the floor.
            Directory.CreateDirectory(DataFolder);
            File.WriteAllText(Path.Combine(DataFolder, "PlayerPrefs.json"), "{\"MusicVolume\": 5, \"EffectsVolume\": 0}");
            Player.Start();
            Assert.Equal(0f, Db(Player, "MusicVolume"), 2);
            Assert.Equal(-80f, Db(Player, "EffectsVolume"), 2);
        }
    }
}
