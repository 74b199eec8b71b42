/*
 * Exercises the immersive stage editor through the same scripted session. A story written straight
 * through the platform saver is opened on its first stage. Pieces are then selected, moved,
 * resized, rotated, flipped and posed, the camera is panned and clamped, and the element, music
 * and character catalogs change the stage. Drags are aimed by converting world points to screen
 * coordinates. Results are checked on scene transforms, on the data assets the app fills and on
 * the saved phase.json. The last test disposes of the session and logs in again on the same
 * folders to confirm the saved stage is restored.
 */
using System;
using System.IO;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;
using PrivaNia.DataHandling;
using PrivaNia.Presentation;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

namespace PrivaNia.Tests
{
    /// <summary>Jobs D21–D30: the immersive stage, its catalogs and its summary.</summary>
    public class ImmersiveStageTests : PlayerFixture
    {
        /// <summary>
        /// Half the visible width in world units: 5 × 1920 / 1080 ≈ 9.444, which makes CameraLimit
        /// ≈ 11.056.
        /// </summary>
        private const float HalfViewWidth = 5f * 1920f / 1080f;
        /// <summary>The forest's backdrop ends at x = ±20.5, so the camera stays within ±(20.5 - HalfViewWidth).</summary>
        private const float CameraLimit = 20.5f - HalfViewWidth;

        /// <summary>
        /// Same setup as the character tests: a started session with one registered user.
        /// </summary>
        public ImmersiveStageTests()
        {
            Player.Start();
            Register("Ana");
        }

        /// <summary>
        /// Folder of the story written by SaveStory; tests look inside it for the phase and
        /// character subfolders.
        /// </summary>
        private string StoryFolder => Path.Combine(DataFolder, "Ana-0000", "story_1");

        /// <summary>
        /// A story saved earlier by the app's own saver: Lobo (slot 0, at x -3) and Oveja (slot 1, at x -6; an object
        /// character drawn by its 8×4 image when asked), and a first stage in the forest with a ball at (3, -2), the
        /// first track and its text.
        /// </summary>
        private void SaveStory(bool objectOveja = false)
        {
            // The saver's callbacks are relied on to run before each call returns. story is read
            // right after SaveStory, and characters must be filled before the phase request is
            // built.
            IStorySaver saver = DataSavingUtility.CreateStorySaverForPlatform();
            // A blank 8×4 texture encoded as PNG serves as every thumbnail, icon and stage image.
            byte[] png = new Texture2D(8, 4).EncodeToPNG();
            Story story = null;
            saver.SaveStory("Cuento", -1, s => story = s, null);
            var characters = new PhaseCharacter[2];
            for (int slot = 0; slot < 2; slot++)
            {
                // Slot 1 becomes an object character, with contexture 0 and asset 1, only when
                // objectOveja is set; otherwise both characters are contexture 1 with no asset.
                var request = new StoryCharacterRequest
                {
                    name = slot == 0 ? "Lobo" : "Oveja", slot_index = slot, character_contexture_id = slot == 1 && objectOveja ? 0 : 1,
                    asset_id = slot == 1 && objectOveja ? 1 : -1, character_head_id = 1,
                    character_face_id = 1, character_body_id = 1, character_expression_id = 0, thumb = png, icon = png,
                    thumb_file_name = $"t{slot}.png", icon_file_name = $"i{slot}.png"
                };
                // Copies the loop variable so the callback gets this slot's value rather than the
                // shared loop counter, which has moved on if the callback runs later.
                int index = slot;
                // The saved character's id links it into the phase, unscaled, at x -3 for slot 0
                // and x -6 for slot 1.
                saver.SaveStoryCharacter(request, story.id, c => characters[index] = new PhaseCharacter
                {
                    story_character_id = c.id, position_x = index == 0 ? -3 : -6, scale = 1
                }, null);
            }
            // One phase on stage 1 with music asset 1, holding a ball (asset 1) at half size at
            // (3, -2).
            var phase = new PhaseRequest
            {
                story_id = story.id, stage_id = 1, music_asset_id = 1, order = 0, text = "Había una vez", characters = characters,
                assets = new[] { new PhaseAsset { asset_id = 1, scale = 0.5f, position_x = 3, position_y = -2 } }
            };
            // The stage image needs the phase id, so it is saved inside the phase's callback.
            saver.SavePhase(phase, p => saver.SavePhaseImage(story.id, p.id, png, "s.png", null, null), null);
        }

        /// <summary>My stories → the story → edit its first stage.</summary>
        private string OpenStage(PrivaNia.Player.PlayerSession player = null)
        {
            // Defaults to the fixture's session; the reload test passes its second session
            // instead.
            player ??= Player;
            // Shown ends up holding the screen after the last command, and that is what is
            // returned.
            foreach (string command in new[] { "click story1/storyPreviewPanel/editButton", "click stageEditButtons[0]" }) Shown = player.Do(command);
            return Shown;
        }

        private string SaveStoryAndOpenStage(bool objectOveja = false)
        {
            SaveStory(objectOveja);
            // Starts the app and backs out to the story list, from where OpenStage edits the
            // story's first stage.
            Do("click startButton", "click actionButton", "click backButton");
            return OpenStage();
        }

        private Transform Piece(string path) => Player.Find(path).transform;

        /// <summary>
        /// Turns a world point into a drag command at its screen position. Invariant formatting
        /// keeps the decimal separator a point whatever the culture.
        /// </summary>
        private static string To(Vector3 world)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(world);
            return FormattableString.Invariant($"drag {screen.x} {screen.y}");
        }

        /// <summary>
        /// Compares positions or scales with a 0.01 tolerance and reports both vectors on failure.
        /// </summary>
        private static void Near(Vector3 expected, Vector3 actual) =>
            Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"expected {expected}, got {actual}");

        /// <summary>
        /// Rounds to two decimals so the float fields read from phase.json can be compared exactly
        /// inside tuples.
        /// </summary>
        private static float R(float value) => (float)Math.Round(value, 2);

        private static float CameraX => Camera.main.transform.position.x;

        /// <summary>
        /// Fetches a data asset by name from the session's builder, cast to the requested type.
        /// </summary>
        private T Asset<T>(string name) where T : ScriptableObject => (T)Player.Builder.Asset(name, typeof(T));

        [Fact]
        public void TheStageOpensWithItsCharactersScenarioObjectsMusicAndText()
        {
            Shown = SaveStoryAndOpenStage();

            Transform lobo = Piece("character(Clone)#1"), ball = Piece("object(Clone)");
            Near(new Vector3(-3, 0, 0), lobo.position);
            Near(Vector3.one, lobo.localScale);
            Near(new Vector3(-6, 0, 0), Piece("character(Clone)#2").position);
            // Head 1 was saved for Lobo, so his head renderer must show the very sprite held by
            // head1Content.
            Assert.Same(Asset<CharacterHeadContentData>("head1Content").sprite, lobo.GetComponentInChildren<CharacterBody>().Head.sprite);
            Near(new Vector3(3, -2, 0), ball.position);
            Near(Vector3.one * 0.5f, ball.localScale);
            Assert.Same(Asset<ElementContentData>("element1Content").fullSprite, ball.GetComponentInChildren<SpriteRenderer>().sprite);
            Assert.True(IsShown("scenarioSpawner/bosque(Clone)"));
            // Music asset 1 plays as the ambient track.
            Assert.Contains("Ambient: plays aventura", Shown);

            Do("toggle rightButton");
            // The right panel shows the stage text; the left one, after the next toggle, lists the
            // characters.
            Assert.Contains("storyInputFields[0]: input \"Había una vez\"", Shown);
            Do("toggle leftButton", "click addCharactersButton");
            Assert.Contains("characterNameText: \"Oveja\"", Shown);
        }

        [Fact]
        public void FinishStaysDisabledWhileTheStageTextIsEmpty()
        {
            SaveStoryAndOpenStage();
            // Typing a lone space leaves the text blank, which keeps finish disabled.
            Do("toggle rightButton", "type storyInputFields[0] ");
            Assert.Contains("finishButton: button disabled", Shown);

            Do("type storyInputFields[0] Había una vez un lobo");
            Assert.Contains("finishButton: button\n", Shown.Replace("\r", ""));
            Do("click finishButton");
            Assert.Contains("storyText: \"Había una vez un lobo\"", Shown);
        }

        [Fact]
        public void APieceIsSelectedMovedResizedRotatedFlippedAndDeselected()
        {
            SaveStoryAndOpenStage();
            Transform ball = Piece("object(Clone)");

            Do("press object(Clone)", "release");
            // A press and release on the ball selects it: the outline appears, and finish is
            // disabled while something is selected.
            Assert.Contains("selectionOutline: handle", Shown);
            Assert.Contains("finishButton: button disabled", Shown);

            Do("press selectionOutline", To(new Vector3(1, -2, 0)), "release");
            // Dragging the outline moves the ball's centre to the pointer's world point.
            Near(new Vector3(1, -2, 0), ball.position);

            // The dragged corner follows the pointer: half the new size is its distance from the centre.
            Do("press topRightControl", To(new Vector3(1.75f, -1.25f, 0)), "release");
            // From the centre (1, -2) the corner is 0.75 away on each axis, so the new size is
            // 1.5; z keeps the 0.5 saved with the piece.
            Near(new Vector3(1.5f, 1.5f, 0.5f), ball.localScale);

            // A quarter turn around the centre, from the top-left corner to the bottom-left one.
            Do("press rotationControl", To(new Vector3(0.25f, -2.75f, 0)), "release");
            // Relative to the centre, the top-left corner lies at (-0.75, 0.75) and the pointer at
            // (-0.75, -0.75), a 90° counterclockwise turn.
            Assert.Equal(90f, ball.eulerAngles.z, 2);

            Do("press flipControl", "release");
            // Flipping negates only the x scale.
            Near(new Vector3(-1.5f, 1.5f, 0.5f), ball.localScale);

            Do("press bosque(Clone)", "release");
            // Pressing the scenario clears the selection and re-enables finish.
            Assert.DoesNotContain("selectionOutline", Shown);
            Assert.Contains("finishButton: button\n", Shown.Replace("\r", ""));
        }

        [Fact]
        public void AnObjectCharacterIsPickedWithinItsOwnImage()
        {
            SaveStoryAndOpenStage(objectOveja: true);
            Transform oveja = Piece("charactersContainer/object(Clone)");
            // The collider matches the 8×4 pixel image: 0.08 × 0.04 units, a hundredth of a unit
            // per pixel.
            Near(new Vector3(0.08f, 0.04f, 0), oveja.GetComponent<BoxCollider2D>().bounds.size);
        }

        [Fact]
        public void ACharactersLimbIsPosedWithItsKnob()
        {
            SaveStoryAndOpenStage();
            Do("press character(Clone)#1", "release");
            CharacterBody body = Piece("character(Clone)#1").GetComponentInChildren<CharacterBody>();
            // The hand joint's position is taken before posing and is the reference for both drags
            // below.
            Vector3 joint = body.RightHandJoint.position;

            Do("press rightHandKnob", To(joint + new Vector3(1, 1, 0)), "release");
            // The hand's target follows the knob to one unit up and to the right of the joint.
            Near(joint + new Vector3(1, 1, 0), body.RightHandTarget.position);

            // The knob's rotator turns the target around itself: from the joint's side a quarter turn on.
            Do("press rightHandKnobRotator", To(body.RightHandTarget.position + new Vector3(1, -1, 0)), "release");
            // Seen from the target, the joint lies toward (-1, -1) at 225° and the pointer toward
            // (1, -1) at 315°, hence the 90° turn.
            Assert.Equal(90f, body.RightHandTarget.eulerAngles.z, 2);
        }

        [Fact]
        public void TheCameraPansByKeysDragAndMinimapAndFocusesOnACharacter()
        {
            SaveStoryAndOpenStage();
            Do("key RightArrow");
            // One arrow press moves the camera 5/30 ≈ 0.167 units.
            Assert.Equal(5f / 30f, CameraX, 3);

            // The stage point taken (x 0) stays under the pointer, moved 540 px (5 units) to the left.
            Do("press bosque(Clone)", "drag 420 540", "release");
            // 960 − 420 = 540 px left of the screen centre, so the camera centre ends 5 units to
            // the right of x 0.
            Assert.Equal(5f, CameraX, 2);

            Do("press minimapSlider", "slide minimapSlider 0", "release");
            // The slider's 0 end maps to the left limit, −CameraLimit ≈ −11.06.
            Assert.Equal(-CameraLimit, CameraX, 2);

            Do("toggle leftButton", "click addCharactersButton", "click characterSlots[0]/characterAddedPanel/characterFaceButton");
            // The face button centres the camera on Lobo at x −3 and selects him, with no pop-up
            // left open.
            Assert.Equal(-3f, CameraX, 2);
            Assert.Contains("selectionOutline: handle", Shown);
            Assert.DoesNotContain("popUpPanel", Shown);
        }

        [Fact]
        public void AnElementFromTheCatalogLandsWhereTheCameraLooks()
        {
            SaveStoryAndOpenStage();
            // The left arrow moves the camera to x −5/30 before the catalog is opened.
            Do("key LeftArrow", "toggle leftButton", "click addElementsButton", "click category0");
            Assert.Contains("elementNameText: \"Pelota\"", Shown);

            Do("click element0", "click selectElementButton");
            Transform added = Piece("object(Clone)#2");
            // The new element lands at the camera's centre, x −5/30, while the ball already on
            // stage keeps its place.
            Near(new Vector3(-5f / 30f, 0, 0), added.position);
            Assert.Same(Asset<ElementContentData>("element1Content").fullSprite, added.GetComponentInChildren<SpriteRenderer>().sprite);
            Near(new Vector3(3, -2, 0), Piece("object(Clone)#1").position);
        }

        [Fact]
        public void TheMusicCatalogChangesTheStagesMusic()
        {
            SaveStoryAndOpenStage();
            Do("toggle leftButton", "click addMusicButton", "click track1");
            // Choosing a track in the catalog already plays it as a preview before it is selected.
            Assert.Contains("Current Ambient: plays calma", Shown);

            Do("click selectMusicButton");
            Assert.True(IsShown("ImmersiveStage/ImmersiveStageView"));
            Assert.Contains("Current Ambient: plays calma", Shown);
            // After selection, the first stage's music points at object id 2.
            Assert.Equal(2, Asset<StagesMusicData>("stagesMusicData").data.musicPerStage[0].ObjectId);
        }

        [Fact]
        public void ReturningFromTheMusicCatalogAfterSeveralPreviewsBringsBackTheMusicBeforeThem()
        {
            // Builds a story entirely through the UI: a new story, one humanoid named Lobo, and
            // the scenario the catalog opens on. It ends on the stage with its first music
            // playing.
            Do("click startButton", "click actionButton", "click startNewStoryButton", "type nameInputField El bosque", "click continueButton",
                "click actionButton", "click addCharacterButton#1", "click bodyTypeButtons[1]", "click saveHumanoidButton", "click continueButton",
                "click actionButton", "type nameField Lobo", "click continueButton", "click selectScenarioButton", "click bigNotificationDismissButton");
            Assert.Contains("Current Ambient: plays aventura", Shown);

            Do("toggle leftButton", "click addMusicButton", "click track1", "click track0", "click returnButton");
            // Previewing two tracks and returning without selecting restores the music from before
            // the first preview.
            Assert.Contains("Current Ambient: plays aventura", Shown);
        }

        [Fact]
        public void ATrackThatFailedToLoadLoadsWhenChosenAgain()
        {
            SaveStoryAndOpenStage();
            // The second track's download fails once: the error screen shows, then retrying loads it.
            var resolve = AssetReference.AssetResolver;
            // The resolver is swapped for one that yields null for music2Content and restored
            // straight after the failing click, so the retry from the error screen goes through
            // the normal resolver.
            AssetReference.AssetResolver = (name, type) => name == "music2Content" ? null : resolve(name, type);
            Do("toggle leftButton", "click addMusicButton", "click track1");
            AssetReference.AssetResolver = resolve;
            Do("click positiveActionButton", "click track1");
            Assert.Contains("Current Ambient: plays calma", Shown);
        }

        [Fact]
        public void CharactersOnStageAreHiddenGivenAnExpressionAndRemoved()
        {
            SaveStoryAndOpenStage();
            Transform lobo = Piece("character(Clone)#1"), oveja = Piece("character(Clone)#2");
            Do("toggle leftButton", "click addCharactersButton", "click characterSlots[1]/characterAddedPanel/visibilityToggle");
            // Turning off slot 1's visibility deactivates Oveja's object, and no expression
            // buttons show until an expression change is asked for.
            Assert.False(oveja.gameObject.activeSelf);
            Assert.False(IsShown("expressionButtons[3]"));

            Do("click characterSlots[0]/characterAddedPanel/changeExpressionButton", "click expressionButtons[3]");
            // Expression 3 of the face saved for Lobo is now the sprite on his face renderer.
            Assert.Same(Asset<CharacterFaceContentData>("face1Content").facialExpressions[3], lobo.GetComponentInChildren<CharacterBody>().Face.sprite);

            Do("click characterSlots[1]/characterAddedPanel/removeCharacterButton", "click acceptButton");
            // Unity's == treats a destroyed object as null, so this checks Oveja was destroyed;
            // her saved folder is deleted too, while Lobo remains.
            Assert.True(oveja == null);
            Assert.False(Directory.Exists(Path.Combine(StoryFolder, "story_character_2")));
            Assert.True(IsShown("characterSlots[1]/characterNotAddedPanel/addNewButton"));
            Assert.True(lobo != null);
        }

        [Fact]
        public void ReturningWithoutSavingBringsBackTheSavedStageAfterACleanUp()
        {
            SaveStoryAndOpenStage();
            Do("toggle leftButton", "click cleanStageButton", "click acceptButton");
            // Cleaning empties the stage; returning without saving and reopening brings back the
            // saved ball and Lobo at their saved positions.
            Assert.False(IsShown("object(Clone)"));

            Do("click returnButton", "click acceptButton", "click stageEditButtons[0]");
            Near(new Vector3(3, -2, 0), Piece("object(Clone)").position);
            Near(new Vector3(-3, 0, 0), Piece("character(Clone)#1").position);
        }

        [Fact]
        public void ACharacterRemovedOnTheStageStaysRemovedAfterReturningWithoutSaving()
        {
            SaveStoryAndOpenStage();
            // The removal reached disk at once, so returning without saving does not bring the
            // character back.
            Do("toggle leftButton", "click addCharactersButton", "click characterSlots[1]/characterAddedPanel/removeCharacterButton", "click acceptButton");
            Do("click returnButton", "click acceptButton", "click stageEditButtons[0]", "toggle leftButton", "click addCharactersButton");
            // GetComponentsInChildren skips inactive objects by default, so this counts the active
            // characters present: only Lobo.
            Assert.Single(Player.Find("charactersContainer").GetComponentsInChildren<CharacterBody>());
            Assert.True(IsShown("characterSlots[1]/characterNotAddedPanel/addNewButton"));
        }

        [Fact]
        public void ACharacterIsAddedAndEditedThroughTheCharacterEditorAndBackOnTheStage()
        {
            SaveStoryAndOpenStage();
            // The ball is moved first so the test can check that a trip through the character
            // editor leaves unsaved stage changes in place.
            Do("press object(Clone)", "release", "press selectionOutline", To(new Vector3(1, -2, 0)), "release");
            Do("toggle leftButton", "click addCharactersButton", "click characterSlots[2]/characterNotAddedPanel/addNewButton", "click bodyTypeButtons[1]",
                "click saveHumanoidButton", "type nameField Zorro", "click continueButton");
            // Three character bodies: the two saved ones and the new one.
            Assert.Equal(3, Player.Find("charactersContainer").GetComponentsInChildren<CharacterBody>().Length);
            Near(new Vector3(1, -2, 0), Piece("object(Clone)").position);

            Do("toggle leftButton", "click addCharactersButton", "click characterSlots[0]/characterAddedPanel/editCharacterButton", "click Head", "click item1",
                "click saveHumanoidButton");
            Assert.True(IsShown("ImmersiveStage/ImmersiveStageView"));
            // Picking the second head item gives Lobo head 2's sprite once back on the stage view.
            Assert.Same(Asset<CharacterHeadContentData>("head2Content").sprite, Piece("character(Clone)#1").GetComponentInChildren<CharacterBody>().Head.sprite);
            Do("toggle leftButton", "click addCharactersButton");
            Assert.Contains("characterNameText: \"Zorro\"", Shown);
        }

        [Fact]
        public void AFoundWordPopsUpOnceAndStaysInMyStory()
        {
            SaveStoryAndOpenStage();
            Do("wait 6");
            // After six seconds a found word pops up and is also listed in the text panel.
            Assert.Contains("textMesh: \"árbol\"", Shown);
            Do("toggle rightButton");
            Assert.Contains("text: \"árbol\"", Shown);

            Do("click returnButton", "click acceptButton", "click stageEditButtons[0]", "toggle rightButton", "wait 6");
            // On a reopened stage the word does not pop up again, and the list still holds a
            // single entry.
            Assert.DoesNotContain("textMesh", Shown);
            Assert.Single(Player.Find("wordListContainer").GetComponentsInChildren<TMPro.TMP_Text>());
        }

        [Fact]
        public void ResizingIsClampedAndKeepsTheAspect()
        {
            SaveStoryAndOpenStage();
            Transform ball = Piece("object(Clone)");
            Do("press object(Clone)", "release");

            // Dragged sideways only, the lower side is raised to the other: both grow alike.
            Do("press topRightControl", To(new Vector3(3.75f, -1.75f, 0)), "release");
            // From the centre (3, -2) the pointer is 0.75 right and 0.25 up; the larger offset is
            // used for both sides, giving 1.5.
            Near(new Vector3(1.5f, 1.5f, 0.5f), ball.localScale);
            Do("press topRightControl", To(new Vector3(8, 3, 0)), "release");
            // An offset of 5 would give 10, which is clamped to 2.
            Near(new Vector3(2, 2, 0.5f), ball.localScale);
            Do("press topRightControl", To(new Vector3(2, -3, 0)), "release");
            // Pointing below and to the left of the centre shrinks the piece to the 0.1 minimum.
            Near(new Vector3(0.1f, 0.1f, 0.5f), ball.localScale);

            // A flipped piece stays mirrored.
            Do("press flipControl", "release", "press topRightControl", To(new Vector3(3.5f, -1.5f, 0)), "release");
            // An offset of 0.5 gives size 1, and x stays negative after the flip.
            Near(new Vector3(-1, 1, 0.5f), ball.localScale);
        }

        [Fact]
        public void AMovedPieceKeepsItsCentreInView()
        {
            SaveStoryAndOpenStage();
            Transform ball = Piece("object(Clone)");
            Do("press object(Clone)", "release", "press selectionOutline", "drag 1284 -500", "release");
            // With the camera at 0 and 108 px per unit, screen x 1284 is world x 3. With the
            // pointer below the screen, the centre stays at y −5, the bottom edge of the view.
            Near(new Vector3(3, -5, 0), ball.position);

            // Held at the right edge, the stage scrolls along to its end; the piece stays on the view's edge.
            Do("press selectionOutline", "drag 2500 324", "release");
            Assert.Equal(CameraLimit, CameraX, 2);
            // Screen y 324 is 216 px, or 2 units, below the centre, so y is −2. x ends at
            // CameraLimit + HalfViewWidth = 20.5, the backdrop's edge.
            Near(new Vector3(CameraLimit + HalfViewWidth, -2, 0), ball.position);
        }

        [Fact]
        public void TheCameraStaysWithinTheScenario()
        {
            SaveStoryAndOpenStage();
            Do("press bosque(Clone)", "drag -3000 540", "release");
            // Dragging the scenario far to the left pushes the camera to its right limit, which
            // the minimap slider shows as 1.
            Assert.Equal(CameraLimit, CameraX, 2);
            Assert.Contains("minimapSlider: slider 1,", Shown);

            // A far right drag reaches the left limit, and a left arrow press there moves the
            // camera no further.
            Do("press bosque(Clone)", "drag 5000 540", "release", "key LeftArrow");
            Assert.Equal(-CameraLimit, CameraX, 2);
            Assert.Contains("minimapSlider: slider 0,", Shown);
        }

        [Fact]
        public void SavingAnEditedStageUpdatesItsPhaseAndReopeningRestoresIt()
        {
            SaveStoryAndOpenStage();
            // These are the same ball edits as the manipulation test: moved to (1, -2), sized 1.5,
            // turned 90° and flipped.
            Do("press object(Clone)", "release", "press selectionOutline", To(new Vector3(1, -2, 0)), "release",
                "press topRightControl", To(new Vector3(1.75f, -1.25f, 0)), "release",
                "press rotationControl", To(new Vector3(0.25f, -2.75f, 0)), "release", "press flipControl", "release");
            Do("press character(Clone)#1", "release");
            Vector3 joint = Piece("character(Clone)#1").GetComponentInChildren<CharacterBody>().RightHandJoint.position;
            // Lobo's right hand is posed one unit up and right of its joint, Lobo is flipped, and
            // then the selection is cleared.
            Do("press rightHandKnob", To(joint + new Vector3(1, 1, 0)), "release", "press flipControl", "release", "press bosque(Clone)", "release");
            // Oveja is hidden and Lobo is given expression 2.
            Do("toggle leftButton", "click addCharactersButton", "click characterSlots[1]/characterAddedPanel/visibilityToggle",
                "click characterSlots[0]/characterAddedPanel/changeExpressionButton", "click expressionButtons[2]", "click dismissButton");
            Do("click addMusicButton", "click track1", "click selectMusicButton");
            Do("click finishButton", "click continueButton", "click acceptButton");

            // The saved phase is read straight from disk with JsonUtility.
            Phase phase = JsonUtility.FromJson<Phase>(File.ReadAllText(Path.Combine(StoryFolder, "phase_1", "phase.json")));
            Assert.Equal(2, phase.music_asset_id);
            // Changing Lobo's expression brought the camera to him.
            Assert.Equal(-3f, phase.stage_position_x, 3);
            PhaseAsset ball = phase.assets[0];
            // The saved scale is a single positive value, 1.5, while the flip is stored separately
            // as horizontal_flip.
            Assert.Equal((1f, -2f, 1.5f, 90f, 1), (R(ball.position_x), R(ball.position_y), R(ball.scale), R(ball.rotation), ball.horizontal_flip));
            PhaseCharacter lobo = phase.characters[0], oveja = phase.characters[1];
            // The hand is saved as (1, 1), matching the local offset restored on reopening.
            Assert.Equal((1, 2, 0, 1f, 1f), (lobo.horizontal_flip, lobo.expression_id, lobo.is_hidden, R(lobo.right_hand_position_x), R(lobo.right_hand_position_y)));
            Assert.Equal(1, oveja.is_hidden);
            Assert.EndsWith("1_0.png", phase.images[0].file_url);

            // The first session is disposed of, and a new one on the same folders logs in, so
            // everything checked next comes from disk.
            Player.Dispose();
            using var again = new PrivaNia.Player.PlayerSession(DataFolder, ExportsFolder);
            again.Start();
            again.Do("type loginInputField Ana-0000");
            again.Do("click loginButton");
            Assert.Contains("Ambient: plays calma", OpenStage(again));
            // The camera reopens where it was saved, on Lobo.
            Assert.Equal(-3f, CameraX, 3);
            Transform ballAgain = again.Find("object(Clone)").transform, loboAgain = again.Find("character(Clone)").transform;
            Near(new Vector3(1, -2, 0), ballAgain.position);
            // On reload the saved 1.5 applies to z as well, where editing had left z at 0.5.
            Near(new Vector3(-1.5f, 1.5f, 1.5f), ballAgain.localScale);
            Assert.Equal(90f, ballAgain.eulerAngles.z, 2);
            // Lobo comes back flipped, with an x scale of −1.
            Near(new Vector3(-1, 1, 1), loboAgain.localScale);
            CharacterBody body = loboAgain.GetComponentInChildren<CharacterBody>();
            Near(new Vector3(1, 1, 0), body.RightHandTarget.localPosition);
            Assert.Same(((CharacterFaceContentData)again.Builder.Asset("face1Content", null)).facialExpressions[2], body.Face.sprite);
            // Oveja was saved hidden, so only Lobo's body is found among the active children.
            Assert.Single(again.Find("charactersContainer").GetComponentsInChildren<CharacterBody>());
        }
    }
}
