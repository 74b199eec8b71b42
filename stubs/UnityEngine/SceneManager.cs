// Stand-in for UnityEngine.SceneManagement (Unity engine) and UnityEngine.AsyncOperation: scenes are built
// by the player (SceneManager.SceneSource) from the project's scene list; loads and unloads finish on a
// later frame, as Unity's do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private bool done;
        private bool allowActivation = true;
        /// <summary>What a scene load does when it activates.</summary>
        internal Action activate;
        public bool isDone => done;
        public float progress { get; internal set; }

        /// <summary>A load held at 0.9 activates on the next frame after this is set, as Unity's does.</summary>
        public bool allowSceneActivation
        {
            get => allowActivation;
            set => allowActivation = value;
        }

        internal void Activate()
        {
            Action run = activate;
            activate = null;
            run?.Invoke();
            Complete();
        }
        /// <summary>
        /// priority is only stored: pending operations here finish in the order they were started,
        /// while Unity orders queued loads by priority.
        /// </summary>
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            progress = 1f;
            done = true;
            completed?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }

        public string name => SceneManager.NameOf(handle);
        public bool IsValid() => SceneManager.NameOf(handle) != null;

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object obj) => obj is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        private static readonly Dictionary<int, string> loaded = new Dictionary<int, string> { [Engine.DontDestroyScene] = "DontDestroyOnLoad" };
        private static readonly List<(AsyncOperation op, Action finish)> pending = new List<(AsyncOperation, Action)>();
        private static int nextHandle = 1;

        /// <summary>Given a scene's name, the action that builds its objects, or null for an unknown scene.</summary>
        public static Func<string, Action> SceneSource { get; set; }

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        internal static int ActiveHandle { get; private set; }

        internal static string NameOf(int handle) => loaded.TryGetValue(handle, out string n) ? n : null;

        public static Scene GetSceneByName(string name) => new Scene(loaded.FirstOrDefault(p => p.Value == name && p.Key != Engine.DontDestroyScene).Key);

        /// <summary>Forgets every scene and object: a new run of the program (used between tests).</summary>
        public static void Reset()
        {
            Engine.DestroyScene(null);
            Engine.DestroyScene(Engine.DontDestroyScene);
            pending.Clear();
            loaded.Clear();
            loaded[Engine.DontDestroyScene] = "DontDestroyOnLoad";
            ActiveHandle = 0;
        }

        private static Action Source(string sceneName)
        {
            Action build = SceneSource?.Invoke(sceneName);
            if (build == null)
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
            }
            return build;
        }

        private static void Load(string sceneName, LoadSceneMode mode, Action build)
        {
            if (mode == LoadSceneMode.Single)
            {
                Engine.DestroyScene(null);
                foreach (int h in loaded.Keys.Where(k => k != Engine.DontDestroyScene).ToList()) loaded.Remove(h);
            }
            int handle = nextHandle++;
            loaded[handle] = sceneName;
            if (mode == LoadSceneMode.Single || ActiveHandle == 0) ActiveHandle = handle;
            Engine.Build(handle, false, build);
            sceneLoaded?.Invoke(new Scene(handle), mode);
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Action build = Source(sceneName);
            // Builds the scene at once, inside this call; Unity's LoadScene finishes loading on
            // the next frame.
            if (build != null) Load(sceneName, mode, build);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Action build = Source(sceneName);
            if (build == null) return null;
            var op = new AsyncOperation();
            op.activate = () =>
            {
                pending.RemoveAll(p => p.op == op);
                Load(sceneName, mode, build);
            };
            pending.Add((op, null));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Unloading the only loaded scene is allowed here and leaves no active scene; Unity
            // refuses to unload the last loaded scene.
            if (!loaded.ContainsKey(scene.handle) || scene.handle == Engine.DontDestroyScene)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            var op = new AsyncOperation { allowSceneActivation = true };
            pending.Add((op, () =>
            {
                Engine.DestroyScene(scene.handle);
                loaded.Remove(scene.handle);
                if (ActiveHandle == scene.handle) ActiveHandle = loaded.Keys.FirstOrDefault(k => k != Engine.DontDestroyScene);
                sceneUnloaded?.Invoke(scene);
            }));
            return op;
        }

        /// <summary>Each frame a pending load reaches 0.9, then finishes once its activation is allowed.</summary>
        internal static void StepOperations()
        {
            foreach (var entry in pending.ToList())
            {
                if (entry.op.progress < 0.9f)
                {
                    // Progress jumps from 0 straight to 0.9 on the first step; Unity's progress
                    // rises gradually as the scene loads.
                    entry.op.progress = 0.9f;
                    continue;
                }
                if (!entry.op.allowSceneActivation) continue;
                pending.Remove(entry);
                if (entry.finish != null)
                {
                    entry.finish();
                    entry.op.Complete();
                }
                else
                {
                    entry.op.Activate();
                }
            }
        }
    }
}

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>Given a Resources folder and a type, its assets; the player reads them from the asset data.</summary>
        public static Func<string, Type, Object[]> Loader { get; set; }

        public static T[] LoadAll<T>(string path) where T : Object =>
            (Loader?.Invoke(path, typeof(T)) ?? new Object[0]).OfType<T>().ToArray();

        /// <summary>
        /// Returns the first asset that LoadAll gives for path; Unity's Load instead looks up the
        /// one asset at exactly that path.
        /// </summary>
        public static T Load<T>(string path) where T : Object => LoadAll<T>(path).FirstOrDefault();
    }
}
