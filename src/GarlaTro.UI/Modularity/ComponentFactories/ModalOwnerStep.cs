/*
 * Makes a modal window block its owner region. Once the component's window is loaded and its
 * strategy is modal, the owner's availability controller is disabled until either the owner or the
 * component is destroyed. The window's topmost flag is copied from the owner's window controller
 * when one exists. The work runs as a task on the UI scheduler, and ModalSubscription holds the
 * disable token and both event subscriptions between those events.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Windows;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    ///	<summary>
    ///     	Represents a post-create component factory step, that handles modal behavior of
    ///         <see cref="IUiFactory" /> created components.
    ///     </summary>
    public class ModalOwnerStep : IPostCreateComponentStep
    {
        #region IPostCreateComponentStep Members

        ///	<summary>
        ///     	Executes part creation step for given arguments.
        ///     </summary>
        /// <param name="context"> Specifies the <see cref="ComponentContext" /> instance containing the event data. </param>
        ///	<param name="component"> Specifies the current <see cref="IUiComponent" />. </param>
        public Task ExecuteAsync(ComponentContext context, IUiComponent component)
        {
            // Without an owner availability controller, a window strategy or a window, the
            // component cannot act as a modal child, so the step finishes without doing anything.
            if (!context.Region.TryGetController(out IAvailabilityController owner) ||
                !component.TryGetController(out IWindowStrategyControllerPart strategy) ||
                !component.TryGetController(out IWindow window))
            {
                return ThreadingExtensions.TrueTask;
            }

            // The safe window controller is optional; SetTopMost skips the topmost copy when it is
            // null.
            context.Region.TryGetController(out ISafeWindowController windowController);
            
            // Subscribe touches window state, so it is started on the UI task factory's scheduler.
            // The returned task completes once subscribing is done, which can be before the window
            // loads.
            var task = new Task(new ModalSubscription(component, owner, strategy, window, windowController).Subscribe);
            task.Start(context.UiTaskFactory.Scheduler);
                
            return task;
        }

        #endregion

        private sealed class ModalSubscription
        {
            private readonly IController _component;
            private readonly IAvailabilityController _owner;
            private readonly IWindowStrategyControllerPart _windowStrategyControllerPart;
            private readonly IWindow _window;
            private readonly ISafeWindowController _safeWindowOwnerController;

            private IDisposable _subscription;

            public ModalSubscription(
                IController component,
                IAvailabilityController owner,
                IWindowStrategyControllerPart windowStrategyControllerPart,
                IWindow window,
                ISafeWindowController safeWindowOwnerController)
            {
                _component = component;
                _owner = owner;
                _windowStrategyControllerPart = windowStrategyControllerPart;
                _window = window;
                _safeWindowOwnerController = safeWindowOwnerController;
            }

            public void Subscribe()
            {
                // An already loaded window gets the modal setup immediately; any other window
                // waits for Loaded.
                if (_window.IsLoaded)
                {
                    Disable();
                    SetTopMost();
                    return;
                }

                _window.Loaded += OnControllerLoaded;
            }

            private void OnControllerLoaded(object sender, EventArgs e)
            {
                // The handler is detached first so the setup runs only once, even if Loaded fires
                // again.
                _window.Loaded -= OnControllerLoaded;
                Disable();
                SetTopMost();
            }

            private void Disable()
            {
                // A non-modal window leaves the owner untouched and registers no Destroyed
                // handlers.
                if (!_windowStrategyControllerPart.IsModal)
                {
                    return;
                }

                // Keeps the IDisposable returned by Disable until Handle disposes it.
                _subscription = _owner.Disable();
                _owner.Destroyed += Handle;
                _component.Destroyed += Handle;
            }

            private void SetTopMost()
            {
                if (_safeWindowOwnerController != null && _windowStrategyControllerPart.IsModal)
                {
                    _window.IsTopmost = _safeWindowOwnerController.IsTopmostSafe;
                }
            }

            private void Handle(object sender, EventArgs arguments)
            {
                // Interlocked.Exchange lets only the first of the two Destroyed events, even when
                // they are raised on different threads, unsubscribe both handlers and dispose the
                // token. The later event finds null and does nothing.
                var subscription = Interlocked.Exchange(ref _subscription, null);
                if (subscription != null)
                {
                    _owner.Destroyed -= Handle;
                    _component.Destroyed -= Handle;
                    subscription.Dispose();
                }
            }
        }
    }
}
