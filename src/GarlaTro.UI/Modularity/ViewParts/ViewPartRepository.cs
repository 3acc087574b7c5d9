using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using GarlaTro.Contracts.Context;
using GarlaTro.UI.Modularity.ViewParts;

namespace GarlaTro.UI.Modularity.ViewParts
{
    /// <summary>
    /// Provides an implementation of IViewPartConstructor.
    /// </summary>
    internal sealed class ViewPartRepository : IViewPartConstructor
    {
        /// <summary>
        /// Provides an implementation of IViewPart.
        /// Disclaimer: not thread-safe
        /// </summary>
        private sealed class ViewPart : IViewPart, IComparable<ViewPart>, IComparable<IViewPart>, IComparable
        {
            /// <summary>
            /// The descriptor
            /// </summary>
            private readonly ViewPartDescriptor _descriptor;

            /// <summary>
            /// The key
            /// </summary>
            private readonly UiKey _key = UiKey.Create();

            /// <summary>
            /// The items
            /// </summary>
            private List<ViewPart> _items;

            /// <summary>
            /// The owning component.
            /// </summary>
            private readonly IUiComponent _owningComponent;

            /// <summary>
            /// The is added to region
            /// </summary>
            private bool _isAddedToRegion;

            /// <summary>
            /// Initializes a new instance of the <see cref="ViewPart"/> class.
            /// </summary>
            public ViewPart(ViewPartDescriptor descriptor, IUiComponent owningComponent = null)
            {
                _descriptor = descriptor;
                _owningComponent = owningComponent;
            }

            /// <summary>
            /// Constructor that may be used to set if the component will be added to the region controller.
            /// This is preferred over setting in a public setter.
            /// </summary>
            /// <param name="descriptor"></param>
            /// <param name="isAddedToRegion"></param>
            public ViewPart(ViewPartDescriptor descriptor, bool isAddedToRegion)
            {
                _descriptor = descriptor;
                _isAddedToRegion = isAddedToRegion;
            }

            /// <summary>
            /// Gets the key.
            /// </summary>
            /// <value>
            /// The key.
            /// </value>
            public UiKey Key
            {
                get { return _key; }
            }

            /// <summary>
            /// Gets the owning component.
            /// </summary>
            /// <value>
            /// The owning component.
            /// </value>
            public IUiComponent OwningComponent
            {
                get { return _owningComponent; }
            }

            /// <summary>
            /// Gets the component.
            /// </summary>
            /// <value>
            /// The component.
            /// </value>
            public IUiComponent Component
            {
                get { return _descriptor.Component; }
            }

            /// <summary>
            /// Gets the items.
            /// </summary>
            /// <value>
            /// The items.
            /// </value>
            public IEnumerable<IViewPart> Items
            {
                // A part with no children returns an empty sequence instead of null.
                get { return ((IEnumerable<IViewPart>) _items) ?? Enumerable.Empty<IViewPart>(); }
            }

            public long Order
            {
                get { return _descriptor.Order; }
            }

            /// <summary>
            /// Gets a bool indicating if this part was added to a region already.
            /// </summary>
            public bool IsAddedToRegion
            {
                get { return _isAddedToRegion; }
            }

            /// <summary>
            /// Adds the specified item.
            /// </summary>
            /// <param name="item">The item.</param>
            public void Add(ViewPart item)
            {
                if (_items == null)
                    _items = new List<ViewPart>();

                _items.Add(item);

                // Marks the child as attached so the tree builder never attaches it a second time.
                item._isAddedToRegion = true;
            }

            /// <summary>
            /// Sorts this part by order.
            /// </summary>
            public void Sort()
            {
                if (_items != null && _items.Count > 1)
                    _items.Sort();
            }

            /// <summary>
            /// Compares with other view part.
            /// </summary>
            /// <param name="other">The other.</param>
            /// <returns></returns>
            public int CompareTo(ViewPart other)
            {
                // Ordering is by descriptor order alone; equal orders compare as equal and
                // List.Sort does not keep their insertion order.
                return _descriptor.Order.CompareTo(other._descriptor.Order);
            }

            /// <summary>
            /// Compares with other view part.
            /// </summary>
            /// <param name="other">The other.</param>
            /// <returns></returns>
            public int CompareTo(IViewPart other)
            {
                // A null counts as smaller, so it sorts first.
                if (other == null) return 1;
                return _descriptor.Order.CompareTo(other.Order);
            }

            /// <summary>
            /// Compares with other view part.
            /// </summary>
            /// <param name="obj">The obj.</param>
            /// <returns></returns>
            public int CompareTo(object obj)
            {
                return CompareTo(obj as IViewPart);
            }
        }

        /// <summary>
        /// Provides an implementation of an ordered immutable list of ViewPartDescriptor instances.
        /// Disclaimer: not thread-safe
        /// </summary>
        private sealed class ApplicableComponentsCollection
        {
            #region Fields

            /// <summary>
            /// The applicable components
            /// </summary>
            private readonly List<ViewPartDescriptor> _applicableComponents;

            /// <summary>
            /// The correlated components
            /// </summary>
            private readonly List<ViewPartDescriptor> _correlatedComponents;

            #endregion

            /// <summary>
            /// Initializes a new instance of the <see cref="ApplicableComponentsCollection" /> class.
            /// </summary>
            /// <param name="applicableComponents">The applicable components.</param>
            /// <param name="correlatedComponents">The correlated components.</param>
            public ApplicableComponentsCollection(List<ViewPartDescriptor> applicableComponents, List<ViewPartDescriptor> correlatedComponents)
            {
                _applicableComponents = applicableComponents;
                _correlatedComponents = correlatedComponents;
            }

            #region Properties

            /// <summary>
            /// Gets the total count.
            /// </summary>
            public int Count
            {
                get { return _correlatedComponents.Count + _applicableComponents.Count; }
            }

            #endregion

            /// <summary>
            /// Gets value from index.
            /// </summary>
            /// <value>
            /// The <see cref="ViewPartDescriptor" />.
            /// </value>
            /// <param name="index">The index.</param>
            /// <returns></returns>
            public ViewPartDescriptor this[int index]
            {
                get
                {
                    // Indexes below the correlated count map to correlated items, the rest to
                    // applicable ones; for 2 correlated and 3 applicable, index 3 reads applicable
                    // item 1.
                    return index < _correlatedComponents.Count ? _correlatedComponents[index] : _applicableComponents[index - _correlatedComponents.Count];
                }
            }

            /// <summary>
            /// Add as last item.
            /// </summary>
            /// <param name="regionDescriptor">The region.</param>
            public void Add(ViewPartDescriptor regionDescriptor)
            {
                // Additions go to the end of the applicable list, so indexes already visited stay
                // fixed.
                _applicableComponents.Add(regionDescriptor);
            }

            /// <summary>
            /// Checks if a component is correlated or not.
            /// </summary>
            /// <param name="index">The index.</param>
            /// <returns></returns>
            public bool IsCorrelatedComponent(int index)
            {
                return index < _correlatedComponents.Count;
            }
        }

        /// <summary>
        /// Provides an implementation of the view part.
        /// </summary>
        private sealed class ViewPartDescriptor : IEquatable<ViewPartDescriptor>
        {
            /// <summary>
            /// The component
            /// </summary>
            private readonly IUiComponent _component;

            private readonly UiKey _correlationId;

            private readonly IEnumerable<ApplicabilityContextKey> _applicabilityKeys;

            private readonly long _order;

            /// <summary>
            /// Initializes a new instance of the <see cref="ViewPartDescriptor"/> class.
            /// </summary>
            /// <param name="component">The component.</param>
            /// <param name="correlationId"></param>
            /// <param name="applicabilityKeys"></param>
            /// <param name="order"></param>
            public ViewPartDescriptor(IUiComponent component, UiKey correlationId, IEnumerable<ApplicabilityContextKey> applicabilityKeys, long order)
            {
                _order = order;
                _component = component;
                _correlationId = correlationId;
                _applicabilityKeys = applicabilityKeys;
            }

            /// <summary>
            /// Gets the component.
            /// </summary>
            /// <value>
            /// The component.
            /// </value>
            public IUiComponent Component
            {
                get { return _component; }
            }

            /// <summary>
            /// Gets the component key.
            /// </summary>
            /// <value>
            /// The component key.
            /// </value>
            public UiKey ComponentKey
            {
                get { return _component.ComponentKey; }
            }

            /// <summary>
            /// Gets the region key.
            /// </summary>
            /// <value>
            /// The region key.
            /// </value>
            public UiKey RegionKey
            {
                get { return _component.RegionKey; }
            }

            /// <summary>
            /// Gets the applicability keys.
            /// </summary>
            /// <value>
            /// The applicability keys.
            /// </value>
            public IEnumerable<ApplicabilityContextKey> ApplicabilityKeys
            {
                get { return _applicabilityKeys; }
            }

            /// <summary>
            /// Gets the order.
            /// </summary>
            /// <value>
            /// The order.
            /// </value>
            public long Order
            {
                get { return _order; }
            }

            /// <summary>
            /// Gets the correlation id.
            /// </summary>
            /// <value>
            /// The correlation id.
            /// </value>
            public UiKey CorrelationId
            {
                get { return _correlationId; }
            }

            /// <summary>
            /// Determines whether the specified object is equal to this instance.
            /// </summary>
            /// <param name="other">The other.</param>
            /// <returns>
            /// true if the specified object is equal to this instance; otherwise, false.
            /// </returns>
            public bool Equals(ViewPartDescriptor other)
            {
                // Equality is by component reference while the hash uses the component key; two
                // descriptors for one component are the same entry in a set.
                return other != null && ReferenceEquals(_component, other._component);
            }

            /// <summary>
            /// Determines whether the specified <see cref="T:System.Object" /> is equal to this instance.
            /// </summary>
            /// <param name="obj">The <see cref="T:System.Object" /> to compare with this instance.</param>
            /// <returns>
            /// 	<c>true</c> if the specified <see cref="T:System.Object" /> is equal to this instance; otherwise, <c>false</c>.
            /// </returns>
            public override bool Equals(object obj)
            {
                return Equals(obj as ViewPartDescriptor);
            }

            /// <summary>
            /// Returns a hash code for this instance.
            /// </summary>
            /// <returns>
            /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
            /// </returns>
            public override int GetHashCode()
            {
                return _component.ComponentKey.GetHashCode();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewPartRepository" /> class.
        /// </summary>
        /// <param name="rootComponent">The root component.</param>
        /// <param name="viewPartComponentFactory">Optional factory for empty view parts</param>
        /// <param name="viewApplicabilityProvider">Optional view applicability provider</param>
        /// <param name="viewPartApplicabilityProvider">Optional view applicability provider</param>
        /// <param name="backgroundTaskScheduler">Optional background task scheduler</param>
        public ViewPartRepository(IUiComponent rootComponent, IViewPartComponentFactory viewPartComponentFactory, IApplicabilityDescriptorProvider viewApplicabilityProvider,
                                  IApplicabilityDescriptorProvider viewPartApplicabilityProvider, TaskScheduler backgroundTaskScheduler)
        {
            _viewPartComponentFactory = viewPartComponentFactory;
            _viewApplicabilityProvider = viewApplicabilityProvider;
            _viewPartApplicabilityProvider = viewPartApplicabilityProvider;
            _backgroundTaskScheduler = backgroundTaskScheduler;
            // The root has an empty correlation id and no applicability keys; it is reachable only
            // as a region parent, never as an applicable part.
            _rootComponent = new ViewPartDescriptor(rootComponent, UiKey.Empty, Enumerable.Empty<ApplicabilityContextKey>(), rootComponent.GetComponentOrder());
            AddComponent(_rootComponent);
        }

        #region IViewPartRepository Members

        /// <summary>
        /// Handles the component.
        /// </summary>
        /// <param name="context">The context.</param>
        public void HandleComponent(IUiComponentHandlerContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");

            // Only components whose region is already registered here are taken in, so a subtree
            // can grow only downward from the root.
            if (_components.ContainsKey(context.Component.RegionKey))
            {
                var component = context.Component;
                var metadata = context.Metadata;
                var order = component.GetComponentOrder(metadata);
                var applicabilityKeys = _viewPartApplicabilityProvider.Create(metadata.Context);
                var region = new ViewPartDescriptor(component, context.CorrelationId, applicabilityKeys, order);
                AddComponent(region);
            }
        }

        /// <summary>
        /// Gets the parts.
        /// </summary>
        /// <param name="viewComponent">View component.</param>
        /// <param name="viewMetadata">The view metadata.</param>
        /// <returns></returns>
        public Task<IViewPart> GetPartsAsync(IUiComponent viewComponent, ComponentMetadata viewMetadata)
        {
            return GetApplicableComponentsAsync(viewComponent, viewMetadata).ContinueSynchronouslyWith<ApplicableComponentsCollection, IViewPart>(
                applicableComponentsTask =>
                {
                    // The root is built already flagged as added to a region, so if the root
                    // descriptor shows up in the applicable list it is skipped and never attached
                    // under another part.
                    var root = new ViewPart(_rootComponent, true);
                    // Keyed by component key so every part is created once per call; children and
                    // parents found later reuse the same instance.
                    var dictionary = new Dictionary<UiKey, ViewPart> { { _rootComponent.ComponentKey, root } };
                    var applicableComponents = applicableComponentsTask.Result;
                    // Count is re-read on every pass because the collection grows while iterating:
                    // parents added below are visited afterwards so they get attached to their own
                    // parents in turn.
                    for (int i = 0; i < applicableComponents.Count; i++)
                    {
                        ViewPart currentView;
                        var currentDescriptor = applicableComponents[i];
                        // Correlated entries come first in the collection, so the index alone
                        // tells whether the part was produced for this request; only those get the
                        // view component as owner.
                        var isCorrelated = applicableComponents.IsCorrelatedComponent(i);
                        if (!dictionary.TryGetValue(currentDescriptor.ComponentKey, out currentView))
                        {
                            currentView = new ViewPart(currentDescriptor, isCorrelated ? viewComponent : null);
                            dictionary.Add(currentDescriptor.ComponentKey, currentView);
                        }
                        else if (currentView.IsAddedToRegion)
                        {
                            continue;
                        }

                        ViewPart currentParent;
                        ViewPartDescriptor parentDescriptor;
                        var parentKey = currentDescriptor.RegionKey;
                        // A parent missing from this tree but registered in the repository is
                        // created on demand and queued for processing, so the chain is walked up
                        // until it reaches the root or an unknown region key.
                        if (!dictionary.TryGetValue(parentKey, out currentParent) && _components.TryGetValue(parentKey, out parentDescriptor))
                        {
                            currentParent = new ViewPart(parentDescriptor);
                            dictionary.Add(parentKey, currentParent);
                            applicableComponents.Add(parentDescriptor);
                        }
                        // When the region key matches no registered component the part stays out
                        // of the tree; it is still in the dictionary and gets sorted, but it is
                        // unreachable from the root.
                        if (currentParent != null)
                            currentParent.Add(currentView);
                    }
                    //need to sort all parts after the whole tree has been constructed.
                    foreach (var part in dictionary.Values)
                    {
                        part.Sort();
                    }

                    return root;
                }, _backgroundTaskScheduler);
        }
        #endregion

        /// <summary>
        /// Adds the component.
        /// </summary>
        /// <param name="component">The component.</param>
        private void AddComponent(ViewPartDescriptor component)
        {
            // TryAdd makes registration happen once per component key; a second descriptor with
            // the same key is ignored, including its event subscription.
            var addResult = _components.TryAdd(component.ComponentKey, component);
            if (addResult)
            {
                // Registration has to run before the factory is told a region exists, so anything
                // it rebuilds in response can already find this component.
                RegisterComponent(component);
                // Allows recreation of view of parts
                _viewPartComponentFactory.OnRegionAdded(component.ComponentKey);
                // Subscribing only on a successful add keeps subscriptions one-to-one with entries
                // in the component map, matching the single unsubscribe in RemoveComponent.
                component.Component.Destroyed += OnComponentDestroyed;
            }
        }

        /// <summary>
        /// Registers the component.
        /// </summary>
        /// <param name="component">The component.</param>
        private void RegisterComponent(ViewPartDescriptor component)
        {
            ViewPartDescriptor region;
            HashSet<ViewPartDescriptor> regions;
            // A component joins a correlation bucket when its own correlation id is still open, or
            // when its parent region belongs to one that is; in that case it is not indexed by
            // applicability keys at all.
            if (_correlatedComponents.TryGetValue(component.CorrelationId, out regions) || (_components.TryGetValue(component.RegionKey, out region) && _correlatedComponents.TryGetValue(region.CorrelationId, out regions)))
            {
                // The sets are plain HashSets shared across threads, so every read and write of
                // one is done under a lock on that set.
                lock (regions)
                    regions.Add(component);
            }
            else
            {
                // An uncorrelated component with no applicability keys is indexed nowhere and can
                // only reach a tree as a parent pulled in by key.
                foreach (var key in component.ApplicabilityKeys)
                {
                    regions = _applicableComponents.GetOrAdd(key, _ => new HashSet<ViewPartDescriptor>());
                    lock (regions)
                        regions.Add(component);
                }
            }
        }

        /// <summary>
        /// Removes the component.
        /// </summary>
        /// <param name="componentKey">The component.</param>
        private void RemoveComponent(UiKey componentKey)
        {
            ViewPartDescriptor component;
            // TryRemove makes removal idempotent: a second Destroyed for the same key does
            // nothing.
            if (_components.TryRemove(componentKey, out component))
            {
                component.Component.Destroyed -= OnComponentDestroyed;
                UnregisterComponent(component);
                _viewPartComponentFactory.OnRegionRemoved(component.ComponentKey);
            }
        }

        /// <summary>
        /// Unregisters the component.
        /// </summary>
        /// <param name="component">The component.</param>
        private void UnregisterComponent(ViewPartDescriptor component)
        {
            HashSet<ViewPartDescriptor> region;
            // The correlation bucket is usually gone by the time of destruction because
            // UnregisterCorrelation removes it once parts are gathered.
            if (_correlatedComponents.TryGetValue(component.CorrelationId, out region))
            {
                lock (region)
                    region.Remove(component);
            }

            foreach (var key in component.ApplicabilityKeys)
            {
                // GetOrAdd creates an empty set for a key that has none, so removal never fails
                // for a missing key.
                region = _applicableComponents.GetOrAdd(key, _ => new HashSet<ViewPartDescriptor>());
                lock (region)
                    region.Remove(component);
            }
        }

        /// <summary>
        /// Called when [component destroyed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnComponentDestroyed(object sender, EventArgs e)
        {
            var component = (IUiComponent)sender;
            RemoveComponent(component.ComponentKey);
        }

        /// <summary>
        /// Gets the applicable components async.
        /// </summary>
        /// <param name="viewComponent">The view component.</param>
        /// <param name="viewMetadata">The view metadata.</param>
        /// <returns></returns>
        private Task<ApplicableComponentsCollection> GetApplicableComponentsAsync(IUiComponent viewComponent, ComponentMetadata viewMetadata)
        {
            // A fresh correlation id is opened for each request so that components created for it
            // during the factory call are collected into its own bucket.
            var correlationId = UiKey.Create();
            RegisterCorrelation(correlationId);
            var context = new ViewPartContext(viewComponent, viewMetadata, correlationId);
            // The context carries the correlation id; components the factory creates for it come
            // back through HandleComponent with that id and land in the bucket.
            var components = _viewPartComponentFactory.CreateViewPartComponetsAsync(context);
            return components.ContinueSynchronouslyWith(
                viewPartComponentsTask =>
                {
                    //create new collection because we need thread safety, optimistic algo won't work
                    var applicableComponentsResult = new List<ViewPartDescriptor>();
                    var correlatedComponentsResult = new List<ViewPartDescriptor>();
                    //cycle through component applicability contexts, get all bound components
                    var viewPartComponentApplicabilities =  _viewApplicabilityProvider.Create(viewMetadata.Context);
                    foreach (var key in viewPartComponentApplicabilities)
                    {
                        HashSet<ViewPartDescriptor> applicableComponents;
                        if (_applicableComponents.TryGetValue(key, out applicableComponents))
                        {
                            lock (applicableComponents)
                                applicableComponentsResult.AddRange(applicableComponents.ToList());
                        }
                    }

                    //resolve correlated components
                    HashSet<ViewPartDescriptor> correlatedComponents;
                    if (_correlatedComponents.TryGetValue(correlationId, out correlatedComponents))
                    {
                        lock (correlatedComponents)
                            correlatedComponentsResult = correlatedComponents.ToList();
                    }

                    // The bucket is closed after its contents are copied; components arriving
                    // later with this id fall back to applicability-key registration.
                    UnregisterCorrelation(correlationId);

                    // Correlated components are placed before applicable ones, which
                    // IsCorrelatedComponent relies on.
                    return new ApplicableComponentsCollection(applicableComponentsResult, correlatedComponentsResult);
                }, _backgroundTaskScheduler);
        }

        /// <summary>
        /// Registers the correlation.
        /// </summary>
        /// <param name="correlationId">The correlation id.</param>
        private void RegisterCorrelation(UiKey correlationId)
        {
            var components = new HashSet<ViewPartDescriptor>();
            _correlatedComponents.TryAdd(correlationId, components);
        }

        /// <summary>
        /// Unregisters the correlation.
        /// </summary>
        /// <param name="correlationId">The correlation id.</param>
        private void UnregisterCorrelation(UiKey correlationId)
        {
            HashSet<ViewPartDescriptor> components;
            _correlatedComponents.TryRemove(correlationId, out components);
        }

        private readonly ViewPartDescriptor _rootComponent;
        private readonly IViewPartComponentFactory _viewPartComponentFactory;
        private readonly IApplicabilityDescriptorProvider _viewApplicabilityProvider;
        private readonly IApplicabilityDescriptorProvider _viewPartApplicabilityProvider;
        private readonly TaskScheduler _backgroundTaskScheduler;
        private readonly ConcurrentDictionary<UiKey, ViewPartDescriptor> _components = new ConcurrentDictionary<UiKey, ViewPartDescriptor>();
        private readonly ConcurrentDictionary<ApplicabilityContextKey, HashSet<ViewPartDescriptor>> _applicableComponents = new ConcurrentDictionary<ApplicabilityContextKey, HashSet<ViewPartDescriptor>>();
        private readonly ConcurrentDictionary<UiKey, HashSet<ViewPartDescriptor>> _correlatedComponents = new ConcurrentDictionary<UiKey, HashSet<ViewPartDescriptor>>();
    }
}
