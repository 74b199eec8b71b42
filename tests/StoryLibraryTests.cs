/*
 * Covers the story list, opening, continuing, deleting, creating and naming stories, plus activity
 * codes fetched from a local stub server. xUnit builds a new instance for each test, so the
 * constructor starts the player and registers one user before every test, and the credential it
 * returns locates that user's data. SaveStory writes stories through the app's platform saver
 * without going through the screens, so the list and detail views are checked against data the UI
 * did not create. OpenMyStories and OpenStory then navigate to the list and to a given story by
 * its title.
 */
using System.Diagnostics;
using System.IO;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;
using PrivaNia.DataHandling;
using UnityEngine;
using Xunit;

namespace PrivaNia.Tests
{
    /// <summary>Jobs B9–B12 and C13–C15: my stories, a new story, its activity and its name.</summary>
    public class StoryLibraryTests : PlayerFixture
    {
        /// <summary>
        /// Returned by Register; the user's files sit under a folder of this name in DataFolder.
        /// </summary>
        private string credential;

        public StoryLibraryTests()
        {
            Player.Start();
            credential = Register("Ana");
        }

        /// <summary>
        /// A story's files sit in story_&lt;id&gt; under the user's folder, and the creation and
        /// deletion tests check that this folder appears or disappears.
        /// </summary>
        private string StoryFolder(int id) => Path.Combine(DataFolder, credential, "story_" + id);

        /// <summary>A story saved earlier by the app's own saver, with its stages, stars and a character.</summary>
        private int SaveStory(string name, int stages = 0, bool withCharacter = false)
        {
            IStorySaver saver = DataSavingUtility.CreateStorySaverForPlatform();
            byte[] png = new Texture2D(8, 4).EncodeToPNG();
            // Filled by the saver's callback. The loop below reads story.id, so this relies on the
            // callback having run before saver.SaveStory returns; otherwise a
            // NullReferenceException follows.
            Story story = null;
            saver.SaveStory(name, -1, s => story = s, null);
            for (int i = 0; i < stages; i++)
            {
                // Every stage uses stage id 1 and music asset 1; only order and text vary with i.
                var request = new PhaseRequest { story_id = story.id, stage_id = 1, music_asset_id = 1, order = i, text = "Texto " + i };
                // The image can only be saved once the phase id is known, so it is written from
                // the SavePhase callback. For story 1 and i = 0 the file is named s1_0.png.
                saver.SavePhase(request, phase => saver.SavePhaseImage(story.id, phase.id, png, $"s{story.id}_{i}.png", null, null), null);
                // Objective ids are 3 * i + 1, so two stages save objectives 1 and 4. That is why
                // the opening test expects stars[1] and stars[4] filled and stars[0] empty.
                saver.SaveStoryObjective(story.id, 3 * i + 1, null, null);
            }
            if (withCharacter)
            {
                // The character goes into slot_index 1, leaving slot 0 empty, and the same 8×4 PNG
                // serves as both thumb and icon.
                saver.SaveStoryCharacter(new StoryCharacterRequest
                {
                    name = "Lobo", slot_index = 1, character_contexture_id = 1, character_head_id = 2, character_face_id = 1,
                    character_body_id = 1, character_expression_id = 0, thumb = png, icon = png, thumb_file_name = "t.png", icon_file_name = "i.png"
                }, story.id, null, null);
            }
            return story.id;
        }

        /// <summary>
        /// The tests below rely on this click sequence landing on the list of the user's stories.
        /// </summary>
        private void OpenMyStories() => Do("click startButton", "click actionButton", "click backButton");

        private void OpenStory(string name)
        {
            // Scans at most three pages of three slots. The loop's step clicks nextButton after
            // each page without a match, the last page included, and a name that is never found
            // leaves the method without opening anything.
            for (int page = 0; page < 3; page++, Do("click nextButton"))
            {
                for (int i = 0; i < 3; i++)
                {
                    string text = $"story{i}/storyTitlePanel/itemText";
                    // Hidden slots, as on a page with fewer stories, are skipped before their text
                    // is read.
                    if (IsShown(text) && Player.Find(text).GetComponent<TMPro.TMP_Text>().text == name)
                    {
                        // Clicking the matching slot's edit button opens that story's detail view,
                        // which the tests then inspect.
                        Do($"click story{i}/storyPreviewPanel/editButton");
                        return;
                    }
                }
            }
        }

        [Fact]
        public void MyStoriesListsEveryStoryAfterTheNewStoryItem()
        {
            OpenMyStories();
            // With no stories, the first slot holds only the create-new item and slot 1 is absent.
            Assert.True(IsShown("story0/createNewStoryPanel/createNewButton"));
            Assert.False(IsShown("story1"));

            SaveStory("Uno");
            SaveStory("Dos");
            SaveStory("Tres");
            // The list is left and reopened so it is rebuilt with the three stories saved directly
            // through the saver.
            Do("click createNewButton", "click backButton");
            // The create-new item still takes slot 0, so four items fill more than one page of
            // three: the first page holds it and two stories, the next page the third. Both page
            // dumps are concatenated before the names are looked for.
            string pages = Shown;
            Assert.True(IsShown("story0/createNewStoryPanel/createNewButton"));
            pages += Do("click nextButton");
            foreach (string name in new[] { "Uno", "Dos", "Tres" }) Assert.Contains($"itemText: \"{name}\"", pages);
        }

        [Fact]
        public void OpeningASavedStoryShowsItsNameStagesStarsAndCharacters()
        {
            SaveStory("El bosque", stages: 2, withCharacter: true);
            OpenMyStories();
            OpenStory("El bosque");

            Assert.Contains("storyNameText: \"El bosque\"", Shown);
            Assert.True(IsShown("stageEditButtons[1]"));
            Assert.False(IsShown("stageEditButtons[2]"));
            // The preview sprite comes from the 8×4 PNG saved by SaveStory, so a width of 8 shows
            // that the saved image is used.
            Assert.Equal(8, Player.Find("stagePreviews[1]").GetComponent<UnityEngine.UI.Image>().sprite.texture.width);
            Assert.True(IsShown("stars[1]/fillImage"));
            Assert.True(IsShown("stars[4]/fillImage"));
            Assert.False(IsShown("stars[0]/fillImage"));
            Assert.Contains("characterNameText: \"Lobo\"", Shown);
            // Slot 0 stays in its not-added state because the character was saved in slot_index 1.
            Assert.True(IsShown("characterSlots[0]/characterNotAddedOptionsPanel"));

            Do("click returnButton");
            Assert.True(IsShown("galleryStoriesViewer"));
        }

        [Theory]
        [InlineData(0, "continueStoryInViewButton", "StoryNamer/StoryNamerView")]
        [InlineData(1, "continueStoryInViewButton", "StoryChanges/StoryChangesView")]
        [InlineData(3, "continueStoryInViewButton", "StoryEnd/StoryEndView")]
        [InlineData(1, "stageEditButtons[0]", "ImmersiveStage/ImmersiveStageView")]
        public void ContinueOrEditGoesToTheViewTheProgressAsksFor(int stages, string button, string view)
        {
            // The number of saved stages decides where continuing leads: no stages goes to naming,
            // one to the changes view, three to the end. The edit button of stage 0 opens that
            // stage in the immersive view.
            SaveStory("Cuento", stages);
            OpenMyStories();
            OpenStory("Cuento");
            Do("click " + button);
            Assert.True(IsShown(view));
        }

        [Fact]
        public void DeleteAsksFirstThenRemovesTheStoryAndItsFiles()
        {
            int id = SaveStory("Borrable", stages: 1, withCharacter: true);
            OpenMyStories();
            OpenStory("Borrable");

            // Delete asks for confirmation first, and cancelling must leave both the folder and
            // the delete button in place.
            Do("click deleteStoryButton");
            Assert.Contains("¿Quieres borrar esta historia?", Shown);
            Do("click cancelButton");
            Assert.True(Directory.Exists(StoryFolder(id)));
            Assert.True(IsShown("deleteStoryButton"));

            Do("click deleteStoryButton", "click acceptButton");
            // After accepting, the story folder is gone and no file is left anywhere under the
            // user's images folder, including the stage image and the character pictures that
            // SaveStory wrote.
            Assert.False(Directory.Exists(StoryFolder(id)));
            Assert.Empty(Directory.GetFiles(Path.Combine(DataFolder, credential, "images"), "*", SearchOption.AllDirectories));
            Assert.DoesNotContain("Borrable", Shown);
            // With its only story gone, the list is back to the create-new item alone.
            Assert.True(IsShown("story0/createNewStoryPanel/createNewButton"));
        }

        [Fact]
        public void StartingANewStoryWritesItsFileWithTheNextId()
        {
            Do("click startButton", "click actionButton", "click startNewStoryButton");
            Assert.True(IsShown("StoryNamer/StoryNamerView/nameInputField"));
            // The last used story id is kept in PlayerPrefs, so the first new story takes id 1 and
            // its story.json starts with the default name.
            Assert.Equal(1, PlayerPrefs.GetInt("lastStoryId"));
            Assert.Contains("\"name\": \"Nueva historia\"", File.ReadAllText(Path.Combine(StoryFolder(1), "story.json")));

            // Returning and accepting leaves the list, and starting another story from it writes
            // story_2, so ids keep counting up.
            Do("click returnButton", "click acceptButton", "click createNewButton", "click startNewStoryButton");
            Assert.True(File.Exists(Path.Combine(StoryFolder(2), "story.json")));
        }

        [Fact]
        public void AnActivityIsLinkedByItsCodeAndAnUnknownCodeShowsItsError()
        {
            // The stub server project is run from two levels above the assets folder, on a port
            // from FreePort so the address is not already taken.
            string root = Path.GetDirectoryName(Path.GetDirectoryName(PrivaNia.Player.PlayerSession.FindAssetsFolder()));
            int port = FreePort();
            var start = new ProcessStartInfo("dotnet", $"run --project stubs/Server --no-build -- --urls http://127.0.0.1:{port}")
            {
                WorkingDirectory = root, RedirectStandardOutput = true, RedirectStandardError = true
            };
            using Process server = Process.Start(start);
            try
            {
                string line;
                // Reads the server's output until a line contains "Listening on", or until the
                // stream ends. Only then is the app pointed at the server, so the first request
                // does not race the server's start.
                while ((line = server.StandardOutput.ReadLine()) != null && !line.Contains("Listening on")) { }
                PointServerAt("http://127.0.0.1:" + port);

                // ABC123 is a code the stub answers with an activity, and the fetched title and
                // the use button show that it was linked.
                Do("click startButton", "click actionButton", "type activityCodeInputField ABC123", "click viewActivityButton");
                Assert.Contains("titleField: \"Un día en el bosque\"", Shown);
                Assert.True(IsShown("useActivityButton"));

                Do("click changeActivityButton", "type activityCodeInputField ABC", "click viewActivityButton");
                // An unknown code shows its error, and the positive action returns to the code
                // input on the first starter screen.
                Assert.Contains("No hay ninguna actividad con el código ABC.", Shown);
                Do("click positiveActionButton");
                Assert.True(IsShown("StoryStarter/StoryStarterView/screens[0]/activityCodeInputField"));
            }
            finally
            {
                // Kill(true) ends the whole process tree, so both the dotnet run host and the
                // server it launched stop even when an assertion fails.
                server.Kill(true);
            }
        }

        [Fact]
        public void NamingTheStorySavesTheName()
        {
            Do("click startButton", "click actionButton", "click startNewStoryButton", "type nameInputField El bosque", "click continueButton");
            // After naming, the app moves on to the video screen, and the name is already in
            // story.json.
            Assert.True(IsShown("Video/VideoScreenView"));
            Assert.Contains("\"name\": \"El bosque\"", File.ReadAllText(Path.Combine(StoryFolder(1), "story.json")));
        }

        [Fact]
        public void ABlankNameGivesTheDefaultTitle()
        {
            // The typed name is only spaces, so the saved name is the default untitled title
            // rather than blank text.
            Do("click startButton", "click actionButton", "click startNewStoryButton", "type nameInputField    ", "click continueButton");
            Assert.Contains("\"name\": \"(historia sin título)\"", File.ReadAllText(Path.Combine(StoryFolder(1), "story.json")));
        }
    }
}
