/*
 * Runs the server built from stubs/Server as a local dotnet process, one per test class, then
 * drives AuthenticatorOnline, StorySaverOnline, StoryLoaderOnline, ContentExporterOnline and the
 * ServerCommunicationManager singleton against it through the player. Each test's constructor
 * points the URL asset's Endpoints entry at that server, and each call is awaited by running
 * player frames until one of its callbacks fires. AnsweringWith points the asset at a local
 * HttpListener with one fixed reply, so the error paths can be checked.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using PrivaNia.Common;
using PrivaNia.Communication;
using PrivaNia.Communication.Model;
using Activity = PrivaNia.Communication.Model.Activity;
using PrivaNia.Communication.Requests;
using PrivaNia.Communication.Responses;
using PrivaNia.DataHandling.Online;
using UnityEngine;
using Xunit;

namespace PrivaNia.Tests
{
    /// <summary>The server stand-in (stubs/Server), started on a free port of 127.0.0.1 for one test class.</summary>
    public sealed class ServerStandIn : IDisposable
    {
        private readonly Process process;

        public ServerStandIn()
        {
            // BaseDirectory ends in a separator; trimming it makes bin.Name the output folder and
            // bin.Parent.Name the one above it, so a test build in bin/Debug/X looks for
            // stubs/Server/bin/Debug/X/Server.dll under the solution root.
            var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            DirectoryInfo root = bin;
            while (!File.Exists(Path.Combine(root.FullName, "PrivaNia.sln"))) root = root.Parent;
            string dll = Path.Combine(root.FullName, "stubs", "Server", "bin", bin.Parent.Name, bin.Name, "Server.dll");
            Url = "http://127.0.0.1:" + FreePortOf();
            // Standard output is redirected so the startup lines can be read, and redirection
            // needs UseShellExecute off.
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            // ArgumentList passes each item as one argument, so a path with spaces stays whole.
            foreach (string arg in new[] { dll, "--urls", Url }) start.ArgumentList.Add(arg);
            process = Process.Start(start);
            // Blocks until a line starting with "Listening on" appears or ReadLine returns null
            // because the output ended; the assert below fails in the second case if the process
            // has exited.
            for (string line = ""; line != null && !line.StartsWith("Listening on");) line = process.StandardOutput.ReadLine();
            Assert.False(process.HasExited, "the server stand-in did not start");
        }

        public string Url { get; }

        private static int FreePortOf()
        {
            // Port 0 lets the system pick a free loopback port; the listener is stopped at once so
            // the server can bind that port.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // Kills the dotnet host together with any child processes and waits for the exit
            // before releasing the handle.
            process.Kill(entireProcessTree: true);
            process.WaitForExit();
            process.Dispose();
        }
    }

    /// <summary>Jobs G45–G46: the Online classes and the CommunicationTest screen against the server stand-in.</summary>
    public class ServerCallsTests : PlayerFixture, IClassFixture<ServerStandIn>
    {
        /// <summary>
        /// One client for all tests, used only to download the file URLs that uploads return.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();
        private readonly ServerStandIn server;
        private readonly StorySaverOnline saver = new StorySaverOnline();
        private readonly StoryLoaderOnline loader = new StoryLoaderOnline();

        /// <summary>
        /// xUnit makes one ServerStandIn for the class and hands it to every test instance; the
        /// base constructor has already created the PlayerSession whose URL asset is repointed
        /// here.
        /// </summary>
        public ServerCallsTests(ServerStandIn server)
        {
            this.server = server;
            PointServerAt(server.Url);
        }

        /// <summary>Makes the call, then runs frames until one of its callbacks arrives; fails on the error callback.</summary>
        private T Await<T>(Action<Action<T>, Action> call)
        {
            T result = default;
            bool done = false, failed = false;
            // The error callback sets done as well as failed, so the frame loop stops on either
            // answer.
            call(r => { result = r; done = true; }, () => failed = done = true);
            // At most 200 single frames; a call that never answers fails with "no callback
            // arrived" instead of hanging the run.
            for (int i = 0; i < 200 && !done; i++) Player.RunFrames(1);
            Assert.True(done, "no callback arrived");
            Assert.False(failed, "the error callback arrived");
            return result;
        }

        /// <summary>
        /// For calls whose success callback carries no value: the call is wrapped into
        /// Await&lt;bool&gt; and the true is thrown away.
        /// </summary>
        private void Await(Action<Action, Action> call) => Await<bool>((ok, error) => call(() => ok(true), error));

        /// <summary>Whether the call ends in its error callback.</summary>
        private bool Fails<T>(Action<Action<T>, Action> call)
        {
            try
            {
                // When the error callback fires, Await throws an xUnit assertion exception whose
                // message holds "the error callback"; any other failure, such as "no callback
                // arrived", still propagates.
                Await(call);
                return false;
            }
            catch (Xunit.Sdk.XunitException e) when (e.Message.Contains("the error callback"))
            {
                return true;
            }
        }

        /// <summary>Registers a new student online; later calls carry the student's token.</summary>
        private Register SignUp(string name) =>
            Await<UserRegisterResponse>((ok, error) => new AuthenticatorOnline().Register(name, ok, e => error())).register;

        private Story NewStory(string name) => Await<Story>((ok, error) => saver.SaveStory(name, -1, ok, error));

        /// <summary>
        /// Every phase made here starts at stage 2, order 0, with story character 1 at x 1.5;
        /// SaveUpdateAndLoadAPhase reads these values back.
        /// </summary>
        private Phase NewPhase(int storyId, string text) => Await<Phase>((ok, error) =>
            saver.SavePhase(new PhaseRequest { story_id = storyId, stage_id = 2, order = 0, text = text, characters = new[] { new PhaseCharacter { story_character_id = 1, position_x = 1.5f } } }, ok, error));

        /// <summary>A server that gives every request the same answer; the URL asset points at it until disposed.</summary>
        private IDisposable AnsweringWith(int status, string body)
        {
            var listener = new HttpListener();
            string url = "http://127.0.0.1:" + FreePort();
            // HttpListener prefixes must end in a slash.
            listener.Prefixes.Add(url + "/");
            listener.Start();
            // Answers in the background so the test thread can keep running frames; closing the
            // listener ends the loop.
            System.Threading.Tasks.Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context = await listener.GetContextAsync();
                    context.Response.StatusCode = status;
                    // Writes the whole body and ends the response in one call.
                    context.Response.Close(Encoding.UTF8.GetBytes(body), false);
                }
            });
            PointServerAt(url);
            return listener;
        }

        private static byte[] Png(byte red)
        {
            // A 2×2 texture with all four pixels at the given red value; different values give
            // different PNG bytes, so each download can be matched to its upload.
            var texture = new Texture2D(2, 2);
            texture.SetPixels32(Enumerable.Repeat(new Color32(red, 0, 0, 255), 4).ToArray());
            return texture.EncodeToPNG();
        }

        [Fact]
        public void RegisterAndLogInOnline()
        {
            Register registered = SignUp("Luz");
            Assert.StartsWith("Luz-", registered.credential);
            Assert.Equal(registered.credential, registered.name_code);

            UserLoginResponse login = Await<UserLoginResponse>((ok, error) =>
                new AuthenticatorOnline().Login(registered.credential, ok, code => error(), e => error()));
            Assert.True(login.success);
            Assert.Equal("Luz", login.login.name);
            // Login leaves the token in RestClient's shared default headers, which later requests
            // in the same process carry.
            Assert.Equal("Bearer " + login.login.token, Proyecto26.RestClient.DefaultRequestHeaders["Authorization"]);
        }

        [Fact]
        public void SaveRenameListAndDeleteAStory()
        {
            SignUp("Noa");
            // Activity 1 on this server has code ABC123, while getActivity with 2 answers XYZ789
            // in the CommunicationTest test.
            Story story = Await<Story>((ok, error) => saver.SaveStory("Mi cuento", 1, ok, error));
            Assert.Equal("Mi cuento", story.name);
            Assert.Equal("ABC123", story.activity.code);
            Assert.Equal("Noa", story.student.name);

            Await((ok, error) => saver.UpdateStory(story.id, "El bosque", ok, error));
            // Exactly one name is expected although the whole class shares the server, so the list
            // holds only the signed-in student's stories.
            Assert.Equal(new[] { "El bosque" }, Await<System.Collections.Generic.List<Story>>((ok, error) => loader.GetStories(ok, error)).Select(s => s.name));

            Await((ok, error) => saver.DeleteStory(story.id, ok, error));
            Assert.Empty(Await<System.Collections.Generic.List<Story>>((ok, error) => loader.GetStories(ok, error)));
        }

        [Fact]
        public void SaveUpdateAndLoadAPhase()
        {
            SignUp("Teo");
            Story story = NewStory("Cuento");
            Phase saved = NewPhase(story.id, "Había una vez");
            Assert.True(saved.id > 0);
            Assert.Equal(2, saved.stage.id);
            Assert.True(saved.characters[0].id > 0);

            // Moves the phase from stage 2 to 3, marks it finished and sends back the characters
            // with the ids the server gave them, so the character is kept, as checked below.
            var update = new PhaseRequest { story_id = story.id, stage_id = 3, order = 0, text = "Érase una vez", is_finished = 1, characters = saved.characters };
            Assert.Equal("Érase una vez", Await<Phase>((ok, error) => saver.UpdatePhase(saved.id, update, ok, error)).text);

            Phase loaded = Await<Phase>((ok, error) => loader.GetPhase(saved.id, ok, error));
            Assert.Equal(("Érase una vez", 3, 1, story.id), (loaded.text, loaded.stage.id, loaded.is_finished, loaded.story_id));
            Assert.Equal(saved.characters[0].id, loaded.characters[0].id);
            Assert.Equal(1.5f, loaded.characters[0].position_x);
        }

        [Fact]
        public void UploadAndReplaceAPhaseImage()
        {
            SignUp("Gil");
            Story story = NewStory("Cuento");
            Phase phase = NewPhase(story.id, "Texto");
            byte[] red = Png(255), blue = Png(0);

            PhaseImage image = Await<PhaseImage>((ok, error) => saver.SavePhaseImage(story.id, phase.id, red, "fase.png", ok, error));
            // The file URL must serve back exactly the uploaded bytes.
            Assert.Equal(red, Http.GetByteArrayAsync(image.file_url).Result);

            PhaseImage replaced = Await<PhaseImage>((ok, error) => saver.UpdatePhaseImage(image.id, story.id, phase.id, blue, "fase.png", ok, error));
            // Replacing keeps the image id, and the phase still holds a single image that now
            // points at the new file.
            Assert.Equal(image.id, replaced.id);
            Assert.Equal(blue, Http.GetByteArrayAsync(replaced.file_url).Result);
            Assert.Equal(replaced.file_url, Await<Phase>((ok, error) => loader.GetPhase(phase.id, ok, error)).images.Single().file_url);
        }

        [Fact]
        public void SaveUpdateAndDeleteAStoryCharacter()
        {
            SignUp("Ada");
            Story story = NewStory("Cuento");
            var request = new StoryCharacterRequest
            {
                name = "Rita", age = "9", slot_index = 2, character_contexture_id = 1, character_head_id = 4,
                thumb = Png(255), thumb_file_name = "thumb.png", icon = Png(9), icon_file_name = "icon.png",
            };
            StoryCharacter saved = Await<StoryCharacter>((ok, error) => saver.SaveStoryCharacter(request, story.id, ok, error));
            // Age and slot come back as the strings "9" and "2", and head id 4 comes from
            // character_head_id.
            Assert.Equal(("Rita", "9", "2", 4), (saved.name, saved.age, saved.slot_index, saved.character_head.id));
            Assert.Equal(request.icon, Http.GetByteArrayAsync(saved.icon_url).Result);

            request.name = "Rosa";
            // Age is sent as null; the check below expects "9" to stay while the name changes to
            // Rosa.
            request.age = null;
            Await((ok, error) => saver.UpdateStoryCharacter(saved.id, request, story.id, ok, error));
            // Read through the manager singleton, whose error callback takes an argument that is
            // dropped here.
            StoryCharacter updated = Await<GetStoryCharactersResponse>((ok, error) =>
                Singleton<ServerCommunicationManager>.Instance.GetStoryCharacters(ok, e => error())).story_characters.Single();
            Assert.Equal(("Rosa", "9"), (updated.name, updated.age));

            Await((ok, error) => saver.DeleteStoryCharacter(saved.id, story.id, ok, error));
            // The story remains after the delete; only its character list is empty.
            Assert.Empty(Await<System.Collections.Generic.List<Story>>((ok, error) => loader.GetStories(ok, error)).Single().story_characters);
        }

        [Fact]
        public void SaveAnObjectiveAndAnAchievement()
        {
            SignUp("Eli");
            Story story = NewStory("Cuento");
            Await((ok, error) => saver.SaveStoryObjective(story.id, 3, ok, error));
            // Objective 3 saved on the new story comes back as its only objective.
            Assert.Equal(3, Await<System.Collections.Generic.List<Story>>((ok, error) => loader.GetStories(ok, error)).Single().story_objectives.Single().objective_id);

            var manager = Singleton<ServerCommunicationManager>.Instance;
            // Posting achievement 5 returns it under the field spelled archievement, and the
            // student's list then holds just that one.
            Assert.Equal(5, Await<PostStudentAchievementResponse>((ok, error) => manager.PostStudentAchievement(5, ok, e => error())).archievement.id);
            Assert.Equal(5, Await<GetStudentAchievementsResponse>((ok, error) => manager.GetStudentAchievements(ok, e => error())).achievements.Single().id);
        }

        [Fact]
        public void TheOnlineExporterOpensItsExportUrls()
        {
            // No sign-up here: the exporter only opens URLs, which the player logs as "log:
            // OpenURL: " followed by the address.
            var exporter = new ContentExporterOnline();
            exporter.ExportStoryContent(7);
            exporter.ExportStoryText(7);
            exporter.ExportCharacterSheets(7);
            string log = Player.Output();
            // For story 7 the three exports are the story's zip and pdf and the pdf of its
            // characters.
            foreach (string path in new[] { "/api/stories/7/zip", "/api/stories/7/pdf", "/api/story_characters/7/pdf" })
            {
                Assert.Contains("log: OpenURL: " + server.Url + path, log);
            }
        }

        [Fact]
        public void EachButtonOfTheCommunicationTestScreenShowsTheServersAnswer()
        {
            // Loads the CommunicationTest scene; its buttons write the server's answer into
            // outputTextField, which the local function reads.
            Player.Start("CommunicationTest");
            string Output() => Player.Find("outputTextField").GetComponent<UnityEngine.UI.Text>().text;

            Do("type registerParametersField Pia", "click registerButton");
            string credential = JsonUtility.FromJson<UserRegisterResponse>(Output()).register.credential;
            Assert.StartsWith("Pia-", credential);
            Do("type loginParametersField " + credential, "click loginButton");
            Assert.Equal("Pia", JsonUtility.FromJson<UserLoginResponse>(Output()).login.name);

            Do("click getActivitiesButton");
            Assert.Equal(3, JsonUtility.FromJson<GetActivitiesResponse>(Output()).activities.Count);
            Do("type getActivityParametersField 2", "click getActivityButton");
            Assert.Equal("XYZ789", JsonUtility.FromJson<GetActivityResponse>(Output()).activity.code);

            // The field holds a name and a number separated by a comma; with 3 the story comes
            // back under activity code CIU456.
            Do("type postStoryParametersField Cuento, 3", "click postStoryButton");
            Story story = JsonUtility.FromJson<PostStoryResponse>(Output()).story;
            Assert.Equal(("Cuento", "CIU456"), (story.name, story.activity.code));
            Do("click getStoriesButton");
            Assert.Equal(story.id, JsonUtility.FromJson<GetStoriesResponse>(Output()).stories.Single().id);
            Do("type deleteStoryParametersField " + story.id, "click deleteStoryButton");
            Assert.Equal("DELETE operation performed successfuly.", Output());

            foreach (string list in new[] { "StoryCharacters", "CharacterBodies", "CharacterFaces", "CharacterHeads", "Stages" })
            {
                // Builds names such as getStagesButton; each answer is checked as raw text for
                // "success": true, with the space after the colon.
                Do("click get" + list + "Button");
                Assert.Contains("\"success\": true", Output());
            }
        }

        [Fact]
        public void LoginWithAnUnknownCredentialIsRefused()
        {
            string refusal = null;
            // The refusal callback gets a string that parses as a UserLoginResponse with success
            // false; the loop waits with the same 200-frame cap as Await.
            new AuthenticatorOnline().Login("Nadie-0000", r => throw new Exception("accepted"), code => refusal = code, e => throw e);
            for (int i = 0; i < 200 && refusal == null; i++) Player.RunFrames(1);
            Assert.False(JsonUtility.FromJson<UserLoginResponse>(refusal).success);
        }

        [Fact]
        public void AServerErrorOrARefusedPhaseUpdateEndsInTheErrorCallback()
        {
            var manager = Singleton<ServerCommunicationManager>.Instance;
            // A 500 reply must reach the failure path of both Login and SearchActivity; either of
            // their two failure callbacks counts.
            using (AnsweringWith(500, "{\"success\":false,\"message\":\"Server Error\"}"))
            {
                Assert.True(Fails<UserLoginResponse>((ok, error) => manager.Login("Luz-0000", ok, code => error(), e => error())));
                Assert.True(Fails<Activity>((ok, error) => manager.SearchActivity("ABC123", ok, code => error(), e => error())));
            }
            // A 200 reply whose body says success false must still end in UpdatePhase's error
            // callback, so the body is checked as well as the status.
            using (AnsweringWith(200, "{\"success\":false,\"message\":\"The phase was not updated.\"}"))
            {
                Assert.True(Fails<Phase>((ok, error) => saver.UpdatePhase(1, new PhaseRequest { story_id = 1, text = "Texto" }, ok, error)));
            }
        }

        [Fact]
        public void AnUnknownActivityIsReportedAsAnError()
        {
            // An unknown six-character code and a three-character one must both reach the second
            // callback instead of success.
            foreach (string code in new[] { "NOPE99", "ABC" })
            {
                string answer = null;
                Singleton<ServerCommunicationManager>.Instance.SearchActivity(code, a => throw new Exception("found " + a.code), c => answer = c, e => throw e);
                for (int i = 0; i < 200 && answer == null; i++) Player.RunFrames(1);
                Assert.NotNull(answer);
            }
            Assert.Equal("XYZ789", Await<Activity>((ok, error) => Singleton<ServerCommunicationManager>.Instance.SearchActivity("XYZ789", ok, c => error(), e => error())).code);
            // Activity id 99 makes GetActivity fail.
            Assert.True(Fails<Activity>((ok, error) => loader.GetActivity(99, ok, error)));
        }
    }
}
