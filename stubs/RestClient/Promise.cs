// Stand-in for RSG.IPromise, IPromise<T>, Promise and Promise<T> (the promises RestClient returns): a
// promise settles once; Then and Catch give a new promise, and an exception thrown by a callback rejects it.
using System;
using System.Collections.Generic;

namespace RSG
{
    public interface IPromise
    {
        IPromise Catch(Action<Exception> onRejected);
    }

    /// <summary>
    /// Unlike RSG's IPromise&lt;T&gt;, this one offers only Then, and IPromise offers only Catch:
    /// there is no Done, Finally, value-mapping Then or Catch on a typed promise.
    /// </summary>
    public interface IPromise<PromisedT>
    {
        IPromise Then(Action<PromisedT> onResolved);
    }

    public class Promise : IPromise
    {
        private readonly List<(Action resolved, Action<Exception> rejected)> handlers = new List<(Action, Action<Exception>)>();
        private bool settled;
        private Exception rejection;

        public void Resolve() => Settle(null);

        public void Reject(Exception ex) => Settle(ex);

        private void Settle(Exception ex)
        {
            // RSG throws its own PromiseStateException when a settled promise is resolved or
            // rejected again, not InvalidOperationException.
            if (settled) throw new InvalidOperationException("The promise is already settled.");
            settled = true;
            rejection = ex;
            foreach (var handler in handlers) Run(handler.resolved, handler.rejected);
            handlers.Clear();
        }

        private void Subscribe(Action resolved, Action<Exception> rejected)
        {
            if (settled) Run(resolved, rejected);
            else handlers.Add((resolved, rejected));
        }

        private void Run(Action resolved, Action<Exception> rejected)
        {
            if (rejection == null) resolved();
            else rejected(rejection);
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            var result = new Promise();
            Subscribe(result.Resolve, ex =>
            {
                try
                {
                    onRejected(ex);
                }
                catch (Exception thrown)
                {
                    result.Reject(thrown);
                    return;
                }
                result.Resolve();
            });
            return result;
        }
    }

    public class Promise<PromisedT> : IPromise<PromisedT>
    {
        private readonly List<(Action<PromisedT> resolved, Action<Exception> rejected)> handlers =
            new List<(Action<PromisedT>, Action<Exception>)>();
        private bool settled;
        private PromisedT value;
        private Exception rejection;

        public void Resolve(PromisedT value) => Settle(value, null);

        public void Reject(Exception ex) => Settle(default, ex);

        private void Settle(PromisedT result, Exception ex)
        {
            if (settled) throw new InvalidOperationException("The promise is already settled.");
            settled = true;
            value = result;
            rejection = ex;
            foreach (var handler in handlers) Run(handler.resolved, handler.rejected);
            handlers.Clear();
        }

        private void Subscribe(Action<PromisedT> resolved, Action<Exception> rejected)
        {
            if (settled) Run(resolved, rejected);
            else handlers.Add((resolved, rejected));
        }

        private void Run(Action<PromisedT> resolved, Action<Exception> rejected)
        {
            if (rejection == null) resolved(value);
            else rejected(rejection);
        }

        public IPromise Then(Action<PromisedT> onResolved)
        {
            var result = new Promise();
            Subscribe(v =>
            {
                try
                {
                    onResolved(v);
                }
                catch (Exception thrown)
                {
                    result.Reject(thrown);
                    return;
                }
                result.Resolve();
            }, result.Reject);
            return result;
        }
    }
}
