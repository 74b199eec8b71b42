using System.Diagnostics;
using System.IO;
using System.Linq;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;
using PrivaNia.DataHandling;
using PrivaNia.Presentation;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PrivaNia.Tests
{
    /// <summary>Jobs E31–E36: summaries, story changes, activity and journal, story end, publish, export tool.</summary>
    public class StoryEndJobsTests : PlayerFixture
    {
        /// <summary>
        /// The export folder names of the three stages, in stage order: Parts[i] is stage i + 1.
        /// </summary>
        private static readonly string[] Parts = { "1 - Aquí comienza", "2 - Algo sucede", "3 - Aquí termina" };
        private readonly string credential;

        public StoryEndJobsTests()
        {
            Player.Start();
            credential = Register("Ana");
        }

        /// <summary>
        /// A story saved by the app's own saver as its views save it: the characters (slots in order), then each
        /// stage with the scenario, music and element of the content data, its text and its screenshot.
        /// </summary>
        private int SaveStory(string name, int stages, params string[] characters)
        {
            // story.id is read straight after SaveStory, so the success callback has to have run
            // by the time it returns.
            IStorySaver saver = DataSavingUtility.CreateStorySaverForPlatform();
            // One small 8 by 4 PNG serves as every thumbnail, icon and stage screenshot.
            byte[] png = new Texture2D(8, 4).EncodeToPNG();
            Story story = null;
            saver.SaveStory(name, -1, s => story = s, null);
            // Characters fill slots 0, 1, 2… in the order given.
            for (int i = 0; i < characters.Length; i++)
            {
                saver.SaveStoryCharacter(new StoryCharacterRequest
                {
                    name = characters[i], age = "8", likes = "Correr", dislikes = "La lluvia", other = "Valiente", slot_index = i,
                    character_contexture_id = 1, character_head_id = 2, character_face_id = 1, character_body_id = 1, character_expression_id = 0,
                    story_id = story.id, thumb = png, icon = png, thumb_file_name = $"{story.id}_{i}_t.png", icon_file_name = $"{story.id}_{i}_i.png"
                }, story.id, null, null);
            }
            // Each stage gets order i and the text "Texto i+1", and is marked finished so it
            // counts as completed progress.
            for (int i = 0; i < stages; i++)
            {
                var request = new PhaseRequest
                {
                    story_id = story.id, stage_id = 1, music_asset_id = 1, phase_status_id = 3, order = i, text = "Texto " + (i + 1), is_day = 1,
                    is_finished = 1, assets = new[] { new PhaseAsset { asset_id = 1, scale = 1 } }, characters = new PhaseCharacter[0]
                };
                // The screenshot can only be saved once the phase callback gives the new phase id.
                saver.SavePhase(request, phase => saver.SavePhaseImage(story.id, phase.id, png, $"{story.id}_{i}.png", null, null), null);
            }
            return story.id;
        }

        /// <summary>The only story, saved, then My stories → the story → continue: the view its progress asks for.</summary>
        private void ContinueStory(string name, int stages, params string[] characters)
        {
            // A story with no characters would export no sheets, so Lobo is the default.
            SaveStory(name, stages, characters.Length > 0 ? characters : new[] { "Lobo" });
            // story1 is the first saved story, because story0 is always the new-story item.
            Do("click startButton", "click actionButton", "click backButton", "click story1/storyPreviewPanel/editButton", "click continueStoryInViewButton");
        }

        /// <summary>
        /// The cast goes through object because T is unconstrained and cannot be cast to directly.
        /// </summary>
        private T Asset<T>(string name) => (T)(object)Player.Builder.Asset(name, typeof(T));

        private StoryEdition Edition => Asset<StoryEditionData>("storyEditionData").data;

        private string Export(string path) => Path.Combine(ExportsFolder, path);

        /// <summary>
        /// Saved stories live under the data folder, then the credential, then story_&lt;id&gt;.
        /// </summary>
        private string StoryFile(int id) => File.ReadAllText(Path.Combine(DataFolder, credential, "story_" + id, "story.json"));

        /// <summary>The server stand-in on a free port, the URL asset pointed at it, a new story linked to an activity.</summary>
        private Process StartNewStoryWithActivity(string code)
        {
            // The repository root is two levels above the assets folder, and stubs/Server is run
            // from there.
            string root = Path.GetDirectoryName(Path.GetDirectoryName(PrivaNia.Player.PlayerSession.FindAssetsFolder()));
            int port = FreePort();
            // --no-build means the server stub has to be built beforehand.
            Process server = Process.Start(new ProcessStartInfo("dotnet", $"run --project stubs/Server --no-build -- --urls http://127.0.0.1:{port}")
            {
                WorkingDirectory = root, RedirectStandardOutput = true, RedirectStandardError = true
            });
            string line;
            // Blocks until the stub reports it is listening. If the process exits first, ReadLine
            // returns null and the loop ends.
            while ((line = server.StandardOutput.ReadLine()) != null && !line.Contains("Listening on")) { }
            PointServerAt("http://127.0.0.1:" + port);
            // Ends on the new story linked to the activity with the given code.
            Do("click startButton", "click actionButton", "type activityCodeInputField " + code, "click viewActivityButton", "click useActivityButton");
            return server;
        }

        // ---------------------------------------------------------------- the jobs

        [Fact]
        public void TheActivityDetailsShowTheLinkedActivityAndTheJournalIsKept()
        {
            using Process server = StartNewStoryWithActivity("ABC123");
            try
            {
                WriteStory("Cuento");
                Do("click activityButton");
                Assert.Contains("titleField: \"Un día en el bosque\"", Shown);
                Assert.Contains("teacherNameField: \"Marta Rojas\"", Shown);

                // The journal entries have to survive leaving the activity and reopening it.
                Do("toggle stepsToggles[1]", "type difficultyExperienceInputFields[0] Me costó el final", "click returnButton");
                Assert.True(IsShown("StoryEnd/StoryEndView"));
                Do("click activityButton");
                Assert.Contains("stepsToggles[1]: toggle on", Shown);
                Assert.Contains("difficultyExperienceInputFields[0]: input \"Me costó el final\"", Shown);
            }
            finally
            {
                // dotnet run starts the server as a child process, so the whole tree is killed,
                // not just the launcher.
                server.Kill(true);
            }
        }

        [Fact]
        public void TheStoryEndRenamesTheStoryAndGoesOnToPublish()
        {
            ContinueStory("Cuento", 3);
            Assert.Contains("storyNameField: input \"Cuento\"", Shown);

            Do("type storyNameField El bosque", "click continueButton");
            // The description joins the new name and the credential: "El bosque, por Ana-0000".
            Assert.Contains("storyDescriptionText: \"El bosque, por Ana-0000\"", Shown);
            // The rename is written to the saved file, and the only saved story has id 1.
            Assert.Contains("\"name\": \"El bosque\"", StoryFile(1));
        }

        [Fact]
        public void PublishExportsContentTextAndSheetsAndOpensTheSharingSite()
        {
            ContinueStory("Cuento", 3);
            Do("click continueButton", "click downloadContentButton", "click downloadElementsButton");
            // Each download closes the content menu, so it is reopened before the next one.
            Do("click downloadContentButton", "click downloadStoryButton", "click downloadContentButton", "click downloadCharactersSheetsButton");

            string stage = Export("Cuento - Elementos de la historia/" + Parts[2]);
            Assert.True(new Texture2D(1, 1).LoadImage(File.ReadAllBytes(Path.Combine(stage, "Escenario/Bosque.png"))));
            Assert.True(File.Exists(Path.Combine(stage, "Objetos/Pelota/Pelota.png")));
            foreach (string wav in new[] { "Ambiente sonoro/music1Content.wav", "Objetos/Pelota/Pelota.wav" })
            {
                byte[] bytes = File.ReadAllBytes(Path.Combine(stage, wav));
                Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(bytes, 0, 4));
                // A 44-byte WAV header plus 2 × 2000 data bytes, 4044 bytes in all.
                Assert.Equal(44 + 2 * 2000, bytes.Length);
            }
            Assert.Equal("Texto 3", File.ReadAllText(Export("Cuento - Historia/" + Parts[2] + "/Texto.txt")));
            Assert.True(File.Exists(Export("Cuento - Historia/" + Parts[2] + "/Captura.png")));
            Assert.Contains("- Nombre: Lobo", File.ReadAllText(Export("Cuento - Fichas de personajes/0 - Lobo/Ficha de personaje.txt")));
            Assert.True(File.Exists(Export("Cuento - Fichas de personajes/0 - Lobo/Lobo.png")));

            Do("click goToWebsiteButton");
            Assert.Contains("OpenURL: http://127.0.0.1:5080/share", Shown);
            Assert.True(IsShown("galleryStoriesViewer"));
        }

        [Fact]
        public void TheExportToolPhotographsTheChosenCharacterWithItsExpression()
        {
            ContinueStory("Cuento", 3, "Lobo", "Zorro");
            Do("click continueButton", "click downloadContentButton", "click downloadCharactersButton");
            Assert.Contains("characterNameText: \"Zorro\"", Shown);

            // Slot 1 is Zorro. Only the chosen character is spawned, with the chosen expression,
            // and its button is outlined.
            Do("click characterIconButton[1]/characterAddedPanel/characterFaceButton", "click expressionButtons[2]");
            Assert.False(IsShown("characterSpawnPoints[0]/character(Clone)"));
            Assert.Equal("facialExpressions[2]", Player.Find("characterSpawnPoints[1]/character(Clone)").GetComponentInChildren<CharacterBody>().Face.sprite.name);
            Assert.True(Player.Find("expressionButtons[2]").GetComponent<Outline>().enabled);

            Do("click takePhotoButton", "click savePhotoButton");
            Assert.False(IsShown("previewPanel"));
            var photo = new Texture2D(1, 1);
            Assert.True(photo.LoadImage(File.ReadAllBytes(Export("Zorro.png"))));
            Assert.Equal(100, photo.width);

            Do("click returnButton");
            Assert.True(IsShown("StoryPublish/StoryPublishView"));
        }

        [Fact]
        public void TheExportToolsCharacterIsPickedWithinItsOwnSprite()
        {
            ContinueStory("Cuento", 3, "Lobo");
            Do("click continueButton", "click downloadContentButton", "click downloadCharactersButton");
            var lobo = Player.Find("characterSpawnPoints[0]/character(Clone)").GetComponent<PrivaNia.ImmersiveStage.SpriteTransformer>();
            float spriteWidth = lobo.GetTopRightVertexWorldPos().x - lobo.GetTopLeftVertexWorldPos().x;
            // The collider matches the sprite's top-edge width to 2 decimals, so picks land only
            // within the sprite.
            Assert.Equal(spriteWidth, lobo.GetComponent<BoxCollider2D>().bounds.size.x, 2);
        }

        // ---------------------------------------------------------------- the rules they rest on

        [Fact]
        public void TheSummaryShowsAStagesDetailsAndItsEditButtonReopensThatStage()
        {
            ContinueStory("Cuento", 1);
            Do("click continueButton");
            FinishStage(1, "Texto 2");
            Do("click stageDetailsButtons[1]");
            Assert.Contains("titleText: \"Etapa 2\"", Shown);
            Assert.Contains("storyText: \"Texto 2\"", Shown);

            Do("click stageEditButtons[1]");
            Assert.True(IsShown("ImmersiveStage/ImmersiveStageView"));
            // Stage index 1 is the second stage. Reopening it leaves the last completed index at
            // 1.
            Assert.Equal(1, Edition.stageBeingEditedIndex);
            Assert.Equal(1, Edition.lastCompletedStageIndex);
        }

        [Fact]
        public void ContinuingWithoutChangesCarriesThePreviousStagesScenarioAndMusic()
        {
            ContinueStory("Cuento", 1);
            Assert.Contains("continueButtonText: \"Continuar sin cambios\"", Shown);
            Do("click continueButton");
            StageScenario[] scenarios = Asset<StageScenariosData>("stageScenariosData").data.scenariosPerStage;
            StageMusic[] music = Asset<StagesMusicData>("stagesMusicData").data.musicPerStage;
            Assert.Equal("Bosque", scenarios[1].ObjectName);
            // Same instances, not copies: the next stage reuses the previous stage's scenario and
            // music objects.
            Assert.Same(scenarios[0], scenarios[1]);
            Assert.Same(music[0], music[1]);
        }

        [Theory]
        [InlineData(2)]
        [InlineData(4)]
        public void FindingSomeoneTakesTheFirstFreeSlotUnlessTheStoryIsFull(int characters)
        {
            // Two characters leave free slots; four fill the story.
            ContinueStory("Cuento", 1, new[] { "Lobo", "Zorro", "Oso", "Gato" }.Take(characters).ToArray());
            Do("click findSomeone/emptyPanel/addButton");
            if (characters == 4)
            {
                Assert.Contains("addButton: button disabled", Shown);
                Assert.True(IsShown("StoryChanges/StoryChangesView"));
                return;
            }
            StoryCharacters story = Asset<StoryCharactersData>("storyCharactersData").data;
            // Slots 0 and 1 are taken, so the first free slot is 2.
            Assert.Equal(2, story.nextSlotToAddIndex);
            Assert.True(story.isAddingThroughChanges);
        }

        [Theory]
        [InlineData("XYZ789", true, false)]
        [InlineData("CIU456", false, false)]
        public void TheJournalShowsTheSectionsTheActivityAsksFor(string code, bool storyStructure, bool difficulty)
        {
            using Process server = StartNewStoryWithActivity(code);
            try
            {
                WriteStory("Cuento");
                Do("click activityButton");
                // The journal tab shows only when the activity asks for at least one section.
                Assert.Equal(storyStructure || difficulty, IsShown("journalTab"));
                Assert.Equal(storyStructure, IsShown("journalTab/journalView/storySection"));
                Assert.Equal(difficulty, IsShown("journalTab/journalView/difficultySection"));
            }
            finally
            {
                server.Kill(true);
            }
        }

        [Fact]
        public void LeavingTheEndKeepsTheSavedNameAndAStoryWithoutActivityHasNoActivityButton()
        {
            ContinueStory("Cuento", 3);
            // This story was saved without an activity.
            Assert.False(IsShown("activityButton"));
            Do("type storyNameField Otro nombre", "click exitButton");
            Assert.True(IsShown("galleryStoriesViewer"));
            // Exiting does not save the typed name; the file keeps the earlier one.
            Assert.Contains("\"name\": \"Cuento\"", StoryFile(1));
        }

        [Fact]
        public void EditingAStageFromTheEndReopensThatStage()
        {
            ContinueStory("Cuento", 3);
            Do("click stageEditButtons[2]");
            Assert.True(IsShown("ImmersiveStage/ImmersiveStageView"));
            Assert.Equal(2, Edition.stageBeingEditedIndex);
            // Editing a stage from the end marks the story incomplete again.
            Assert.False(Edition.isComplete);
        }

        [Fact]
        public void ANameTypedAtTheEndIsKeptWhileAStageIsEdited()
        {
            ContinueStory("Cuento", 3);
            // The typed name survives the round trip through stage editing and the summaries.
            Do("type storyNameField El bosque", "click stageEditButtons[2]", "click finishButton", "click continueButton", "click acceptButton");
            Assert.Contains("storyNameField: input \"El bosque\"", Shown);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        public void TheExportsWriteOneFolderPerSavedStageInStageOrder(int stages)
        {
            int id = SaveStory("Cuento", stages, "Lobo");
            IContentExporter exporter = ContentExporterCreator.GetContentExporter();
            exporter.ExportStoryText(id);
            exporter.ExportStoryContent(id);
            Player.Settle();
            string log = Player.Output();

            // All three stage folders are checked, so stages beyond those saved are shown to have
            // no files.
            for (int i = 0; i < 3; i++)
            {
                string text = Export($"Cuento - Historia/{Parts[i]}/Texto.txt");
                Assert.Equal(i < stages ? "Texto " + (i + 1) : null, File.Exists(text) ? File.ReadAllText(text) : null);
                string content = Export($"Cuento - Elementos de la historia/{Parts[i]}/");
                Assert.Equal(i < stages, File.Exists(content + "Escenario/Bosque.png") && File.Exists(content + "Ambiente sonoro/music1Content.wav"));
            }
            // The content export always writes three stages: with fewer saved, it stops at the first missing one.
            Assert.Equal(stages < 3, log.Contains("error: Could not export the files"));
        }

        [Fact]
        public void ASoundTheExportCannotReadIsReportedAndItsRequesterGoes()
        {
            ContinueStory("Cuento", 3);
            // A copy of the streaming assets where aventura.wav is 8 zero bytes, shorter than a
            // WAV header, so that one sound cannot be read.
            string assets = DataFolder + "-streaming";
            foreach (string file in Directory.GetFiles(Application.streamingAssetsPath, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(assets, Path.GetRelativePath(Application.streamingAssetsPath, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.WriteAllBytes(copy, file.EndsWith("aventura.wav") ? new byte[8] : File.ReadAllBytes(file));
            }
            Application.streamingAssetsPath = assets;
            try
            {
                Do("click continueButton", "click downloadContentButton", "click downloadElementsButton");
                Assert.Contains("The ambient sound named 'aventura' was not found in streaming assets.", Shown);
                // After the failure the requester object is gone, not left in the scene.
                Assert.Null(GameObject.Find("Clip Requester"));
            }
            finally
            {
                Directory.Delete(assets, true);
            }
        }

        [Fact]
        public void DiscardingThePhotoClosesThePreviewAndWritesNothing()
        {
            ContinueStory("Cuento", 3);
            Do("click continueButton", "click downloadContentButton", "click downloadCharactersButton", "click takePhotoButton");
            Assert.True(IsShown("previewPanel/discardPhotoButton"));
            Do("click discardPhotoButton");
            Assert.False(IsShown("previewPanel"));
            // Discarding either never creates the exports folder or leaves it empty.
            Assert.False(Directory.Exists(ExportsFolder) && Directory.EnumerateFileSystemEntries(ExportsFolder).Any());
        }
    }
}
