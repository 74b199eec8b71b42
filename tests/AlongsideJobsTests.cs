using System.IO;
using System.Linq;
using System.Reflection;
using PrivaNia.Achievements;
using PrivaNia.Audio;
using PrivaNia.ImmersiveStage;
using PrivaNia.Presentation;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace PrivaNia.Tests
{
    /// <summary>Jobs F37–F44: stars, help and hints, tutorials, notifications, volume, sounds, cursor, tabs.</summary>
    public class AlongsideJobsTests : PlayerFixture
    {
        private ImmersiveStageView stageView;

        /// <summary>
        /// What the immersive stage builds when it opens on a stage: its view (not started here) and the help
        /// events trigger over the story's data.
        /// </summary>
        private ImmersiveStageHelpEventsTrigger EnterStage(int stage, string scenario = "Bosque")
        {
            var go = new GameObject("stage");
            go.SetActive(false);
            stageView = go.AddComponent<ImmersiveStageView>();
            var item = ScriptableObject.CreateInstance<ScenarioItemData>();
            item.name = scenario;
            var scenarios = new StageScenarios();
            for (int i = 0; i < 3; i++) scenarios.scenariosPerStage[i] = new StageScenario { contentObject = new AddressableContent<ScenarioContentData, ScenarioItemData> { item = item } };
            return new ImmersiveStageHelpEventsTrigger(stageView, new StoryEdition { stageBeingEditedIndex = stage }, new StoryCharacters(), scenarios, new StageElements());
        }

        /// <summary>The story text as the stage's story pop-up hands it to the view.</summary>
        private void Write(string text)
        {
            typeof(ImmersiveStageView).GetMethod("OnUpdateStoryText", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(stageView, new object[] { text });
            Player.Settle();
            Shown = Player.Output();
        }

        /// <summary>The navigator opens a view as the stage's buttons ask it to (the stage is not built yet).</summary>
        private void Open(ViewKind kind)
        {
            var navigator = Object.FindObjectOfType<PrivaNiaNavigator>();
            typeof(PrivaNiaNavigator).GetMethod("LoadView", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(ViewKind) }, null)
                .Invoke(navigator, new object[] { kind });
            Player.Settle();
            Shown = Player.Output();
        }

        private T Asset<T>(string name) => (T)(object)Player.Builder.Asset(name, typeof(T));

        private LocalAchievementsStatus NewStory()
        {
            var status = new LocalAchievementsStatus();
            Asset<LocalAchievementsStatusData>("localAchievementsStatusData").data = status;
            return status;
        }

        private static float Db(PrivaNia.Player.PlayerSession session, string parameter)
        {
            ((AudioMixer)session.Builder.Asset("audioMixer", typeof(AudioMixer))).GetFloat(parameter, out float value);
            return value;
        }

        [Fact]
        public void AStarEarnedOnTheStageIsNotifiedKeptAndShownOnTheAchievementsView()
        {
            Player.Start();
            LocalAchievementsStatus status = NewStory();
            EnterStage(0);
            Write("Había una vez una niña que vivía en una casa muy pequeña junto al río con su abuela");
            Assert.Contains("\"¡Ganaste una estrella!\"", Shown);
            Assert.Contains("\"Objetivo cumplido: <b>escribe más de 15 palabras</b>\"", Shown);
            Assert.Equal(new[] { true, false, false }, status.unlocked.Take(3));

            Open(ViewKind.Achievements);
            Assert.True(IsShown("stars[0]/fillImage"));
            Assert.False(IsShown("stars[1]/fillImage"));
            Assert.Contains("label: \"Nombra el escenario\"", Shown);
            Assert.Contains("titleField: \"Primera historia\"", Shown);
            Do("click AchievementsView/returnButton");
            Assert.True(IsShown("Login/LoginView"));
        }

        [Fact]
        public void AMinuteIdleOnTheStageGivesAHintThatJoinsTheHelpCentre()
        {
            Player.Start();
            ImmersiveStageHelpEventsTrigger trigger = EnterStage(0);
            trigger.Update(59f, false);
            Assert.DoesNotContain("¿Necesitas una idea?", Do("show"));
            trigger.Update(1f, false);
            Do("show");
            Assert.Contains("titleText: \"¿Necesitas una idea?\"", Shown);

            Open(ViewKind.Help);
            Assert.Contains("title1: \"Etapa 1\"", Shown);
            Assert.Contains("\"El comienzo\"", Shown);
            Assert.Contains("\"¿Necesitas una idea?\"", Shown);
            Assert.DoesNotContain("\"El cambio\"", Shown);
            var message = Object.FindObjectsOfType<PrivaNia.UI.HelpMessageContainer>().Single(m => m.GetComponentsInChildren<TMPro.TMP_Text>().Any(t => t.text == "¿Necesitas una idea?"));
            Player.Click(message.GetComponentInChildren<ButtonSFX>().gameObject);
            Player.RunFrames(1);
            Assert.Contains("Audio Source Locutions: plays Help4.audio", Player.Output());
        }

        [Fact]
        public void ATutorialGoesThroughEachSlideAndIsFinishedOnce()
        {
            Player.Start("TutorialTest");
            Do("key Keypad1");
            Assert.Contains("slide1: \"Paso 1\"", Shown);
            Do("key Keypad2");
            Assert.False(IsShown("Tutorial Editar"));
            Do("click nextButton");
            Assert.Contains("slide2: \"Paso 2\"", Shown);
            Assert.DoesNotContain("slide1", Shown);
            Do("click nextButton");
            Assert.False(IsShown("nextButton"));
            Do("key Keypad1");
            Assert.False(IsShown("Tutorial General"));
            Do("key Keypad2");
            Assert.True(IsShown("Tutorial Editar/slide1"));
        }

        [Fact]
        public void NotificationsWaitWhilePausedShowUpToFiveAndTheNextShowsWhenOneIsDismissed()
        {
            Player.Start();
            var manager = NotificationManager.instance;
            manager.PauseNotifications();
            manager.AddGlobalAchievementNotification("Logro 1", "");
            Do("wait 1");
            var first = Object.FindObjectOfType<Notification>();
            Assert.True(first.IsHidden());
            manager.ResumeNotifications();
            Do("wait 1");
            Assert.False(first.IsHidden());

            for (int i = 2; i <= 6; i++) manager.AddGlobalAchievementNotification("Logro " + i, "");
            Do("wait 1");
            var shown = Object.FindObjectsOfType<Notification>().OrderBy(n => n.GetComponentInChildren<TMPro.TMP_Text>().text).ToList();
            Assert.Equal(5, shown.Count(n => !n.IsHidden()));
            Assert.True(shown[5].IsHidden());

            Player.Click(shown[0].transform.Find("closeButton").gameObject);
            Do("wait 2");
            Assert.DoesNotContain("Logro 1", Shown);
            Assert.False(shown[5].IsHidden());
        }

        [Fact]
        public void VolumeSlidersSetTheMixerConfirmSavesAndCancelRestores()
        {
            Player.Start();
            Do("click audioButton", "slide musicVolume/slider 0.5");
            Assert.Equal(-6.02f, Db(Player, "MusicVolume"), 2);
            Do("click confirmButton");
            Assert.False(IsShown("audioPopup"));

            Do("click audioButton", "slide effectsVolume/slider 0.1", "click cancelButton", "click audioButton");
            Assert.Equal(0f, Db(Player, "EffectsVolume"), 2);

            Player.Dispose();
            using var again = new PrivaNia.Player.PlayerSession(DataFolder, ExportsFolder);
            again.Start();
            Assert.Equal(-6.02f, Db(again, "MusicVolume"), 2);
            Assert.Contains("musicVolume\n        slider: slider 0.5", again.Do("click audioButton").Replace("\r", ""));
        }

        [Fact]
        public void SavedVolumesAreClampedToTheMixerRange()
        {
            Directory.CreateDirectory(DataFolder);
            File.WriteAllText(Path.Combine(DataFolder, "PlayerPrefs.json"), "{\"MusicVolume\": 5, \"EffectsVolume\": 0}");
            Player.Start();
            Assert.Equal(0f, Db(Player, "MusicVolume"), 2);
            Assert.Equal(-80f, Db(Player, "EffectsVolume"), 2);
        }

        [Fact]
        public void ButtonSoundsMusicAndAmbientTracksPlay()
        {
            Player.Start();
            Do("click audioButton");
            Assert.Equal("clickSFX", GameObject.Find("Audio Source UI").GetComponent<AudioSource>().lastOneShotClip.name);

            AmbientSoundSceneManager.sceneInstance.PlayAmbientSoundWithCrossFade(AudioClip.Create("bosque", 44100, 1, 44100, false));
            Assert.Contains("Current Ambient: plays bosque", Do("wait 2"));

            Open(ViewKind.Achievements);
            Assert.Contains("Current Track: plays amb_introflutes", Do("wait 2"));
        }

        [Fact]
        public void TheCursorChangesOverTheHelpTabsThatAreOpen()
        {
            Player.Start();
            Asset<StoryEditionData>("storyEditionData").data = new StoryEdition { stageBeingEditedIndex = 0 };
            Open(ViewKind.Help);
            Assert.Contains("log: SetCursor: cursor.texture hotspot (0.00, 0.00) Auto", Do("click tab1"));
            Do("click tab2");
            Assert.Contains("log: SetCursor: default", Shown);
            Assert.DoesNotContain("cursor.texture", Shown);
            Assert.Contains("tab2: toggle off disabled", Shown);
        }

        [Fact]
        public void TabsShowThePanelOfTheToggleThatIsOn()
        {
            Player.Start();
            Open(ViewKind.Help);
            Assert.True(IsShown("panel1"));
            Assert.False(IsShown("panel2"));
            Do("click tab2");
            Assert.True(IsShown("panel2"));
            Assert.False(IsShown("panel1"));
            Assert.Contains("tab1: toggle off", Shown);
        }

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
        public void NamingTheScenarioCountsOnlyAsAWholeWord()
        {
            Player.Start();
            LocalAchievementsStatus status = NewStory();
            EnterStage(0);
            Write("Los bosques");
            Assert.False(status.unlocked[1]);
            Write("Los bosques. ¡El Bosque!");
            Assert.True(status.unlocked[1]);
        }
    }
}
