// Stand-in helper for the Unity engine's main-thread callbacks (not a Unity API): work started by
// UnityWebRequest, RestClient and Addressables finishes here, on the frame loop, on a frame after it began.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public static class BackgroundWork
    {
        private class Entry
        {
            public Func<bool> ready;
            public Task task;
            public Action finish;
            public int frame;
        }

        private static readonly List<Entry> entries = new List<Entry>();
        private static readonly object gate = new object();
        private static Runner runner;

        /// <summary>How many started operations have not finished yet.</summary>
        public static int Pending
        {
            get { lock (gate) return entries.Count; }
        }

        /// <summary>
        /// Blocks until the background part of every pending operation (HTTP requests) is over, or the
        /// time runs out; their callbacks still run on the next frame. False when the time ran out.
        /// </summary>
        public static bool WaitForBackground(int millisecondsTimeout)
        {
            Task[] tasks;
            lock (gate) tasks = entries.Where(e => e.task != null).Select(e => e.task).ToArray();
            try
            {
                return Task.WaitAll(tasks, millisecondsTimeout);
            }
            catch (AggregateException)
            {
                return true;
            }
        }

        /// <summary>Runs finish on the frame loop once the task is over (on a later frame).</summary>
        internal static void Add(Task task, Action finish) => Add(() => task.IsCompleted, task, finish);

        /// <summary>Runs finish on the frame loop on the first later frame when ready answers true.</summary>
        internal static void Add(Func<bool> ready, Action finish) => Add(ready, null, finish);

        private static void Add(Func<bool> ready, Task task, Action finish)
        {
            lock (gate) entries.Add(new Entry { ready = ready, task = task, finish = finish, frame = Time.frameCount });
            if (runner == null)
            {
                var go = new GameObject("Background Work");
                runner = go.AddComponent<Runner>();
                Object.DontDestroyOnLoad(go);
            }
        }

        private static void Step()
        {
            List<Entry> due;
            lock (gate) due = entries.Where(e => e.frame < Time.frameCount && e.ready()).ToList();
            foreach (Entry entry in due)
            {
                lock (gate)
                {
                    if (!entries.Remove(entry)) continue;
                }
                try
                {
                    entry.finish();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>The hidden object whose Update finishes the pending work; a new run drops the work.</summary>
        private class Runner : MonoBehaviour
        {
            private void Update() => Step();

            private void OnDestroy()
            {
                if (!ReferenceEquals(runner, this)) return;
                runner = null;
                lock (gate) entries.Clear();
            }
        }
    }
}
