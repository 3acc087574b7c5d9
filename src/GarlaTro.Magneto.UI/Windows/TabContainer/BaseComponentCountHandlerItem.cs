/*
 * Tracks each added tab together with an observer that the subclass makes for it, and lets the
 * subclass fold a snapshot of those tabs into one value. OnComponentAdded creates the observer,
 * records the pair under the list lock, subscribes the observer and returns a token. The token's
 * first DisposeAsync removes that exact pair, disposes the observer and then calls
 * OnComponentRemoved. Dispose instead empties the list and disposes every observer without calling
 * OnComponentRemoved, so a token disposed afterwards finds nothing and returns a completed task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    /// <summary>
    /// Keeps the tabs of a container with one property observer each, so a calculator can fold a
    /// value of all tabs (seen as <typeparamref name="TComponentPart"/>) into one for the window.
    /// </summary>
    internal abstract class BaseComponentCountHandlerItem<TComponentPart> : IComponentCountHandlerItem
        where TComponentPart : class
    {
        /// <summary>
        /// Pairs are kept in the order they were added; every read and write takes the lock on this
        /// list, so a snapshot never sees a half-done add or remove.
        /// </summary>
        private readonly List<KeyValuePair<IMagnetoTabComponent, IComponentPropertyObserver>> _components =
            new List<KeyValuePair<IMagnetoTabComponent, IComponentPropertyObserver>>();

        /// <summary>
        /// Called once per addition, so a component added twice gets two separate pairs and
        /// observers.
        /// </summary>
        public abstract IComponentPropertyObserver CreateObserverForComponent(IMagnetoTabComponent component);

        /// <summary>
        /// Called once the component has left the list and its observer has been disposed.
        /// </summary>
        public abstract Task OnComponentRemoved(IMagnetoTabComponent component, IComponentPropertyObserver observer);

        public IAsyncDisposable OnComponentAdded(IMagnetoTabComponent component, out Task additionHandlingTask)
        {
            // The subclass's factory runs outside the lock, so its code never holds the list lock.
            var observer = CreateObserverForComponent(component);
            lock (_components)
            {
                // The pair is recorded before Subscribe, so the component is already listed when
                // its observer first reports.
                _components.Add(new KeyValuePair<IMagnetoTabComponent, IComponentPropertyObserver>(component, observer));
            }
            // The subscription's task goes back to the caller; the removal token is returned
            // whether or not that task has finished.
            additionHandlingTask = observer.Subscribe();
            return new RemovalToken(this, component, observer);
        }

        public virtual void Dispose()
        {
            KeyValuePair<IMagnetoTabComponent, IComponentPropertyObserver>[] components;
            lock (_components)
            {
                // Copying and clearing in one lock means each observer is disposed here exactly
                // once, and a later token's Remove finds its pair gone.
                components = _components.ToArray();
                _components.Clear();
            }
            foreach (var pair in components)
            {
                pair.Value.Dispose();
            }
        }

        /// <summary>
        /// Evaluates <paramref name="evaluator"/> over a snapshot of the hosted components, in the order they were added.
        /// </summary>
        protected TResult EvaluateCompositeComponentValue<TResult>(Func<List<TComponentPart>, TResult> evaluator)
        {
            List<TComponentPart> snapshot;
            lock (_components)
            {
                // Each component must also be a TComponentPart: the cast through object throws
                // InvalidCastException otherwise. The evaluator then works on its own copy,
                // outside the lock.
                snapshot = _components.Select(x => (TComponentPart)(object)x.Key).ToList();
            }
            return evaluator(snapshot);
        }

        private Task Remove(IMagnetoTabComponent component, IComponentPropertyObserver observer)
        {
            bool removed;
            lock (_components)
            {
                // KeyValuePair compares both key and value, so only this exact component and
                // observer pair is removed, even when the same component was added more than once.
                removed = _components.Remove(new KeyValuePair<IMagnetoTabComponent, IComponentPropertyObserver>(component, observer));
            }
            if (!removed)
            {
                // Already removed by Dispose: the observer was disposed there, and
                // OnComponentRemoved is not called.
                return Task.FromResult(false);
            }
            observer.Dispose();
            return OnComponentRemoved(component, observer);
        }

        private sealed class RemovalToken : IAsyncDisposable
        {
            private BaseComponentCountHandlerItem<TComponentPart> _owner;
            private readonly IMagnetoTabComponent _component;
            private readonly IComponentPropertyObserver _observer;

            public RemovalToken(BaseComponentCountHandlerItem<TComponentPart> owner, IMagnetoTabComponent component, IComponentPropertyObserver observer)
            {
                _owner = owner;
                _component = component;
                _observer = observer;
            }

            public Task DisposeAsync()
            {
                // Clearing the owner atomically lets only the first DisposeAsync remove the pair;
                // repeated or concurrent calls get a completed task.
                var owner = Interlocked.Exchange(ref _owner, null);
                return owner == null ? Task.FromResult(false) : owner.Remove(_component, _observer);
            }
        }
    }
}
