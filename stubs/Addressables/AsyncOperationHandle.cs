// Stand-in for UnityEngine.ResourceManagement.AsyncOperations (the Addressables package): the handles of an
// asset load, their status, result and Completed event; a coroutine can yield a handle to wait for it.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    /// <summary>One load, shared by every handle to it; released when its reference lets it go.</summary>
    internal sealed class AssetOperation
    {
        private readonly List<(Delegate key, Action run)> completed = new List<(Delegate, Action)>();

        internal bool done;
        internal bool released;
        internal object result;
        internal AsyncOperationStatus status = AsyncOperationStatus.None;

        /// <summary>A handler added after the end runs on the next frame.</summary>
        internal void AddCompleted(Delegate key, Action run)
        {
            if (done) BackgroundWork.Add(() => true, run);
            else completed.Add((key, run));
        }

        internal void RemoveCompleted(Delegate key)
        {
            int i = completed.FindIndex(c => Equals(c.key, key));
            if (i >= 0) completed.RemoveAt(i);
        }

        internal void Finish(object asset, AsyncOperationStatus outcome)
        {
            result = asset;
            status = outcome;
            done = true;
            var handlers = completed.ToArray();
            completed.Clear();
            foreach (var handler in handlers)
            {
                try
                {
                    handler.run();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public struct AsyncOperationHandle : IEnumerator
    {
        internal readonly AssetOperation operation;

        internal AsyncOperationHandle(AssetOperation operation)
        {
            this.operation = operation;
        }

        public bool IsDone => operation != null && operation.done;
        public object Result => operation?.result;
        public AsyncOperationStatus Status => operation?.status ?? AsyncOperationStatus.None;

        public bool IsValid() => operation != null && !operation.released;

        public event Action<AsyncOperationHandle> Completed
        {
            add
            {
                AsyncOperationHandle self = this;
                operation.AddCompleted(value, () => value(self));
            }
            remove => operation.RemoveCompleted(value);
        }

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        internal readonly AssetOperation operation;

        internal AsyncOperationHandle(AssetOperation operation)
        {
            this.operation = operation;
        }

        /// <summary>
        /// A handle with no load is never done in this stub, so MoveNext keeps returning true;
        /// Addressables counts an invalid handle as done.
        /// </summary>
        public bool IsDone => operation != null && operation.done;
        /// <summary>
        /// With no load, Result and Status give default and None, and after release they still give
        /// the loaded asset; Addressables throws for any invalid handle.
        /// </summary>
        public TObject Result => operation?.result is TObject asset ? asset : default;
        public AsyncOperationStatus Status => operation?.status ?? AsyncOperationStatus.None;

        public bool IsValid() => operation != null && !operation.released;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                AsyncOperationHandle<TObject> self = this;
                operation.AddCompleted(value, () => value(self));
            }
            remove => operation.RemoveCompleted(value);
        }

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }
}
