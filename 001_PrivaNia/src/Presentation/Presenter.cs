/*
 * Base presenter tied to a single view: the constructor subscribes to the view, and Dispose
 * unsubscribes and then runs the subclass's cleanup.
 */
using System;

namespace PrivaNia.Presentation
{
    public abstract class Presenter<V> : IDisposable where V : ISpecificView
    {
        protected readonly V view;

        public Presenter(V view)
        {
            this.view = view;
            // Runs before the derived constructor's body, so overrides may use only the view and
            // field initializers, not fields the derived constructor sets.
            AddViewListeners();
        }

        protected abstract void AddViewListeners();
        protected abstract void RemoveViewListeners();

        protected abstract void SetInitialScreen();

        /// <summary>
        /// Listeners are removed before OnDispose, so the view cannot call into a presenter that is
        /// partly torn down.
        /// </summary>
        public void Dispose()
        {
            RemoveViewListeners();
            OnDispose();
        }

        protected virtual void OnDispose()
        {
            return;
        }
    }
}
