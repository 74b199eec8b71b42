// Stand-in for UnityEngine.Coroutine and the yield instructions (Unity engine): a coroutine steps once a
// frame, after Update, or at the end of the frame for WaitForEndOfFrame; nested routines run inside it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    /// <summary>
    /// Unlike Unity's CustomYieldInstruction, this one does not implement IEnumerator, so it cannot
    /// be passed where an IEnumerator is expected.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingOn;
        private int yieldFrame;
        private float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Root = routine;
            stack.Push(routine);
        }

        internal MonoBehaviour Owner { get; }
        internal IEnumerator Root { get; }
        internal bool Done { get; private set; }

        internal void Stop()
        {
            Done = true;
            stack.Clear();
        }

        private bool Ready(Engine.Phase phase)
        {
            switch (waitingOn)
            {
                case null:
                    return phase == Engine.Phase.Update && Time.frameCount > yieldFrame;
                case WaitForEndOfFrame _:
                    return phase == Engine.Phase.EndOfFrame;
                case WaitForSeconds _:
                    return phase == Engine.Phase.Update && Time.time >= resumeTime;
                case CustomYieldInstruction custom:
                    return phase == Engine.Phase.Update && !custom.keepWaiting;
                case AsyncOperation operation:
                    return phase == Engine.Phase.Update && operation.isDone;
                case Coroutine other:
                    return other.Done;
                case IEnumerator enumerator:
                    return phase == Engine.Phase.Update;
                default:
                    return phase == Engine.Phase.Update && Time.frameCount > yieldFrame;
            }
        }

        /// <summary>Runs the routine up to its next yield when what it waits on is over.</summary>
        internal void Advance(Engine.Phase phase)
        {
            if (Done) return;
            try
            {
                if (phase != Engine.Phase.Start && !Ready(phase)) return;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Stop();
                return;
            }
            while (stack.Count > 0)
            {
                if (Done || Owner.destroyed) return;
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                // The routine may have stopped itself (or its object) while it ran.
                if (Done || Owner.destroyed) return;
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = current;
                yieldFrame = Time.frameCount;
                if (current is WaitForSeconds wait) resumeTime = Time.time + wait.seconds;
                if (current is Coroutine other && other.Done) continue;
                return;
            }
            Done = true;
        }
    }
}
