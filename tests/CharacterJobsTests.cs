/*
 * Drive the app through a scripted player session to check the character flow of a new story. The
 * flow covers filling and emptying the four character slots, building humanoid and object
 * characters in the editor, naming and exporting character sheets, and picking a scenario for the
 * first stage. Every test starts from the session the constructor starts, with one registered
 * user, and most reach the slots through OpenCharacterSlots before issuing clicks and typing
 * through Do. Results are checked on the rendered screen text in Shown and on the JSON and image
 * files the app writes under DataFolder and ExportsFolder.
 */
using System.IO;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;
using PrivaNia.DataHandling;
using PrivaNia.Presentation;
using UnityEngine;
using Xunit;

namespace PrivaNia.Tests
{
    /// <summary>Jobs C16–C20: character slots, the character editor, character sheets and the scenario catalog.</summary>
    public class CharacterJobsTests : PlayerFixture
    {
        /// <summary>
        /// Path prefix for the first slot's controls; tests append a panel and button name under
        /// it.
        /// </summary>
        private const string Slot0 = "storyCharacterElements[0]/";

        /// <summary>
        /// Each test gets a freshly started session with one registered user, so every navigation
        /// below begins right after registration.
        /// </summary>
        public CharacterJobsTests()
        {
            Player.Start();
            Register("Ana");
        }

        /// <summary>
        /// Reads the first file named name.json found at any depth under the user's folder.
        /// Indexing [0] throws when no such file exists, so it must run after the app has saved
        /// that file. With several characters saved, it reads just one of them.
        /// </summary>
        private string StoryFile(string name = "story") =>
            File.ReadAllText(Directory.GetFiles(Path.Combine(DataFolder, "Ana-0000"), name + ".json", SearchOption.AllDirectories)[0]);

        /// <summary>A new user starts a story and names it: the character slots come next.</summary>
        private void OpenCharacterSlots() =>
            Do("click startButton", "click actionButton", "click startNewStoryButton", "type nameInputField El bosque", "click continueButton", "click actionButton");

        /// <summary>
        /// Adds a character with the second body type and saves it unchanged; slot picks which
        /// slot's add button is pressed.
        /// </summary>
        private void AddHumanoid(int slot) =>
            Do($"click storyCharacterElements[{slot}]/characterNotAddedOptionsPanel/addCharacterButton", "click bodyTypeButtons[1]", "click saveHumanoidButton");

        [Fact]
        public void SlotsAddEditAndRemoveACharacter()
        {
            OpenCharacterSlots();
            // With no character added, the continue button is shown disabled.
            Assert.Contains("continueButton: button disabled", Shown);

            AddHumanoid(0);
            Assert.True(IsShown(Slot0 + "characterAddedOptionsPanel/editCharacterButton"));
            // Carriage returns are stripped so that a newline right after "button" proves the
            // button is no longer marked disabled.
            Assert.Contains("continueButton: button\n", Shown.Replace("\r", ""));

            Do($"click {Slot0}characterAddedOptionsPanel/editCharacterButton");
            Assert.True(IsShown("CharacterEditorView/screens[1]/saveHumanoidButton"));
            Do("click saveHumanoidButton");

            Do("click removeCharacterButton");
            Assert.Contains("¿Quieres quitar este personaje?", Shown);
            Do("click cancelButton");
            // Cancelling the confirmation keeps the character: exactly one story_character.json
            // still exists.
            Assert.Single(Directory.GetFiles(DataFolder, "story_character.json", SearchOption.AllDirectories));

            Do("click removeCharacterButton", "click acceptButton");
            // Accepting removes the character both from the story's list and from disk, and the
            // slot returns to its add state with continue disabled again.
            Assert.Contains("\"story_characters\": []", StoryFile());
            Assert.Empty(Directory.GetFiles(DataFolder, "story_character.json", SearchOption.AllDirectories));
            Assert.True(IsShown(Slot0 + "characterNotAddedOptionsPanel/addCharacterButton"));
            Assert.Contains("continueButton: button disabled", Shown);
        }

        [Fact]
        public void TheHumanoidEditorSavesTheChosenPartsWithTheirImagesAndAnEditUpdatesThem()
        {
            OpenCharacterSlots();
            // The picks are the third body type, the sixth skin colour and the second head item,
            // then in the expression tab a step back before the second item. The save below
            // expects head id 2 and expression id 1 from these picks.
            Do($"click {Slot0}characterNotAddedOptionsPanel/addCharacterButton", "click bodyTypeButtons[2]",
                "click colorToggles[5]", "click Head", "click item1", "click Expression", "click itemSelectorMenu/previousButton", "click item1", "click saveHumanoidButton");

            string saved = StoryFile("story_character");
            var skin = (CharacterColors)Player.Builder.Asset("skinColors", typeof(CharacterColors));
            // ToHtmlStringRGB yields the colour's six hex digits without a leading '#', so the
            // prefix is added to match the saved text.
            Assert.Contains("\"skin_color\": \"#" + ColorUtility.ToHtmlStringRGB(skin.colors[5]) + "\"", saved);
            // The third body type is stored as contexture id 2; the object editor test below
            // stores 0 for the first.
            Assert.Contains("\"character_contexture_id\": 2", saved);
            Assert.Contains("\"character_head\": {\n    \"id\": 2", saved.Replace("\r", ""));
            Assert.Contains("\"character_expression\": {\n    \"id\": 1", saved.Replace("\r", ""));
            // Every file in the characters image folder must decode as an image, and the next
            // assertion requires exactly two of them.
            foreach (string image in Directory.GetFiles(Path.Combine(DataFolder, "Ana-0000", "images", "characters")))
            {
                Assert.True(new Texture2D(1, 1).LoadImage(File.ReadAllBytes(image)));
            }
            Assert.Equal(2, Directory.GetFiles(Path.Combine(DataFolder, "Ana-0000", "images", "characters")).Length);

            Do($"click {Slot0}characterAddedOptionsPanel/editCharacterButton", "click Head", "click item0", "click saveHumanoidButton");
            saved = StoryFile("story_character");
            // The character keeps id 1, so editing rewrites the saved record rather than adding
            // another, while the head changes to id 1 from the first item.
            Assert.Contains("\"id\": 1,", saved);
            Assert.Contains("\"character_head\": {\n    \"id\": 1", saved.Replace("\r", ""));
        }

        [Fact]
        public void TheObjectEditorSavesTheChosenObject()
        {
            OpenCharacterSlots();
            // The first body type opens the object editor, where the first item of the first
            // category is shown by name before saving.
            Do($"click {Slot0}characterNotAddedOptionsPanel/addCharacterButton", "click bodyTypeButtons[0]", "click category0", "click item0");
            Assert.Contains("objectNameText: \"Pelota\"", Shown);
            Do("click saveObjectButton");

            string saved = StoryFile("story_character").Replace("\r", "");
            Assert.Contains("\"character_contexture_id\": 0", saved);
            Assert.Contains("\"asset\": {\n    \"id\": 1", saved);
            Assert.True(IsShown(Slot0 + "characterAddedOptionsPanel"));

            // Editing the saved object: its items are loaded already, so the tabs answer before their group has started.
            Do($"click {Slot0}characterAddedOptionsPanel/editCharacterButton", "click saveObjectButton", "click continueButton", "click actionButton");
            Assert.True(IsShown("CharacterSheetsView"));
        }

        [Fact]
        public void FourSlotsAreTheLimit()
        {
            OpenCharacterSlots();
            // Fills all four slots in turn; afterwards no add button is left on screen and four
            // character files exist.
            for (int slot = 0; slot < 4; slot++) AddHumanoid(slot);
            Assert.DoesNotContain("addCharacterButton", Shown);
            Assert.Equal(4, Directory.GetFiles(DataFolder, "story_character.json", SearchOption.AllDirectories).Length);
        }

        [Fact]
        public void SheetsNeedANameAreSavedAndDownloaded()
        {
            OpenCharacterSlots();
            AddHumanoid(0);
            // Moves on to the character sheets, where continue stays disabled until the sheet has
            // a name.
            Do("click continueButton", "click actionButton");
            Assert.Contains("continueButton: button disabled", Shown);

            Do("type nameField Lobo", "type ageField 9", "click downloadButton");
            // The download writes a folder named after the story under ExportsFolder. Inside it, a
            // subfolder named from the slot index and the character's name holds the text sheet
            // and the character's PNG.
            string sheet = File.ReadAllText(Path.Combine(ExportsFolder, "El bosque - Fichas de personajes", "0 - Lobo", "Ficha de personaje.txt"));
            Assert.Contains("- Nombre: Lobo", sheet);
            Assert.Contains("- Edad: 9", sheet);
            Assert.True(File.Exists(Path.Combine(ExportsFolder, "El bosque - Fichas de personajes", "0 - Lobo", "Lobo.png")));

            // A name made only of a space disables continue again, so a blank name counts as
            // missing.
            Do("type nameField  ");
            Assert.Contains("continueButton: button disabled", Shown);
            // Once the sheet is named again, continue leaves the sheets for the scenario catalog
            // and the name is written into the character's file.
            Do("type nameField Lobo", "click continueButton");
            Assert.True(IsShown("ScenarioCatalog/ScenarioCatalogView"));
            Assert.Contains("\"name\": \"Lobo\"", StoryFile("story_character"));
        }

        [Fact]
        public void TheLastUnfinishedSheetKeepsDownloadOffWhenChosen()
        {
            OpenCharacterSlots();
            AddHumanoid(0);
            AddHumanoid(1);
            // With two characters, the first is named and then the second is chosen. The second
            // sheet has no name yet, so download is off and continue offers the next character.
            Do("click continueButton", "click actionButton", "type nameField Lobo", "click characterSelectorButtons[1]");
            Assert.Contains("downloadButton: button disabled", Shown);
            Assert.Contains("continueButtonText: \"Continuar con próximo personaje\"", Shown);
        }

        [Fact]
        public void ASingleSheetGoesBackToTheViewThatOpenedIt()
        {
            // Saves a story with one phase directly through the platform saver, so the sheet is
            // reached from a story that already has a stage rather than from the new-story flow.
            IStorySaver saver = DataSavingUtility.CreateStorySaverForPlatform();
            saver.SaveStory("Cuento", -1, story => saver.SavePhase(new PhaseRequest { story_id = story.id, stage_id = 1, music_asset_id = 1 }, null, null), null);
            Do("click startButton", "click actionButton", "click backButton", "click story1/storyPreviewPanel/editButton", "click continueStoryInViewButton");

            // Adding a single character from this view leaves only one sheet, so no selector for a
            // second appears. Continue then returns to the StoryChanges view with the new name
            // shown.
            Do("click findSomeone/emptyPanel/addButton", "click bodyTypeButtons[1]", "click saveHumanoidButton");
            Assert.DoesNotContain("characterSelectorButtons[1]", Shown);
            Do("type nameField Zorro", "click continueButton");
            Assert.Contains("nodeText: \"Zorro\"", Shown);
            Assert.True(IsShown("StoryChanges/StoryChangesView"));
        }

        [Fact]
        public void TheChosenScenarioIsStoredOnTheStageAndTheFirstStageGoesOn()
        {
            OpenCharacterSlots();
            AddHumanoid(0);
            Do("click continueButton", "click actionButton", "type nameField Lobo", "click continueButton");
            // The catalog opens on the forest scenario; the night variant is shown on request, and
            // Day is chosen before selecting.
            Assert.Contains("scenarioNameText: \"Bosque\"", Shown);
            Assert.Contains("scenarioNameText: \"Noche\"", Do("click Night"));

            Do("click Day", "click selectScenarioButton");
            Assert.True(IsShown("ImmersiveStage/ImmersiveStageView"));
            // The selection is read back from the stage data assets: stage 0 holds the forest in
            // its day form and the music named Aventura.
            var scenarios = (StageScenariosData)Player.Builder.Asset("stageScenariosData", typeof(StageScenariosData));
            var music = (StagesMusicData)Player.Builder.Asset("stagesMusicData", typeof(StagesMusicData));
            Assert.Equal("Bosque", scenarios.data.scenariosPerStage[0].contentObject.item.name);
            Assert.Equal(ScenarioType.Day, scenarios.data.scenariosPerStage[0].contentObject.item.scenarioType);
            Assert.Equal("Aventura", music.data.musicPerStage[0].contentObject.item.name);
        }
    }
}
