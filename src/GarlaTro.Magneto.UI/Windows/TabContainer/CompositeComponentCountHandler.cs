/*
 * Keeps the list of the container's tabs and passes each addition to every subscribed handler
 * item, gathering their removal tokens into one ComponentSubscription. After each addition,
 * initialization or removal, it takes a snapshot of the list and calls each addition observer with
 * a new version of its own context, choosing OnSingleComponent or OnMultipleComponents by the
 * snapshot's size. All the tasks of one step are joined on the background task factory. Handler
 * items subscribed later only receive tabs added after they subscribe.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common.Extensions;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    /// <summary>
    /// The child component handler of a tab container: hands each added tab to the subscribed
    /// handler items, in subscription order, and tells the addition observers whether the container
    /// now holds a single tab or several, after each addition, initialization and removal.
    /// </summary>
    internal sealed class CompositeComponentCountHandler : IChildComponentHandler
    {
        private readonly OwnerTabContainerComponentContext _containerComponentContext;
        private readonly TaskFactory _backgroundTaskFactory;
        /// <summary>
        /// Unlike _components, these two lists are not locked; they are filled by the Subscribe
        /// methods and read on every addition and disposal.
        /// </summary>
        private readonly List<IComponentCountObserver> _additionObservers = new List<IComponentCountObserver>();
        private readonly List<IComponentCountHandlerItem> _handlerItems = new List<IComponentCountHandlerItem>();
        /// <summary>
        /// The current tabs in the order they were added; only this list is locked.
        /// </summary>
        private readonly List<IMagnetoTabComponent> _components = new List<IMagnetoTabComponent>();

        public CompositeComponentCountHandler(IMagnetoWindowComponent containerComponent, TaskFactory backgroundTaskFactory, TaskFactory uiTaskFactory)
        {
            _containerComponentContext = new OwnerTabContainerComponentContext(containerComponent, backgroundTaskFactory, uiTaskFactory);
            _backgroundTaskFactory = backgroundTaskFactory;
        }

        public void SubscribeAdditionObserver(IComponentCountObserver observer)
        {
            _additionObservers.Add(observer);
        }

        public void Subscribe(IComponentCountHandlerItem handlerItem)
        {
            _handlerItems.Add(handlerItem);
        }

        public IAsyncDisposable OnComponentAdded(IMagnetoTabComponent component, out Task additionHandlingTask)
        {
            lock (_components)
            {
                // Added before notifying, so the count reported below already includes this tab.
                _components.Add(component);
            }

            var tasks = new List<Task>();
            var subscriptions = new List<IAsyncDisposable>();
            foreach (var handlerItem in _handlerItems)
            {
                Task itemTask;
                // Items are called in the order they subscribed; each returns a token that undoes
                // its own part.
                subscriptions.Add(handlerItem.OnComponentAdded(component, out itemTask));
                tasks.Add(itemTask);
            }
            // The count notification is joined into the same task as the items' work.
            tasks.Add(NotifyCountObservers());

            additionHandlingTask = _backgroundTaskFactory.ContinueWhenAll(tasks);
            // Disposing the returned token removes the tab and disposes every item's token.
            return new ComponentSubscription(this, component, subscriptions);
        }

        public Task OnComponentInitialized(IMagnetoTabComponent component)
        {
            lock (_components)
            {
                // A tab that is not in the list, never added or already removed, triggers no
                // notification.
                if (!_components.Contains(component))
                {
                    return ThreadingExtensions.TrueTask;
                }
            }
            return NotifyCountObservers();
        }

        public void Dispose()
        {
            foreach (var handlerItem in _handlerItems)
            {
                handlerItem.Dispose();
            }
            foreach (var observer in _additionObservers)
            {
                observer.Dispose();
            }
        }

        private Task NotifyCountObservers()
        {
            IMagnetoTabComponent[] components;
            lock (_components)
            {
                components = _components.ToArray();
            }
            // An empty container notifies nobody and takes no version.
            if (components.Length == 0)
            {
                return ThreadingExtensions.TrueTask;
            }

            // Example: one tab calls OnSingleComponent with that tab; two tabs call
            // OnMultipleComponents with both. ToList makes every call right away, all with the
            // same version.
            var version = _containerComponentContext.IncrementVersion();
            var tasks = components.Length == 1
                ? _additionObservers.Select(o => o.OnSingleComponent(_containerComponentContext, version, components[0])).ToList()
                : _additionObservers.Select(o => o.OnMultipleComponents(_containerComponentContext, version, components)).ToList();
            return _backgroundTaskFactory.ContinueWhenAll(tasks);
        }

        private Task OnComponentRemoved(IMagnetoTabComponent component, List<IAsyncDisposable> subscriptions)
        {
            lock (_components)
            {
                // Removed before notifying, so going from two tabs to one reports a single tab;
                // List.Remove drops only the first matching entry.
                _components.Remove(component);
            }
            // Each handler item's token runs that item's own cleanup for this tab.
            var tasks = subscriptions.Select(s => s.DisposeAsync()).ToList();
            tasks.Add(NotifyCountObservers());
            return _backgroundTaskFactory.ContinueWhenAll(tasks);
        }

        private sealed class ComponentSubscription : IAsyncDisposable
        {
            private CompositeComponentCountHandler _owner;
            private readonly IMagnetoTabComponent _component;
            private readonly List<IAsyncDisposable> _subscriptions;

            public ComponentSubscription(CompositeComponentCountHandler owner, IMagnetoTabComponent component, List<IAsyncDisposable> subscriptions)
            {
                _owner = owner;
                _component = component;
                _subscriptions = subscriptions;
            }

            public Task DisposeAsync()
            {
                // Clearing the owner atomically means only the first DisposeAsync removes the tab;
                // later calls do nothing.
                var owner = Interlocked.Exchange(ref _owner, null);
                return owner == null ? ThreadingExtensions.TrueTask : owner.OnComponentRemoved(_component, _subscriptions);
            }
        }
    }
}
