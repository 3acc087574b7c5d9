/*
 * Tracks the open UI components reported by ambassadors in a dictionary keyed by component key,
 * and forwards opens and closes to a single observer. On open, the component's entry point is
 * resolved in a fixed order: the entry point source first, then the region component, then the
 * owner component, then any component already known for the same application instance. A component
 * with no resolvable entry point is not added. Duplicate opens and closes of unknown keys cause no
 * observer call. Every access to the dictionary holds its lock, and the observer is called only
 * after the lock is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.AmbassadorIntegration;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.UI.Components;

namespace GarlaTro.Magneto.MissionControl.UI
{
    /// <summary>
    /// UI component repository
    /// </summary>
    internal sealed class UiComponentRepository : IUiComponentRepository, IMissionControlAmbassadorComponentObserver, IApplicationObserver
    {
        #region Constants & Statics

        private static readonly ILog Logger = LogManager.GetLogger<UiComponentRepository>();

        #endregion
        #region Fields

        private readonly IUiComponentEntryPointSource _entryPointSource;
        private readonly IUiComponentRepositoryObserver _observer;
        /// <summary>
        /// Lookups build keys from a UI key plus an application instance id. The dictionary is
        /// guarded by locking on itself.
        /// </summary>
        private readonly Dictionary<ComponentKey, IComponent> _components = new Dictionary<ComponentKey, IComponent>();

        #endregion

        #region Constructors

        public UiComponentRepository(IUiComponentRepositoryObserver observer, IUiComponentEntryPointSource uiComponentEntryPointSource)
        {
            Guard.ArgumentIsNotNull(observer, nameof(observer));
            Guard.ArgumentIsNotNull(uiComponentEntryPointSource, nameof(uiComponentEntryPointSource));

            _observer = observer;
            _entryPointSource = uiComponentEntryPointSource;
        }

        #endregion

        #region Public Methods And Operators

        /// <summary>
        ///     Tries the get component entry point.
        /// </summary>
        /// <param name="componentKey">The component key.</param>
        /// <param name="entryPoint">The entry point.</param>
        /// <returns>True if a component exists, otherwise false.</returns>
        public bool TryGetComponentEntryPoint(ComponentKey componentKey, out DesktopShellApplicationEntryPointInstanceDto entryPoint)
        {
            Guard.ArgumentIsNotNull(componentKey, nameof(componentKey));

            IComponent model;
            // Returns false both when the key is unknown and when the component is known but has
            // no entry point.
            if (this.TryGetComponent(componentKey, out model))
            {
                entryPoint = model.ApplicationEntryPoint;
                return entryPoint != null;
            }

            entryPoint = null;
            return false;
        }

        /// <summary>
        /// Gets the list of components created by the specified application instance id & factory key
        /// </summary>
        public IComponent[] GetComponentsByFactoryKey(DesktopShellApplicationInstanceDto application, UiKey factoryKey)
        {
            Guard.ArgumentIsNotNull(application, nameof(application));

            List<IComponent> components = new List<IComponent>();

            // Matches are copied under the lock and returned as a new array, so callers can
            // iterate it without holding the lock.
            lock (_components)
            {
                foreach (IComponent component in _components.Values)
                {
                    // Application is compared with Equals and the factory key with the ==
                    // operator.
                    if (component.Application.Equals(application) && component.FactoryKey == factoryKey)
                    {
                        components.Add(component);
                    }
                }
            }

            return components.ToArray();
        }

        /// <summary>
        /// Gets the list of components created by the specified application instance id
        /// </summary>
        public IComponent[] GetApplicationComponents(DesktopShellApplicationInstanceDto application)
        {
            List<IComponent> components = new List<IComponent>();

            lock (_components)
            {
                foreach (IComponent component in _components.Values)
                {
                    if (component.Application.Equals(application))
                    {
                        components.Add(component);
                    }
                }
            }

            return components.ToArray();
        }

        public void OnBeginApplicationShutdown(DesktopShellApplicationInstanceDto descriptor)
        {
            // Only validates the argument. Components are removed when OnApplicationShutdown
            // arrives.
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));
        }

        public void OnApplicationShutdown(DesktopShellApplicationInstanceDto descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));

            List<IComponent> components;
            lock (_components)
            {
                // ToList materialises the matches before removal, since a Dictionary cannot be
                // changed while its Values are being enumerated.
                components = _components.Values.Where((component) => descriptor.Equals(component.Application)).ToList();

                foreach (var component in components)
                {
                    _components.Remove(component.ComponentKey);
                }
            }

            foreach (var component in components)
            {
                // Each removed component is reported with ApplicationShutdownEvent outside the
                // lock, and the returned tasks are not awaited.
                _observer.OnCloseComponent(component, DesktopShellCloseReason.ApplicationShutdownEvent);
            }
        }

        public Task OnOpenComponentAsync(string applicationInstanceId, IAmbassadorComponentDescriptor descriptor)
        {
            Guard.ArgumentIsNotNull(applicationInstanceId, nameof(applicationInstanceId));
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));

            DesktopShellApplicationEntryPointInstanceDto entryPoint;
            // When no entry point can be resolved, the component is silently skipped, and the
            // caller still gets a completed true task.
            if (TryFindComponentEntryPoint(applicationInstanceId, descriptor, out entryPoint))
            {
                var component = new Component(descriptor.ComponentKey, entryPoint)
                {
                    FactoryKey = descriptor.FactoryKey,
                    RegionKey = descriptor.RegionKey,
                    OwnerKey = descriptor.OwnerKey,
                    CorrelationId = descriptor.CorrelationId,
                    IsRestoredFromLayout = descriptor.IsRestoredFromLayout
                };

                // Components restored from layout are reported with the Layout reason;
                // all others are reported as activations.
                AddComponent(component, descriptor.IsRestoredFromLayout ? DesktopShellOpenReason.Layout : DesktopShellOpenReason.ActivationEvent);
            }

            return ThreadingExtensions.TrueTask;
        }

        public Task<bool> OnOpenWindowComponentAsync(string applicationInstanceId, IAmbassadorWindowComponentDescriptor descriptor)
        {
            Guard.ArgumentIsNotNull(applicationInstanceId, nameof(applicationInstanceId));
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));

            IComponent model;
            // An unknown component answers false without involving the observer.
            var componentKey = new ComponentKey(descriptor.ComponentKey, applicationInstanceId);
            if (TryGetComponent(componentKey, out model))
            {
                return _observer.OnOpenWindow(model, descriptor);
            }

            return ThreadingExtensions.FalseTask;
        }

        public Task OnCloseComponentAsync(string applicationInstanceId, UiKey key)
        {
            Guard.ArgumentIsNotNull(applicationInstanceId, nameof(applicationInstanceId));

            var componentKey = new ComponentKey(key, applicationInstanceId);
            // Ambassador close notifications always carry the ActivationEvent reason. An unknown
            // key does nothing.
            RemoveComponent(componentKey, DesktopShellCloseReason.ActivationEvent);

            return ThreadingExtensions.TrueTask;
        }

        #endregion

        #region Methods

        private void AddComponent(IComponent component, DesktopShellOpenReason reason)
        {
            lock (_components)
            {
                // The first registration under a key is kept and the observer is not notified a
                // second time.
                if (_components.ContainsKey(component.ComponentKey))
                {
                    // To support restarts and get feedback inside ambassador app
                    return;
                }

                // Added before the observer is told, so lookups made during the observer's
                // handling already find the component.
                _components.Add(component.ComponentKey, component);
            }

            // Don't wait for a response, since it can cause a deadlock
            _observer.OnOpenComponent(component, reason).IgnoreAwait(Logger, $"Failed to open component with key={component.ComponentKey}");
        }

        private void RemoveComponent(ComponentKey componentKey, DesktopShellCloseReason reason)
        {
            IComponent component;
            lock (_components)
            {
                // Closing a key that is not tracked, or was already removed, sends nothing to the
                // observer.
                if (!_components.TryGetValue(componentKey, out component))
                {
                    return;
                }

                _components.Remove(componentKey);
            }

            // Don't wait for a response, since it can cause a deadlock
            _observer.OnCloseComponent(component, reason).IgnoreAwait(Logger, $"Failed to close component with key={component.ComponentKey}");
        }

        private bool TryGetComponent(ComponentKey componentKey, out IComponent component)
        {
            lock (_components)
            {
                return _components.TryGetValue(componentKey, out component);
            }
        }

        private bool TryFindComponentEntryPoint(string applicationInstanceId, IAmbassadorComponentDescriptor descriptor, out DesktopShellApplicationEntryPointInstanceDto entryPoint)
        {
            // Some components must be wrapped in entry point, but do not come over this channel. For example a popup menu component is registered by EntryPointUasActivationManager.RegisterTransient method
            if (_entryPointSource.TryGetEntryPoint(applicationInstanceId, descriptor, out entryPoint))
            {
                return true;
            }

            // Find region first. It should be good enough for most cases
            IComponent region;
            ComponentKey regionKey = new ComponentKey(descriptor.RegionKey, applicationInstanceId);
            // For example, a descriptor whose region key is R in instance i1 takes the entry point
            // of component (R, i1) if it is known, and the owner is not consulted.
            if (TryGetComponent(regionKey, out region) && region != null)
            {
                entryPoint = region.ApplicationEntryPoint;
                return true;
            }

            IComponent owner;
            ComponentKey ownerKey = new ComponentKey(descriptor.OwnerKey, applicationInstanceId);
            if (TryGetComponent(ownerKey, out owner) && owner != null)
            {
                entryPoint = owner.ApplicationEntryPoint;
                return true;
            }

            // Likely a component from ambassador application
            if (TryGetApplicationEntryPoint(applicationInstanceId, out entryPoint))
            {
                return true;
            }

            entryPoint = null;
            return false;
        }

        private bool TryGetApplicationEntryPoint(string applicationInstanceId, out DesktopShellApplicationEntryPointInstanceDto entryPoint)
        {
            lock (_components)
            {
                // Returns the first match in dictionary enumeration order. If an instance has
                // components in several entry points, which one is chosen depends on that order.
                foreach (var component in _components.Values)
                {
                    if (component.ApplicationInstanceId == applicationInstanceId)
                    {
                        entryPoint = component.ApplicationEntryPoint;
                        return true;
                    }
                }
            }

            entryPoint = null;
            return false;
        }
        #endregion
    }
}
