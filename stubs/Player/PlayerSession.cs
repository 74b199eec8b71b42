// Stand-in for the Unity player (not a Unity API): loads the first scene, runs the frame loop, prints the
// active UI as text and carries out a person's commands on it. The console (Program.cs) and the tests use it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using SFB;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

namespace PrivaNia.Player
{
    public class PlayerSession : IDisposable
    {
        private readonly List<string> log = new List<string>();
        private GameObject pressed;
        private Vector3 pressPosition;

        public PlayerSession(string dataFolder, string exportsFolder, string assetsFolder = null)
        {
            assetsFolder ??= FindAssetsFolder();
            Application.persistentDataPath = Path.GetFullPath(dataFolder);
            Application.dataPath = assetsFolder;
            Application.streamingAssetsPath = Path.Combine(assetsFolder, "StreamingAssets");
            StandaloneFileBrowser.ExportsFolder = Path.GetFullPath(exportsFolder);
            Directory.CreateDirectory(Application.persistentDataPath);
            SceneManager.Reset();
            Engine.QuitRequested = false;
            // A new run: the singletons' "application is quitting" flag left by an earlier run in this process is cleared.
            foreach (Type t in typeof(Presentation.View<,,>).Assembly.GetTypes().Where(t => t.BaseType is { IsGenericType: true } b &&
                b.GetGenericTypeDefinition() == typeof(Common.SingletonMonoBehaviour<>)))
            {
                t.BaseType.GetField("isApplicationQuitting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            }
            Builder = new SceneBuilder(assetsFolder);
            SceneManager.SceneSource = Builder.SceneSource;
            Resources.Loader = Builder.LoadResources;
            UnityEngine.AddressableAssets.AssetReference.AssetResolver = Builder.Asset;
            Application.logMessageReceived += OnLog;
        }

        public SceneBuilder Builder { get; }

        /// <summary>True once the program has quit (accepting the quit confirmation).</summary>
        public bool HasQuit => Engine.QuitRequested;

        /// <summary>The 001_PrivaNia/Assets folder, looked for from the working folder and the program's.</summary>
        public static string FindAssetsFolder()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string candidate = Path.Combine(d.FullName, "001_PrivaNia", "Assets");
                    if (File.Exists(Path.Combine(candidate, "Scenes.json"))) return candidate;
                }
            }
            throw new DirectoryNotFoundException("001_PrivaNia/Assets/Scenes.json not found");
        }

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            string prefix = type == LogType.Log ? "" : type.ToString().ToLowerInvariant() + ": ";
            log.Add(prefix + condition);
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            SceneManager.Reset();
        }

        /// <summary>Loads the first scene and lets it settle; returns what the screen shows.</summary>
        public string Start(string sceneName = "Boot")
        {
            SceneManager.LoadScene(sceneName);
            Settle();
            return Output();
        }

        // ---------------------------------------------------------------- frames

        public void RunFrames(int count)
        {
            for (int i = 0; i < count && !HasQuit; i++)
            {
                // Frames are simulated faster than a network answers: a frame waits for the
                // requests in flight, so an answer arrives after as many frames as it would in Unity.
                if (UnityEngine.Networking.BackgroundWork.Pending > 0) UnityEngine.Networking.BackgroundWork.WaitForBackground(10000);
                Engine.Step();
            }
        }

        public void Wait(float seconds) => RunFrames(Mathf.CeilToInt(seconds / Engine.FrameTime));

        /// <summary>Runs frames until the screen stays the same for a second (ten seconds at most).</summary>
        public void Settle()
        {
            string last = null;
            for (int i = 0; i < 20 && !HasQuit; i++)
            {
                RunFrames(15);
                string now = Screen();
                if (now == last) return;
                last = now;
            }
        }

        // ---------------------------------------------------------------- commands

        /// <summary>Carries out one command line and returns what the player prints after it.</summary>
        public string Do(string line)
        {
            string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "";
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (parts[0])
                {
                    case "click": Click(Find(rest)); break;
                    case "toggle": Click(Find(rest)); break;
                    case "type":
                        {
                            string[] args = SplitPath(rest);
                            Type(Find(args[0]), args[1]);
                            break;
                        }
                    case "submit": Submit(Find(rest)); break;
                    case "slide":
                        {
                            string[] args = SplitPath(rest);
                            Slide(Find(args[0]), float.Parse(args[1], CultureInfo.InvariantCulture));
                            break;
                        }
                    case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); break;
                    // A press lasts one frame before it prints: a release next is a quick click, not a long hold.
                    case "press": Press(Find(rest)); RunFrames(1); return Output();
                    case "drag":
                        {
                            string[] xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                            Drag(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
                            break;
                        }
                    case "release": Release(); break;
                    case "wait": Wait(float.Parse(rest, CultureInfo.InvariantCulture)); return Output();
                    case "show": return Output();
                    case "quit": Engine.QuitRequested = true; return "";
                    default: return "unknown command: " + parts[0] + Environment.NewLine;
                }
            }
            catch (ArgumentException e)
            {
                return e.Message + Environment.NewLine;
            }
            Settle();
            return Output();
        }

        private static string[] SplitPath(string rest)
        {
            string[] args = rest.Split(' ', 2);
            return new[] { args[0], args.Length > 1 ? args[1] : "" };
        }

        public void Click(GameObject target)
        {
            var data = new PointerEventData(EventSystem.current) { position = ScreenPoint(target) };
            PointAt(target, data);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler);
        }

        public void Type(GameObject target, string text)
        {
            if (target.GetComponent<TMP_InputField>() is TMP_InputField tmp) tmp.SimulateTyping(text);
            else if (target.GetComponent<InputField>() is InputField field) field.SimulateTyping(text);
            else throw new ArgumentException(target.name + " takes no text");
        }

        public void Submit(GameObject target)
        {
            if (target.GetComponent<TMP_InputField>() is TMP_InputField tmp) tmp.SimulateSubmit();
            else if (target.GetComponent<InputField>() is InputField field) field.SimulateSubmit();
            else ExecuteEvents.ExecuteHierarchy(target, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
        }

        public void Slide(GameObject target, float value)
        {
            Slider slider = target.GetComponent<Slider>() ?? throw new ArgumentException(target.name + " is no slider");
            if (slider.IsInteractable()) slider.value = value;
        }

        public void Press(GameObject target)
        {
            pressed = target;
            pressPosition = ScreenPoint(target);
            Input.mousePosition = pressPosition;
            Input.SetMouseButton(0, true);
            var data = new PointerEventData(EventSystem.current) { position = pressPosition, pressPosition = pressPosition };
            PointAt(target, data);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
        }

        /// <summary>The pointer moves onto what it clicks or presses (pointer exit and enter, as the event system sends them); over no UI object off the canvas.</summary>
        private static void PointAt(GameObject target, PointerEventData data) =>
            EventSystem.current?.MovePointerOver(target.GetComponentInParent<Canvas>() != null ? target : null, data);

        public void Drag(float x, float y)
        {
            // The pointer moves in steps over a few frames, as a hand would.
            Vector3 from = Input.mousePosition, to = new Vector3(x, y, 0f);
            for (int i = 1; i <= 10; i++)
            {
                Input.mousePosition = Vector3.Lerp(from, to, i / 10f);
                RunFrames(1);
            }
        }

        public void Release()
        {
            Input.SetMouseButton(0, false);
            if (pressed == null) return;
            var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition, pressPosition = pressPosition };
            ExecuteEvents.ExecuteHierarchy(pressed, data, ExecuteEvents.pointerUpHandler);
            if (Input.mousePosition == pressPosition) ExecuteEvents.ExecuteHierarchy(pressed, data, ExecuteEvents.pointerClickHandler);
            pressed = null;
        }

        /// <summary>Where an object is on the screen: a UI rect's centre, or a world object through the camera.</summary>
        private static Vector3 ScreenPoint(GameObject target)
        {
            if (target.GetComponentInParent<Canvas>() != null && target.transform is RectTransform rt)
            {
                var corners = new Vector3[4];
                rt.GetWorldCorners(corners);
                return (corners[0] + corners[2]) / 2f;
            }
            Camera camera = Camera.main;
            return camera != null ? camera.WorldToScreenPoint(target.transform.position) : target.transform.position;
        }

        // ---------------------------------------------------------------- finding

        private static IEnumerable<GameObject> ActiveObjects() =>
            Engine.Objects().Where(o => !o.isAsset && o.activeInHierarchy);

        public static string PathOf(GameObject go)
        {
            var names = new List<string>();
            for (Transform t = go.transform; t != null; t = t.parent) names.Add(t.name);
            names.Add(go.scene.name);
            names.Reverse();
            return string.Join("/", names);
        }

        /// <summary>The active object whose path ends with the given one; it must be the only one, or "PATH#N" picks the N-th.</summary>
        public GameObject Find(string path)
        {
            path = path.Trim().Trim('/');
            int hash = path.LastIndexOf('#'), nth = 0;
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out nth)) path = path.Substring(0, hash);
            var found = ActiveObjects().Where(o => { string p = PathOf(o); return p == path || p.EndsWith("/" + path); }).ToList();
            if (nth > 0 && nth <= found.Count)
            {
                // Counted in the order the screen is printed.
                var order = new List<GameObject>();
                void Walk(Transform t) { order.Add(t.gameObject); foreach (Transform c in t) Walk(c); }
                foreach (GameObject root in ActiveObjects().Where(o => o.transform.parent == null).GroupBy(o => o.scene.name).SelectMany(g => g)) Walk(root.transform);
                return found.OrderBy(order.IndexOf).ElementAt(nth - 1);
            }
            if (found.Count == 1) return found[0];
            if (found.Count == 0) throw new ArgumentException("nothing active at " + path);
            throw new ArgumentException("ambiguous: " + path + " is " + string.Join(", ", found.Select(PathOf)));
        }

        // ---------------------------------------------------------------- printing

        /// <summary>The screen and what was logged since the last output.</summary>
        public string Output()
        {
            var text = new StringBuilder(Screen());
            // A full-screen movie plays over the whole screen until it ends; it is shown once.
            if (Handheld.FullScreenMovie != null) text.AppendLine("Handheld").AppendLine("  fullScreenMovie: plays " + Handheld.FullScreenMovie);
            Handheld.FullScreenMovie = null;
            foreach (string line in log) text.Append("log: ").AppendLine(line);
            log.Clear();
            return text.ToString();
        }

        /// <summary>The active objects that show something, as an indented tree under their scenes.</summary>
        public string Screen()
        {
            var text = new StringBuilder();
            foreach (var scene in ActiveObjects().Where(o => o.transform.parent == null).GroupBy(o => o.scene.name))
            {
                var lines = new StringBuilder();
                foreach (GameObject root in scene) Print(root, 1, lines);
                if (lines.Length > 0) text.AppendLine(scene.Key).Append(lines);
            }
            return text.ToString();
        }

        private static bool Print(GameObject go, int depth, StringBuilder text)
        {
            var children = new StringBuilder();
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeInHierarchy) Print(child.gameObject, depth + 1, children);
            }
            string shows = Shows(go);
            if (shows.Length == 0 && children.Length == 0) return false;
            text.Append(' ', depth * 2).Append(go.name).Append(shows).AppendLine();
            text.Append(children);
            return true;
        }

        private static string Shows(GameObject go)
        {
            var parts = new List<string>();
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is Behaviour b && !b.enabled) continue;
                switch (c)
                {
                    case TMP_InputField f: parts.Add($"input \"{f.text}\"" + (f.readOnly ? " read-only" : "") + (f.IsInteractable() ? "" : " disabled")); break;
                    case InputField f: parts.Add($"input \"{f.text}\"" + (f.IsInteractable() ? "" : " disabled")); break;
                    case Button btn: parts.Add(btn.IsInteractable() ? "button" : "button disabled"); break;
                    case Toggle t: parts.Add((t.isOn ? "toggle on" : "toggle off") + (t.IsInteractable() ? "" : " disabled")); break;
                    case Slider s: parts.Add($"slider {s.value.ToString("0.##", CultureInfo.InvariantCulture)}" + (s.IsInteractable() ? "" : " disabled")); break;
                    case TMP_Text t when !string.IsNullOrEmpty(t.text) && go.GetComponentInParent<TMP_InputField>() == null: parts.Add($"\"{t.text}\""); break;
                    case Text t when !string.IsNullOrEmpty(t.text) && go.GetComponentInParent<InputField>() == null: parts.Add($"\"{t.text}\""); break;
                    case VideoPlayer v: parts.Add(v.isPlaying ? $"video playing {v.time:0.#}s" : "video stopped"); break;
                    case AudioSource a when a.isPlaying && a.clip != null: parts.Add("plays " + a.clip.name); break;
                    // What the pointer can take hold of: a world object with a 2D collider, a UI handle.
                    case Collider2D _: parts.Add("collider"); break;
                    case IPointerDownHandler _ when !(c is Selectable): parts.Add("handle"); break;
                }
            }
            return parts.Count == 0 ? "" : ": " + string.Join(", ", parts);
        }
    }
}
