/*
 * Drives the app through one new user's whole path by sending text commands to the running player,
 * then checks both the screens shown and the files left on disk. Step pairs each batch of commands
 * with the view that must be visible afterwards, so a failure points at the batch that went wrong.
 * The single test builds three stages of one story and reads the saved phase.json files back
 * through Phase to check what was stored. It then exports the story and takes a character photo.
 * State carries over from each step to the next, so the steps cannot be reordered.
 */
using System;
using System.IO;
using PrivaNia.Communication.Model;
using UnityEngine;
using Xunit;

namespace PrivaNia.Tests
{
    /// <summary>The whole story as a new user makes it: three stages, the end, publishing and a photo.</summary>
    public class StoryFlowTests : PlayerFixture
    {
        /// <summary>Runs the commands; then the view is the one shown.</summary>
        private void Step(string view, params string[] commands)
        {
            // The commands run in order before the check, and the failure message appends the
            // whole Shown dump so the unexpected screen can be read from the test output.
            Do(commands);
            Assert.True(IsShown(view), "not shown: " + view + Environment.NewLine + Shown);
        }

        /// <summary>
        /// Reads a stage's phase.json straight from the first story of the Ana-0000 folder and
        /// deserializes it with JsonUtility, so the checks see what was saved rather than what the
        /// screen shows.
        /// </summary>
        private Phase Phase(int id) =>
            JsonUtility.FromJson<Phase>(File.ReadAllText(Path.Combine(DataFolder, "Ana-0000", "story_1", $"phase_{id}", "phase.json")));

        private static string To(Vector3 world)
        {
            // WorldToScreenPoint uses the main camera of the loaded scene, so this must be called
            // while the stage holding the dragged object is on screen.
            Vector3 screen = Camera.main.WorldToScreenPoint(world);
            // Invariant formatting keeps a dot as the decimal separator whatever the machine
            // culture, so the drag command receives the same numbers everywhere.
            return FormattableString.Invariant($"drag {screen.x} {screen.y}");
        }

        [Fact]
        public void ANewUserWritesAThreeStageStoryPublishesItAndPhotographsACharacter()
        {
            // Registration follows Start and precedes every step, and the paths read at the end
            // sit under the Ana-0000 folder.
            Player.Start();
            Register("Ana");
            Step("Video/VideoScreenView", "click startButton");
            Step("StoryNamer/StoryNamerView", "click actionButton", "click startNewStoryButton");
            // Two characters are added here: a humanoid in slot 0 and an object in slot 1. Slot 1,
            // later named Pelota, is the one dragged, checked by its saved position and
            // photographed at the end.
            Step("AddCharacter/AddCharacterView", "type nameInputField El bosque", "click continueButton", "click actionButton",
                "click storyCharacterElements[0]/characterNotAddedOptionsPanel/addCharacterButton", "click bodyTypeButtons[1]", "click Head", "click item1",
                "click saveHumanoidButton", "click storyCharacterElements[1]/characterNotAddedOptionsPanel/addCharacterButton", "click bodyTypeButtons[0]",
                "click category0", "click item0", "click saveObjectButton");
            Step("CharacterSheets/CharacterSheetsView", "click continueButton", "click actionButton");
            Step("ScenarioCatalog/ScenarioCatalogView", "type nameField Lobo", "click continueButton", "type nameField Pelota", "click continueButton");

            // Stage 1: the text, the object character moved, an element added, the music changed.
            Step("ImmersiveStage/ImmersiveStageView", "click selectScenarioButton", "toggle rightButton", "type storyInputFields[0] Había una vez un lobo",
                "toggle rightButton", "press object(Clone)", "release", "press selectionOutline", To(new Vector3(2, -1, 0)), "release",
                "press palabra", "release", "toggle leftButton", "click addElementsButton", "click category0", "click element0", "click selectElementButton");
            // The stage view must still be on screen after the element is added, and the music
            // choice is verified through the ambient line in Shown.
            Step("ImmersiveStage/ImmersiveStageView", "toggle leftButton", "click addMusicButton", "click track1", "click selectMusicButton");
            Assert.Contains("Current Ambient: plays calma", Shown);
            // Finishing the stage leads to its summary, which must carry the typed text.
            Step("StageSummary/StageSummaryView", "click finishButton");
            Assert.Contains("storyText: \"Había una vez un lobo\"", Shown);
            Step("StorySummary/StorySummaryView", "click continueButton", "click acceptButton");
            Assert.Contains("characterNameText: \"Pelota\"", Shown);
            // Only the first stage is finished at this point, so there is no edit button for a
            // second stage yet; it appears after FinishStage(1) below.
            Assert.False(IsShown("stageEditButtons[1]"));

            // Stage 2: somewhere, someone and something found first.
            Step("StoryChanges/StoryChangesView", "click continueButton", "click actionButton");
            Step("ScenarioCatalog/ScenarioCatalogView", "click goSomewhere/emptyPanel/addButton");
            Step("CharacterSheets/CharacterSheetsView", "click Night", "click selectScenarioButton", "click findSomeone/emptyPanel/addButton",
                "click bodyTypeButtons[2]", "click saveHumanoidButton");
            Step("ElementCatalog/ElementCatalogView", "type nameField Zorro", "click continueButton", "click findSomething/emptyPanel/addButton");
            Step("StoryChanges/StoryChangesView", "click category0", "click element0", "click selectElementButton");
            // The chosen scenario and the named element of the stage-2 changes both appear as node
            // texts.
            Assert.Contains("nodeText: \"Noche\"", Shown);
            Assert.Contains("nodeText: \"Zorro\"", Shown);
            Step("ImmersiveStage/ImmersiveStageView", "click continueButton");
            Assert.True(IsShown("scenarioSpawner/noche(Clone)"));
            // Three characters are expected: the two added at the start plus the humanoid saved
            // under findSomeone. The saved second stage is checked for the same count below.
            Assert.Equal(3, Player.Find("charactersContainer").transform.childCount);
            FinishStage(1, "Llegó la noche");
            Assert.True(IsShown("StorySummary/StorySummaryView/stageEditButtons[1]"));

            // Stage 3 without changes, then the end.
            Step("ImmersiveStage/ImmersiveStageView", "click continueButton", "click actionButton", "click continueButton");
            FinishStage(2, "Y se durmieron");
            Step("StoryPublish/StoryPublishView", "type storyNameField La noche del lobo", "click continueButton");

            // The three phase files are read only after the last stage is finished and the story
            // is named, so they hold the final state of each stage.
            Phase first = Phase(1), second = Phase(2), third = Phase(3);
            Assert.Equal((1, 2, "Había una vez un lobo", 2), (first.stage.id, first.music_asset_id, first.text, first.characters.Length));
            // The object was dragged to the screen point of world (2, -1, 0). Rounding to two
            // places lets the stored position match despite the round trip through screen
            // coordinates.
            Assert.Equal((2f, -1f), ((float)Math.Round(first.characters[1].position_x, 2), (float)Math.Round(first.characters[1].position_y, 2)));
            Assert.Single(first.assets);
            Assert.Equal((2, 1, "Llegó la noche", 3, 1), (second.stage.id, second.music_asset_id, second.text, second.characters.Length, second.assets.Length));
            // The third stage keeps stage id 2 like the second and has order 2, and its text is
            // the one passed to FinishStage(2).
            Assert.Equal((2, 2, "Y se durmieron"), (third.stage.id, third.order, third.text));
            // LoadImage returns true only when the bytes decode as PNG or JPG, so this checks that
            // a real stage image was written, not merely a file.
            Assert.True(new Texture2D(1, 1).LoadImage(File.ReadAllBytes(Path.Combine(DataFolder, "Ana-0000", "images", "phases", "1_2.png"))));

            // Publishing: the content of the three stages, the text and the sheets, then a photo of the object character.
            Do("click downloadContentButton", "click downloadElementsButton");
            // The elements export is checked for error text before the other two exports run.
            Assert.DoesNotContain("error:", Shown);
            Do("click downloadContentButton", "click downloadStoryButton", "click downloadContentButton", "click downloadCharactersSheetsButton");
            // The elements export groups files in one folder per stage, with the ambient sound and
            // scenario under each, and the story export holds each stage's text exactly as typed.
            string content = Path.Combine(ExportsFolder, "La noche del lobo - Elementos de la historia");
            Assert.True(File.Exists(Path.Combine(content, "1 - Aquí comienza", "Ambiente sonoro", "music2Content.wav")));
            Assert.True(File.Exists(Path.Combine(content, "3 - Aquí termina", "Escenario", "Noche.png")));
            Assert.Equal("Llegó la noche", File.ReadAllText(Path.Combine(ExportsFolder, "La noche del lobo - Historia", "2 - Algo sucede", "Texto.txt")));
            Assert.True(File.Exists(Path.Combine(ExportsFolder, "La noche del lobo - Fichas de personajes", "2 - Zorro", "Ficha de personaje.txt")));

            // Exporting the characters leaves the export tool view on screen, and the photo steps
            // below then return to the publish view.
            Step("ExportTool/ExportToolView", "click downloadContentButton", "click downloadCharactersButton");
            Assert.DoesNotContain("exception", Shown);
            Step("StoryPublish/StoryPublishView", "click characterIconButton[1]/characterAddedPanel/characterFaceButton", "click takePhotoButton",
                "click savePhotoButton", "click returnButton");
            // The photo is saved under the character's name in the exports folder and must decode
            // as an image.
            Assert.True(new Texture2D(1, 1).LoadImage(File.ReadAllBytes(Path.Combine(ExportsFolder, "Pelota.png"))));
        }
    }
}
