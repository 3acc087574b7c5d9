/*
 * Translates UI component and entry point lifecycle events into calls on the toolbar controller
 * proxy. Each handler that compares the application with the multi-proc host ambassador's instance
 * descriptor returns early on a match, so that host is never reported. OnOpenComponent and
 * OnCloseComponent keep a shared map from entry point to its open components. Closing the last
 * component of an entry point reports the entry point as closed. OnEndLaunchEntryPoint reads the
 * map to choose between an opened and a faulted report, and OnApplicationShutdown drains every
 * entry point of the application. The map is only read or changed under a lock on itself, and
 * every controller call is made after that lock is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.AmbassadorIntegration;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.ToolbarIntegration;
using GarlaTro.Magneto.MissionControl.UI.Components;

namespace GarlaTro.Magneto.MissionControl.UI
{
    /// <summary>
    /// The observer is responsible for handling UI component lifecycle events and translating them into MissionControl notifications for the Toolbar
    /// </summary>
    internal sealed class ToolbarUiComponentRepositoryObserver : IUiComponentRepositoryObserver, IApplicationObserver, IEntryPointObserver
    {
        private static readonly ILog Logger = LogManager.GetLogger<ToolbarUiComponentRepositoryObserver>();

        private readonly IToolbarControllerProxy _controller;
        private readonly IMultiProcHostAmbassadorManager _multiProcHostAmbassadorManager;
        private readonly IAmbassadorRepository _ambassadorRepository;

        /// <summary>
        /// Maintains the list of active entry points in the Toolbar. Component is bound to an entry point when its initialized for the first time
        /// </summary>
        private readonly Dictionary<DesktopShellApplicationEntryPointInstanceDto, List<IComponent>> _entryPointsToComponents;

        public ToolbarUiComponentRepositoryObserver(IToolbarControllerProxy controller, IMultiProcHostAmbassadorManager multiProcHostAmbassadorManager, IAmbassadorRepository ambassadorRepository)
        {
            Guard.ArgumentIsNotNull(controller, nameof(controller));
            Guard.ArgumentIsNotNull(multiProcHostAmbassadorManager, nameof(multiProcHostAmbassadorManager));
            Guard.ArgumentIsNotNull(ambassadorRepository, nameof(ambassadorRepository));

            _controller = controller;
            _multiProcHostAmbassadorManager = multiProcHostAmbassadorManager;
            _ambassadorRepository = ambassadorRepository;
            // Starts empty. A key is added only with a list that receives a component at once, and
            // it is removed when its list empties or its application shuts down, so every list
            // held here has at least one component.
            _entryPointsToComponents = new Dictionary<DesktopShellApplicationEntryPointInstanceDto, List<IComponent>>();
        }

        /// <summary>
        /// Called when ambassador app needs to open a window. The request is logged and declined.
        /// </summary>
        public Task<bool> OnOpenWindow(IComponent component, IAmbassadorWindowComponentDescriptor descriptor)
        {
            Logger.InfoFormat("OnOpenWindow {0}. Ingoring", component.ComponentKey);
            // An already completed false result, so the caller never waits on this observer to
            // decline a window.
            return ThreadingExtensions.FalseTask;
        }

        /// <summary>
        /// Forwards a launching event to the controller, possibly after waiting for a previous
        /// instance of the same application to finish shutting down.
        /// </summary>
        public async Task OnBeginLaunchEntryPointAsync(DesktopShellApplicationEntryPointInstanceDto descriptor, DesktopShellOpenReason reason)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));

            // Launches belonging to the multi-proc host ambassador are not shown in the toolbar
            // and end here without an event.
            if (Equals(descriptor.Application, _multiProcHostAmbassadorManager.MultiProcHostAmbassadorInstanceDescriptor))
            {
                return;
            }

            Logger.InfoFormat("OnBeginLaunchEntryPointAsync({0}, {1})", descriptor, reason);

            // Wait until ambassador confims that the application is already shutting down
            IAmbassadorControllerProxy proxy;
            // When no ambassador is registered for this application id, the launching event is
            // forwarded at once without waiting.
            if (_ambassadorRepository.TryGetAmbassadorByApplicationId(descriptor.Application.ApplicationId, out proxy))
            {
                await proxy.ShutdownWaitingTask;
            }

            // Awaited, so the task returned to the caller completes only after the controller's
            // task does.
            await _controller.OnBeginOpenEntryPointAsync(new DesktopShellEntryPointLaunchingEventDto(descriptor, reason));
        }

        /// <summary>
        /// Called when an ambassador reported that it completed launching an entry point
        /// </summary>
        public void OnEndLaunchEntryPoint(DesktopShellApplicationEntryPointInstanceDto descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));

            if (Equals(descriptor.Application, _multiProcHostAmbassadorManager.MultiProcHostAmbassadorInstanceDescriptor))
            {
                return;
            }

            Logger.InfoFormat("OnEndLaunchEntryPoint({0})", descriptor);

            bool containsEntryPoint;
            // The lock covers only the lookup; the controller is called outside it, so a slow
            // controller cannot hold up component registration.
            lock (_entryPointsToComponents)
            {
                containsEntryPoint = _entryPointsToComponents.ContainsKey(descriptor);
            }

            // The key exists only if OnOpenComponent registered at least one component with both
            // entry point values set before this call. For example, an entry point that opened two
            // views is reported as opened, while one that opened none is reported as faulted with
            // a fixed message.
            if (containsEntryPoint)
            {
                _controller.OnOpenEntryPoint(descriptor);
            }
            else
            {
                // It happens when an ambassador reports that it completed launching an entry point, but no UI components were registered by the entry point by the time EndLaunchEntryPoint was called
                Logger.WarnFormat("Entry point not registered");
                _controller.OnFaultedEntryPoint(new DesktopShellEntryPointLaunchFailedEventDto(descriptor, @"There are no components in entry point"));
            }
        }

        /// <summary>
        /// Reports a launch failure using only the exception message and leaves the entry point map
        /// untouched.
        /// </summary>
        public void OnFaultedEntryPoint(DesktopShellApplicationEntryPointInstanceDto descriptor, Exception error)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));
            Guard.ArgumentIsNotNull(error, nameof(error));

            if (Equals(descriptor.Application, _multiProcHostAmbassadorManager.MultiProcHostAmbassadorInstanceDescriptor))
            {
                return;
            }

            // The exception is passed as the logged error and the descriptor fills the {0}
            // placeholder.
            Logger.ErrorFormat("OnFaultedEntryPoint({0})", error, descriptor);

            _controller.OnFaultedEntryPoint(new DesktopShellEntryPointLaunchFailedEventDto(descriptor, error.Message));
        }

        /// <summary>
        /// Called when an ambassador starts shutting down an entire application
        /// </summary>
        public void OnBeginApplicationShutdown(DesktopShellApplicationInstanceDto descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));

            // No need to handle it since we'll see a notification for each entry point that is getting closed
            Logger.InfoFormat("OnBeginApplicationShutdown({0}). Ingoring", descriptor);
        }

        /// <summary>
        /// Closes every tracked view and entry point that belongs to the application, whether or
        /// not individual close events arrived first.
        /// </summary>
        public void OnApplicationShutdown(DesktopShellApplicationInstanceDto descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));

            // All entry points & components are supposed to be closed by this time
            Logger.InfoFormat("OnApplicationShutdown({0})", descriptor);

            List<IComponent> components = new List<IComponent>();
            List<DesktopShellApplicationEntryPointInstanceDto> entryPoints = new List<DesktopShellApplicationEntryPointInstanceDto>();
            // Matching entries are collected and removed under the lock, and the controller is
            // notified afterwards from the local copies.
            lock (_entryPointsToComponents)
            {
                // The keys are copied first because removing from a Dictionary while enumerating
                // it would break the enumeration.
                foreach (DesktopShellApplicationEntryPointInstanceDto entryPoint in _entryPointsToComponents.Keys.ToList())
                {
                    if (descriptor.Equals(entryPoint.Application))
                    {
                        entryPoints.Add(entryPoint);
                        components.AddRange(_entryPointsToComponents[entryPoint]);
                        _entryPointsToComponents.Remove(entryPoint);
                    }
                }
            }

            // Views are closed before their entry points. For example, entry point A with two
            // components and B with one give three OnCloseView calls, then two OnCloseEntryPoint
            // calls, all with ApplicationShutdownEvent.
            foreach (IComponent model in components)
            {
                DesktopShellCloseViewEventDto viewDescriptor = CreateCloseViewDescriptor(model, DesktopShellCloseReason.ApplicationShutdownEvent);
                _controller.OnCloseView(viewDescriptor);
            }

            foreach (DesktopShellApplicationEntryPointInstanceDto entryPoint in entryPoints)
            {
                _controller.OnCloseEntryPoint(new DesktopShellEntryPointClosedEventDto(entryPoint, DesktopShellCloseReason.ApplicationShutdownEvent));
            }
        }

        public Task OnOpenComponent(IComponent component, DesktopShellOpenReason reason)
        {
            Guard.ArgumentIsNotNull(component, nameof(component));

            // The host's components are acknowledged with true but never reported or tracked.
            if (Equals(component.Application, _multiProcHostAmbassadorManager.MultiProcHostAmbassadorInstanceDescriptor))
            {
                return ThreadingExtensions.TrueTask;
            }

            Logger.InfoFormat("Mission control received a notification from application bundle {0} that a new UI component {1} is created in entry point {2}", component.Application, component.ComponentKey.Key, component.EntryPoint);

            // Components lacking either entry point value are neither reported nor tracked, so
            // they never count towards an entry point being open.
            if (component.EntryPoint != null && component.ApplicationEntryPoint != null)
            {
                // The view id is the string form of the component's UI key, and the entry point is
                // rebuilt from Application and EntryPoint. CreateCloseViewDescriptor builds the
                // same view, so the open and close events of one component match.
                DesktopShellOpenViewEventDto viewDescriptor = new DesktopShellOpenViewEventDto(new DesktopShellViewInstanceDto(component.ComponentKey.Key.ToString(), new DesktopShellApplicationEntryPointInstanceDto(component.Application, component.EntryPoint), component.IsRestoredFromLayout), reason);
                _controller.OnOpenView(viewDescriptor);

                // Registration follows the view report, so the first view of a new entry point
                // reaches the controller before the entry point is tracked.
                RegisterComponentEntryPoint(component);
            }

            return ThreadingExtensions.TrueTask;
        }

        public Task OnCloseComponent(IComponent component, DesktopShellCloseReason reason)
        {
            if (Equals(component.Application, _multiProcHostAmbassadorManager.MultiProcHostAmbassadorInstanceDescriptor))
            {
                return ThreadingExtensions.TrueTask;
            }

            // Same condition as on open, so a component that was never tracked is also never
            // reported as closed.
            if (component.EntryPoint != null && component.ApplicationEntryPoint != null)
            {
                DesktopShellCloseViewEventDto descriptor = CreateCloseViewDescriptor(component, reason);
                _controller.OnCloseView(descriptor);

                // Runs after OnCloseView, so when the last view closes, its view-closed event
                // comes before the entry-point-closed event.
                UnregisterComponentEntryPoint(component, reason);
            }

            return ThreadingExtensions.TrueTask;
        }

        /// <summary>
        /// Creates an outgoing event
        /// </summary>
        private static DesktopShellCloseViewEventDto CreateCloseViewDescriptor(IComponent component, DesktopShellCloseReason reason)
        {
            // Used both for single closes and for application shutdown, with the reason passed
            // through unchanged.
            DesktopShellCloseViewEventDto descriptor = new DesktopShellCloseViewEventDto(new DesktopShellViewInstanceDto(component.ComponentKey.Key.ToString(), new DesktopShellApplicationEntryPointInstanceDto(component.Application, component.EntryPoint), component.IsRestoredFromLayout), reason);
            return descriptor;
        }

        /// <summary>
        /// Called when an entry point wants to register a component in the MissionControl that is wrapped into the Toolbar
        /// </summary>
        private void RegisterComponentEntryPoint(IComponent component)
        {
            // The first component seen for an entry point creates its list. Later components are
            // appended in arrival order.
            lock (_entryPointsToComponents)
            {
                List<IComponent> components;
                if (!_entryPointsToComponents.TryGetValue(component.ApplicationEntryPoint, out components))
                {
                    Logger.InfoFormat("Mission control detected that a new entry point {0} is open in an application bundle {1}.", component.EntryPoint, component.Application);

                    // New entry point
                    components = new List<IComponent>();
                    _entryPointsToComponents.Add(component.ApplicationEntryPoint, components);
                }

                components.Add(component);
            }
        }

        private void UnregisterComponentEntryPoint(IComponent component, DesktopShellCloseReason reason)
        {
            bool lastComponent;
            lock (_entryPointsToComponents)
            {
                List<IComponent> components;
                // A null entry point or a missing key ends the call with no event, which also
                // covers entries already drained by OnApplicationShutdown.
                if (component.ApplicationEntryPoint == null || !_entryPointsToComponents.TryGetValue(component.ApplicationEntryPoint, out components))
                {
                    // Already closed. Happens when EndLaunchEntryPoint is followed by OnFaultedEntryPoint
                    return;
                }

                // If the component is not in the list, Remove changes nothing and the count stays
                // above zero, so no close is reported.
                components.Remove(component);
                // For example, with [a, b] listed, closing a leaves one and reports nothing.
                // Closing b then leaves zero, so the key is dropped and OnCloseEntryPoint is sent
                // with the reason of b's close.
                lastComponent = components.Count == 0;
                if (lastComponent)
                {
                    _entryPointsToComponents.Remove(component.ApplicationEntryPoint);
                }
            }

            // The closed event is sent outside the lock, using the entry point taken from the
            // component itself.
            if (lastComponent)
            {
                Logger.InfoFormat("Mission control detected that an entry point {0} is closed in an application bundle {1}.", component.EntryPoint, component.Application);
                DesktopShellEntryPointClosedEventDto eventDto = new DesktopShellEntryPointClosedEventDto(component.ApplicationEntryPoint, reason);
                _controller.OnCloseEntryPoint(eventDto);
            }
        }
    }
}
