// Stand-in for UnityEngine.Application (Unity engine): the data folders the player is given, OpenURL and
// Quit (both reported through the log, as the player prints them), the quit veto of wantsToQuit.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer = 2, OSXPlayer = 1, LinuxPlayer = 13, Android = 11, IPhonePlayer = 8, WebGLPlayer = 17 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Func<bool> wantsToQuit;

        /// <summary>The player and the tests point these at folders of their own.</summary>
        private static string persistentFolder = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");

        /// <summary>Like Unity's, the folder always exists.</summary>
        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(persistentFolder).FullName;
            set => persistentFolder = value;
        }
        public static string dataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        public static string streamingAssetsPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "StreamingAssets");

        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version { get; set; } = "1.0";
        public static bool isPlaying => true;

        internal static void RaiseLog(string condition, string stackTrace, LogType type) =>
            logMessageReceived?.Invoke(condition, stackTrace, type);

        /// <summary>No browser here: the request is reported.</summary>
        public static void OpenURL(string url) => RaiseLog("OpenURL: " + url, "", LogType.Log);

        public static void Quit()
        {
            if (wantsToQuit != null)
            {
                foreach (Func<bool> handler in wantsToQuit.GetInvocationList())
                {
                    if (!handler()) return;
                }
            }
            Engine.SendQuit();
            Engine.QuitRequested = true;
            RaiseLog("Application.Quit", "", LogType.Log);
        }
    }
}
