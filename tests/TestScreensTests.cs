/*
 * Opens each developer test scene by name with Player.Start and checks it through the same text
 * commands and dump used for the app's screens. Start and Do return the printed output, which
 * several tests search instead of reading Shown. Get fetches a component from an object found by
 * path, for values the dump does not carry, such as colors, clips, sizes and video URLs. Files
 * written by scenes are read back and decoded to prove they are images, and the capture test
 * deletes its output folder afterwards.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace PrivaNia.Tests
{
    /// <summary>Job H47: the developer test screens of src/Tests, each loaded as a scene of its own.</summary>
    public class TestScreensTests : PlayerFixture
    {
        /// <summary>
        /// Combines Player.Find with GetComponent, so T must be a component type present on the
        /// found object.
        /// </summary>
        private T Get<T>(string path) => Player.Find(path).GetComponent<T>();

        [Fact]
        public void AchievementTestFillsTheCardAndLocksIt()
        {
            Player.Start("AchievementTest");
            // Filling writes the sample title. Toggling the lock hides the icon, and toggling it
            // again restores it.
            Assert.Contains("titleField: \"Ejemplo\"", Do("click fillButton"));
            Do("toggle lockToggle");
            Assert.False(IsShown("achievementView/icon"));
            Do("toggle lockToggle");
            Assert.True(IsShown("achievementView/icon"));
        }

        [Fact]
        public void AddressablesTestShowsTheLoadedElementAndPlaysItsSound()
        {
            Assert.Contains("text: \"demoElementContent\"", Player.Start("AddressablesTest"));
            Do("click playSoundButton");
            // The one-shot clip takes its name from the loaded element with a .sound suffix.
            Assert.Equal("demoElementContent.sound", Get<AudioSource>("AddressablesTest").lastOneShotClip.name);
        }

        [Fact]
        public void AndroidGallerySaverSavesTheImageAndOpensIt()
        {
            Player.Start("AndroidGallerySaver");
            // The saver writes into a fixed subfolder of the exports folder and then opens the
            // file, which appears as an OpenURL line in the output.
            string path = Path.Combine(ExportsFolder, "Historias para armar", "Personajes", "Test_Image.png");
            Assert.Contains("OpenURL: " + path, Do("click saveButton"));
            var image = new Texture2D(1, 1);
            Assert.True(image.LoadImage(File.ReadAllBytes(path)));
            // Decoding proves the saved file is a real image, 100 pixels wide.
            Assert.Equal(100, image.width);
        }

        [Fact]
        public void AndroidVideoPlaybackTestPlaysTheChosenVideoInThePlayerOrFullScreen()
        {
            Player.Start("AndroidVideoPlaybackTest");
            // b1 plays inside the scene's own video player, using the B1 webm URL.
            Assert.Contains("videoPlayerController: video playing", Do("click b1Button"));
            Assert.EndsWith("/EXPORT_PLATAFORMA_B_1/HISTORIAS_PARA_ARMAR_ASISTENCIAS_T01C01_PLATAFORMA_B1.webm", Get<VideoPlayer>("videoPlayerController").url);
            // With full screen toggled, a2 goes to the full-screen movie instead. Its output names
            // an https URL, a black background and full controls, while the in-scene player keeps
            // its B1 URL.
            Assert.Contains("fullScreenMovie: plays https://", Do("toggle fullscreenToggle", "click a2Button"));
            Assert.Contains("/EXPORT_PLATAFORMA_A_2/HISTORIAS_PARA_ARMAR_ASISTENCIAS_T01C01_PLATAFORMA_A2.mp4 on #000000, Full controls", Shown);
            Assert.EndsWith("B1.webm", Get<VideoPlayer>("videoPlayerController").url);
        }

        [Fact]
        public void CharacterCaptureTestWritesTheCaptureOnSpace()
        {
            Player.Start("CharacterCaptureTest");
            // The capture goes to Test Images under Application.dataPath, and the finally block
            // deletes that folder so it does not remain after the test.
            string folder = Path.Combine(Application.dataPath, "Test Images");
            try
            {
                // Pressing Space writes image.png there and opens it, and the decoded image must
                // be 100 pixels high.
                Assert.Contains("OpenURL: " + folder + "/image.png", Do("key Space"));
                var image = new Texture2D(1, 1);
                Assert.True(image.LoadImage(File.ReadAllBytes(Path.Combine(folder, "image.png"))));
                Assert.Equal(100, image.height);
            }
            finally
            {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ColorSelectorTestLoadsTheColorsAndTintsTheImage()
        {
            Player.Start("ColorSelectorTest");
            Do("click loadExternalColorsButton");
            // After the external colors load there is no color2 toggle, and choosing color1 sets
            // the test image to pure blue, (0, 0, 1, 1).
            Assert.False(IsShown("color2"));
            Do("toggle color1");
            Assert.Equal(new Color(0, 0, 1, 1), Get<Image>("testImage").color);
        }

        [Fact]
        public void ElementPreviewerMenuTestLogsEachPreviewChange()
        {
            // The previewer starts on Cabeza 1 and logs each change. Two next clicks reach Cabeza
            // 3, after which nextButton is disabled and the next-preview panel is hidden.
            Assert.Contains("log: Text: Cabeza 1", Player.Start("ElementPreviewerMenuTest"));
            Do("click nextButton");
            Assert.Contains("log: Text: Cabeza 3", Do("click nextButton"));
            Assert.Contains("nextButton: button disabled", Shown);
            Assert.False(IsShown("nextPreviewElement/previewPanel"));
        }

        [Fact]
        public void ElementPreviewerMenuShowsTheLastItemForAHighlightPastTheEnd()
        {
            Player.Start("ElementPreviewerMenuTest");
            // Builds the three head items from assets by name and casts each one to IMenuItemData,
            // the type LoadItems takes.
            var heads = new[] { "demoCabeza1", "demoCabeza2", "demoCabeza3" }.Select(name => (IMenuItemData)Player.Builder.Asset(name, null)).ToList();
            // With three items, a highlight of 3 is one past the last index, 2, and the menu must
            // fall back to the last item, Cabeza 3.
            Get<ElementPreviewerMenu>("previewElementMenu").LoadItems(heads, 3);
            Assert.Contains("log: Text: Cabeza 3", Do("show"));
        }

        [Fact]
        public void ErrorDataTestOpensTheErrorScreenOverItAndCloses()
        {
            Player.Start("ErrorDataTest");
            // The typed title and button text fill the error screen, which opens over the test
            // scene; the positive action closes it and leaves the scene's load button visible.
            Do("type testErrorTitleField Falló", "type testErrorButtonTextField Cerrar", "click loadErrorButton");
            Assert.Contains("titleField: \"Falló\"", Shown);
            Assert.Contains("positiveActionButtonText: \"Cerrar\"", Shown);
            Do("click positiveActionButton");
            Assert.False(IsShown("ErrorScreenView"));
            Assert.True(IsShown("loadErrorButton"));
        }

        [Fact]
        public void ItemSelectorMenuTestSelectsAndPages()
        {
            Player.Start("ItemSelectorMenuTest");
            // item1 is the second item, so selecting it logs Cabeza 2; one page forward shows page
            // 2 with Cabeza 3.
            Assert.Contains("log: Text: Cabeza 2", Do("click item1"));
            Do("click nextButton");
            Assert.Contains("currentPageText: \"2\"", Shown);
            Assert.Contains("itemText: \"Cabeza 3\"", Shown);
        }

        [Fact]
        public void ItemSelectorMenuTestShowsThePageAskedForWhileTheLastOneStillSlides()
        {
            Player.Start("ItemSelectorMenuTest");
            // Player.Click and MoveToPage run with no wait in between, so page 0 is asked for
            // while the slide to page 2 is still running. After a second only page 1 may be shown,
            // with no trace of Cabeza 3.
            Player.Click(Player.Find("nextButton"));
            Get<ItemSelectorMenu>("itemSelectorMenu").MoveToPage(0);
            Do("wait 1");
            Assert.Contains("currentPageText: \"1\"", Shown);
            Assert.Contains("itemText: \"Cabeza 1\"", Shown);
            Assert.DoesNotContain("Cabeza 3", Shown);
        }

        [Fact]
        public void LocutionListTestMakesAButtonPerClipThatPlaysIt()
        {
            Assert.Contains("label: \"demoLocucion2\"", Player.Start("LocutionListTest"));
            // One button is cloned per clip, and the clone addressed as #2 must set demoLocucion2
            // on the locution audio source.
            Do("click locutionButtonTemplate(Clone)#2");
            Assert.Equal("demoLocucion2", Get<AudioSource>("Audio Source Locutions").clip.name);
        }

        [Fact]
        public void MousePositionMovesTheHelpCursorToThePointer()
        {
            Player.Start("MousePosition");
            Do("drag 1440 810", "wait 3");
            // After three seconds, the cursor must sit at the world point under screen position
            // (1440, 810), moved one unit along z, within 0.05 world units.
            Vector3 expected = Camera.main.ScreenToWorldPoint(new Vector3(1440, 810, 0)) + new Vector3(0, 0, 1);
            Assert.True(Vector3.Distance(expected, Player.Find("helpCursor").transform.position) < 0.05f);
        }

        [Fact]
        public void MyStoryPopupViewTestAddsTypedWordsToTheList()
        {
            Player.Start("MyStoryPopupViewTest");
            // Adding twice with one typed word leaves a single chip, since the field is emptied
            // after the first add, as the input check below confirms.
            Do("type inputField casa", "click addWordButton", "click addWordButton");
            // Carriage returns are removed so the expected chip-and-text layout of the dump
            // matches with either line ending.
            Assert.Contains("wordChip(Clone)\n          text: \"casa\"", Shown.Replace("\r", ""));
            Assert.Equal(1, Player.Find("wordListContainer").transform.childCount);
            Assert.Contains("inputField: input \"\"", Shown);
        }

        [Fact]
        public void NotificationSystemTestShowsAndClosesNotifications()
        {
            Player.Start("NotificationSystemTest");
            Do("type descriptionInput Leer un cuento", "click addLocalAchievementButton");
            // The local achievement shows the typed description lowercased and in bold: "Leer un
            // cuento" becomes <b>leer un cuento</b>.
            Assert.Contains("descriptionText: \"Objetivo cumplido: <b>leer un cuento</b>\"", Shown);
            // Closing through the button addressed as #1 removes the achievement notification,
            // while the help notification stays with its typed title.
            Do("type titleInput Ayuda", "click addHelpButton", "click closeButton#1");
            Assert.DoesNotContain("Objetivo cumplido", Shown);
            Assert.Contains("titleText: \"Ayuda\"", Shown);
        }

        [Fact]
        public void SpriteBoundsAdapterSizesTheTargetFromTheBounds()
        {
            Player.Start("SpriteBoundsAdapter");
            // The target's SpriteRenderer size must be 1.5 by 2 once the adapter has run.
            Assert.Equal(new Vector2(1.5f, 2f), Get<SpriteRenderer>("target").size);
        }

        [Fact]
        public void StoryContainerXSViewTestShowsTheStageAndItsStars()
        {
            Player.Start("StoryContainerXSViewTest");
            // A slider value of 2.5 labels the container as stage 2 and marks only steps[1] in
            // progress; a toggled star then shows stars[1] of step2 but not stars[0].
            Assert.Contains("stageLabel: \"Etapa *2*\"", Do("slide stageSlider 2.5"));
            Assert.False(IsShown("steps[0]/inprogressGO"));
            Assert.True(IsShown("steps[1]/inprogressGO"));
            Do("toggle star1");
            Assert.True(IsShown("step2/stars[1]"));
            Assert.False(IsShown("step2/stars[0]"));
        }

        [Fact]
        public void WordPopupTestShowsTheWordAtThePointerOnSpace()
        {
            Player.Start("WordPopupTest");
            Do("drag 960 540");
            // With the pointer at (960, 540), Space shows the word under it, and three seconds
            // later the popup is gone.
            Assert.Contains("textMesh: \"Example\"", Do("key Space"));
            Do("wait 3");
            Assert.False(IsShown("wordPopup"));
        }
    }
}
