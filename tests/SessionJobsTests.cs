/*
 * Starts a fresh player per test and drives the login flow through console commands: registration
 * and its checks, printing the credential, login in a restarted session, the terms panel and logo
 * links, the quit confirmation, the first video and the error screen. Each result is read from the
 * last command's output, from which objects are shown, or from users.dat and Credencial.txt on
 * disk.
 */
using System.IO;
using Xunit;

namespace PrivaNia.Tests
{
    /// <summary>Jobs A1–A8: start, register, save the credential, log in, terms, quit, videos, errors.</summary>
    public class SessionJobsTests : PlayerFixture
    {
        public SessionJobsTests()
        {
            // Keeps the startup output, where the first test looks for the intro music.
            Shown = Player.Start();
        }

        [Fact]
        public void StartShowsTheLoginScreenWithItsMusic()
        {
            Assert.True(IsShown("Login/LoginView/loginPanel/loginInputField"));
            Assert.False(IsShown("Loading/LoadingView/loadingPanel"));
            Assert.Contains("Track: plays amb_intro", Shown);
        }

        [Fact]
        public void RegisterGivesTheCredentialAndSavesIt()
        {
            // In a fresh data folder the first Ana gets counter 0000.
            Assert.Equal("Ana-0000", Register("Ana"));
            Assert.Contains("Ana", File.ReadAllText(Path.Combine(DataFolder, "users.dat")));

            Do("click printCredentialButton");
            // The file holds the credential and nothing else.
            Assert.Equal("Ana-0000", File.ReadAllText(Path.Combine(ExportsFolder, "Credencial.txt")));
        }

        [Fact]
        public void RegisterNeedsANameAndTheTerms()
        {
            // Without the terms accepted the button stays disabled; it stays disabled after
            // accepting them with a blank name.
            Do("click registerButton", "type registerInputField Ana", "click createUserButton");
            Assert.Contains("createUserButton: button disabled", Shown);
            Do("toggle acceptTermsToggle", "type registerInputField  ", "click createUserButton");
            Assert.Contains("createUserButton: button disabled", Shown);
            Assert.False(IsShown("createdCredential"));
            // users.dat is read here, so it must exist even when nothing was registered.
            Assert.DoesNotContain("Ana", File.ReadAllText(Path.Combine(DataFolder, "users.dat")));
        }

        [Fact]
        public void LoginWithAKnownCodeOpensMyStoriesAndAnUnknownOneShowsTheError()
        {
            Register("Ana");
            Do("click startButton");
            // The first session is closed and a second one opened on the same folders, so login
            // has to read the account from disk.
            Player.Dispose();
            using var again = new PrivaNia.Player.PlayerSession(DataFolder, ExportsFolder);
            again.Start();

            // Only Ana-0000 was registered, so Ana-0001 is unknown.
            string shown = again.Do("type loginInputField Ana-0001");
            shown = again.Do("click loginButton");
            Assert.Contains("credentialErrorPanel", shown);

            again.Do("type loginInputField  ");
            Assert.Contains("loginButton: button disabled", again.Do("click loginButton"));

            again.Do("type loginInputField Ana-0000");
            shown = again.Do("click loginButton");
            // Carriage returns are removed so the two-line match works with either kind of line
            // ending.
            Assert.Contains("Navigation\n  NavigationView", shown.Replace("\r", ""));
        }

        [Fact]
        public void TermsPanelOpensClosesAndPrintsAndTheLogosOpenTheirSites()
        {
            Do("click registerButton", "click openTermsToggle");
            Assert.True(IsShown("termsAndConditiosnView/printTermsButton"));
            // Backslashes become slashes on both sides so a Windows path matches the logged URL.
            Assert.Contains("OpenURL: " + Path.Combine(UnityEngine.Application.streamingAssetsPath, "Terminos.pdf").Replace('\\', '/'),
                Do("click printTermsButton").Replace('\\', '/'));
            Do("click closeTermsButton");
            Assert.False(IsShown("termsAndConditiosnView"));

            Assert.Contains("log: OpenURL: http", Do("click appLogo"));
            Assert.Contains("log: OpenURL: http", Do("click fentetorLogo"));
        }

        [Fact]
        public void EscapeAsksBeforeQuitting()
        {
            Do("key Escape");
            Assert.True(IsShown("Confirmation/ConfirmationScreenView/cancelButton"));
            Do("click cancelButton");
            Assert.False(IsShown("ConfirmationScreenView"));
            Assert.True(IsShown("loginInputField"));
            // Cancelling leaves the login screen up and the player running.
            Assert.False(Player.HasQuit);

            Do("key Escape", "click acceptButton");
            Assert.True(Player.HasQuit);
        }

        [Fact]
        public void AfterRegisteringTheFirstVideoPlaysAndContinueGoesToTheStoryStarter()
        {
            Register("Ana");
            Do("click startButton");
            Assert.True(IsShown("Video/VideoScreenView/videoPlayerController"));
            Assert.Contains("videoTimeSlider: slider 2.9", Shown);

            Do("click actionButton");
            // actionButton leaves the video for the story starter's first screen.
            Assert.True(IsShown("StoryStarterView/screens[0]/startNewStoryButton"));
        }

        [Fact]
        public void ErrorScreenRetriesTheViewOrGoesBackOne()
        {
            // Nothing listens on that port, so the activity lookup fails and the error screen
            // opens.
            PointServerAt("http://127.0.0.1:" + FreePort());
            Register("Ana");
            Do("click startButton", "click actionButton", "type activityCodeInputField XYZ", "click viewActivityButton");
            Assert.True(IsShown("Error/ErrorScreenView/positiveActionButton"));

            // The positive action retries and returns to the story starter.
            Do("click positiveActionButton");
            Assert.True(IsShown("StoryStarter/StoryStarterView"));

            // After a second failure the negative action goes back to the login panel.
            Do("type activityCodeInputField XYZ", "click viewActivityButton", "click negativeActionButton");
            Assert.True(IsShown("Login/LoginView/loginPanel"));
        }
    }
}
