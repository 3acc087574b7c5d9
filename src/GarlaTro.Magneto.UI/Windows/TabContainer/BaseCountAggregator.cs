/*
 * Keeps a running count of the hosted components whose observed flag equals a chosen value. Each
 * ComponentPropertyObserver remembers whether its component is counted and reports only changes,
 * +1 or -1, to OnCountChanged. OnCountChanged adds the change atomically, takes a new version from
 * this aggregator's context and hands both to the subclass's OnTotalCountChanged. When a tab
 * leaves, the base class disposes its observer and then calls OnComponentRemoved, whose Release
 * takes back the component's +1 if it was counted.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common.Extensions;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    /// <summary>
    /// Counts the hosted components whose observed flag has a given value and hands every change of
    /// that count, with a new version of the container context, to <see cref="OnTotalCountChanged"/>.
    /// </summary>
    internal abstract class BaseCountAggregator<TComponent, THandler> : BaseComponentCountHandlerItem<TComponent>
        where TComponent : class
        where THandler : class
    {
        private readonly OwnerTabContainerComponentContext _containerComponentContext;
        /// <summary>
        /// Changed only through Interlocked.Add in OnCountChanged; since each observer reports
        /// balanced +1/-1 transitions, it equals the number of observers currently counted.
        /// </summary>
        private int _totalCount;

        protected BaseCountAggregator(IMagnetoWindowComponent containerComponent, TaskFactory backgroundTaskFactory, TaskFactory uiTaskFactory)
        {
            // Each aggregator builds its own context from the window and the two task factories.
            _containerComponentContext = new OwnerTabContainerComponentContext(containerComponent, backgroundTaskFactory, uiTaskFactory);
        }

        protected OwnerTabContainerComponentContext ContainerComponentContext
        {
            get { return _containerComponentContext; }
        }

        public override Task OnComponentRemoved(IMagnetoTabComponent component, IComponentPropertyObserver observer)
        {
            // Only observers made by this class carry a count to release; for any other observer
            // nothing is taken back.
            var propertyObserver = observer as ComponentPropertyObserver;
            return propertyObserver != null ? propertyObserver.Release() : ThreadingExtensions.TrueTask;
        }

        /// <summary>
        /// Adds <paramref name="delta"/> to the count (0 re-evaluates it) and passes the new total on.
        /// </summary>
        protected Task OnCountChanged(int delta)
        {
            // Example: with a total of 2, delta -1 gives 1; delta 0 leaves the total as it is but
            // still takes a new version and reports again.
            var total = Interlocked.Add(ref _totalCount, delta);
            var version = _containerComponentContext.IncrementVersion();
            // The subclass receives both the total and the version taken for it.
            return OnTotalCountChanged(total, version);
        }

        protected abstract Task OnTotalCountChanged(int totalCount, int version);

        /// <summary>
        /// Follows one component's flag: counts it while the flag equals the counted value.
        /// </summary>
        protected sealed class ComponentPropertyObserver : IComponentPropertyObserver
        {
            private readonly BaseCountAggregator<TComponent, THandler> _owner;
            private readonly Action<TComponent, THandler> _unsubscribe;
            private readonly Action<TComponent, THandler> _subscribe;
            private readonly Func<TComponent, bool> _getValue;
            private readonly bool _countedValue;
            /// <summary>
            /// Created once in the constructor, so the same handler instance is attached in
            /// Subscribe and detached in Dispose.
            /// </summary>
            private readonly THandler _handler;
            private readonly object _sync = new object();
            /// <summary>
            /// Null after Dispose; every reader copies it to a local first because Dispose may
            /// clear it at any time.
            /// </summary>
            private TComponent _component;
            /// <summary>
            /// Whether this component is currently included in the owner's total; read and written
            /// only under _sync.
            /// </summary>
            private bool _isCounted;

            public ComponentPropertyObserver(
                BaseCountAggregator<TComponent, THandler> owner,
                TComponent component,
                Action<TComponent, THandler> subscribe,
                Action<TComponent, THandler> unsubscribe,
                Func<TComponent, bool> getValue,
                bool countedValue,
                Func<EventHandler, THandler> handlerFactory)
            {
                _owner = owner;
                _component = component;
                _subscribe = subscribe;
                _unsubscribe = unsubscribe;
                _getValue = getValue;
                _countedValue = countedValue;
                // The factory adapts OnValueChanged to the event's handler type.
                _handler = handlerFactory(OnValueChanged);
            }

            public Task Subscribe()
            {
                var component = _component;
                if (component == null)
                {
                    return ThreadingExtensions.TrueTask;
                }
                _subscribe(component, _handler);
                // Counting after attaching the handler includes the component's current value, and
                // a change that arrives right after the handler is attached is still seen.
                return Recount(component);
            }

            public void Dispose()
            {
                // Exchange lets only one caller detach the handler, even when Dispose and Release
                // both run.
                var component = Interlocked.Exchange(ref _component, null);
                if (component != null)
                {
                    _unsubscribe(component, _handler);
                }
            }

            /// <summary>
            /// Takes the component out of the count, when it was counted.
            /// </summary>
            public Task Release()
            {
                // Disposing first detaches the handler, so no later event can count the component
                // again after it has been released.
                Dispose();
                lock (_sync)
                {
                    if (!_isCounted)
                    {
                        return ThreadingExtensions.TrueTask;
                    }
                    // Example: a counted component gives -1 to the owner; one that was never
                    // counted changes nothing.
                    _isCounted = false;
                }
                return _owner.OnCountChanged(-1);
            }

            private void OnValueChanged(object sender, EventArgs e)
            {
                // Events that arrive after Dispose find null and are ignored; the task returned by
                // Recount is not awaited here.
                var component = _component;
                if (component != null)
                {
                    Recount(component);
                }
            }

            private Task Recount(TComponent component)
            {
                int delta;
                lock (_sync)
                {
                    // Example: in CanBeClosedAggregator the counted value is false, so a tab whose
                    // CanBeClosed turns false gives isCounted true and, if it was not counted
                    // before, delta +1.
                    var isCounted = _getValue(component) == _countedValue;
                    if (isCounted == _isCounted)
                    {
                        return ThreadingExtensions.TrueTask;
                    }
                    _isCounted = isCounted;
                    delta = isCounted ? 1 : -1;
                }
                // The owner is called outside _sync, so the subclass's work never runs while this
                // lock is held.
                return _owner.OnCountChanged(delta);
            }
        }
    }
}
