using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using PrivaNia.Communication;
using PrivaNia.Player;
using UnityEngine;

namespace PrivaNia.Tests
{
    /// <summary>A run of the program in the player, with its own data and exports folders.</summary>
    public abstract class PlayerFixture : IDisposable
    {
        protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "privania-data-" + Guid.NewGuid().ToString("N"));
        protected readonly string ExportsFolder = Path.Combine(Path.GetTempPath(), "privania-exports-" + Guid.NewGuid().ToString("N"));
        protected readonly PlayerSession Player;
        protected string Shown;

        protected PlayerFixture()
        {
            Player = new PlayerSession(DataFolder, ExportsFolder);
        }

        public virtual void Dispose()
        {
            Player.Dispose();
            foreach (string folder in new[] { DataFolder, ExportsFolder })
            {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        /// <summary>Runs the commands one by one, as typed in the console; returns the last output.</summary>
        protected string Do(params string[] commands)
        {
            foreach (string command in commands) Shown = Player.Do(command);
            return Shown;
        }

        protected bool IsShown(string path)
        {
            try
            {
                return Player.Find(path) != null;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        protected string Register(string name)
        {
            Do("click registerButton", "type registerInputField " + name, "toggle acceptTermsToggle", "click createUserButton");
            return Player.Find("createdCredential").GetComponent<TMPro.TMP_InputField>().text;
        }

        /// <summary>The open stage's text (stage 0 to 2) written, then the stage saved through its summary.</summary>
        protected void FinishStage(int stage, string text) => Do("toggle rightButton", $"type storyInputFields[{stage}] {text}", "toggle rightButton",
            "click finishButton", "click continueButton", "click acceptButton");

        /// <summary>From the story namer: the story named, a humanoid named Lobo, the forest, and the three stages with a text each.</summary>
        protected void WriteStory(string name)
        {
            Do("type nameInputField " + name, "click continueButton", "click actionButton", "click addCharacterButton#1", "click bodyTypeButtons[1]",
                "click saveHumanoidButton", "click continueButton", "click actionButton", "type nameField Lobo", "click continueButton", "click selectScenarioButton");
            for (int stage = 0; stage < 3; stage++)
            {
                if (stage > 0) Do("click continueButton", "click actionButton", "click continueButton");
                FinishStage(stage, "Texto " + (stage + 1));
            }
        }

        /// <summary>Points the URL asset's Endpoints entry at a server of this machine.</summary>
        protected void PointServerAt(string baseUrl)
        {
            var urlsData = (UrlsData)Player.Builder.Asset("urlsData", typeof(UrlsData));
            var urls = (IDictionary)typeof(UrlsData).GetField("urls", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(urlsData);
            object pair = urls[UrlType.Endpoints];
            pair.GetType().GetField("production").SetValue(pair, baseUrl);
            urls[UrlType.Endpoints] = pair;
        }

        /// <summary>A port of 127.0.0.1 on which nothing listens.</summary>
        protected static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
