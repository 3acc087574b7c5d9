/*
 * Chooses a placement strategy for a region from an ordered list of component region adapters,
 * then uses it to get or change the container controller that holds a UI component. The region
 * controller is resolved from the repository by key. The first adapter whose IsApplicable accepts
 * the component type and that region does the work, and it is given the repository and
 * constructor. Moving a component keeps the current container when the region key is unchanged.
 * Otherwise it gets the target container, then removes the component from the old container and
 * adds it to the new one as two parallel tasks on the background task factory.
 */
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Core.Modularity.Controllers;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarlaTro.Contracts;
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;

namespace GarlaTro.UI.Modularity.RegionAdapters
{
    internal sealed class UiRegionAdapter : IUiRegionAdapter
    {
        private readonly IUiRepository _repository;
        private readonly IUiConstructor _constructor;
        private readonly TaskFactory _backgroundTaskFactory;
        private readonly IComponentRegionAdapter[] _adapters;

        public UiRegionAdapter(IUiRepository repository, IUiConstructor constructor, TaskFactory backgroundTaskFactory, params IComponentRegionAdapter[] adapters)
        {
            Guard.ArgumentIsNotNull(repository, nameof(repository));
            Guard.ArgumentIsNotNull(constructor, nameof(constructor));
            Guard.ArgumentIsNotNull(adapters, nameof(adapters));
            Guard.ArgumentIsNotNull(backgroundTaskFactory, nameof(backgroundTaskFactory));

            // ToArray copies the params array, so later changes the caller makes to its own array
            // do not change which adapters are consulted.
            _adapters = adapters.ToArray();
            _repository = repository;
            _constructor = constructor;
            _backgroundTaskFactory = backgroundTaskFactory;
        }

        public bool IsApplicable<TComponent>(ComponentMetadata componentMetadata) where TComponent : IUiComponent
        {
            Guard.ArgumentIsNotNull(componentMetadata, nameof(componentMetadata));

            // An unregistered region key returns false before ResolveController is reached, so
            // resolution is only attempted for registered keys.
            if (!_repository.IsComponentRegistered(componentMetadata.RegionKey))
            {
                return false;
            }

            var region = _repository.ResolveController<IController>(componentMetadata.RegionKey);
            // Uses the same per-adapter test as GetApplicableAdapter, so a true result means
            // GetContainerController would find an adapter for this region.
            return _adapters.Any(a => a.IsApplicable<TComponent>(_repository, region));
        }

        public Task<IContainerController<TComponent>> GetContainerController<TComponent>(IUiRegionAdapterContext context) where TComponent : IUiComponent
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            var region = _repository.ResolveController<IController>(context.Metadata.RegionKey);
            var adapter = GetApplicableAdapter<TComponent>(region);

            // There is no previous container on this path, so the adapter gets oldRegion as null,
            // unlike MoveComponentToContainer.
            return adapter.GetContainerController<TComponent>(context, _repository, _constructor, region, oldRegion: null);
        }

        public Task<IContainerController<TComponent>> MoveComponentToContainer<TComponent>(UiKey regionKey, TComponent component, ComponentMetadata componentMetadata) where TComponent : IUiComponent
        {
            Guard.ArgumentIsNotNull(component, nameof(component));
            Guard.ArgumentIsNotNull(regionKey, nameof(regionKey));

            // The current container is found from the component's own RegionKey and typed as a
            // container of TComponent.
            var oldRegion = _repository.ResolveController<IContainerController<TComponent>>(component.RegionKey);
            // Same target key: the existing container is returned through FromValue, and no
            // adapter, context or remove/add is involved.
            if (component.RegionKey == regionKey)
            {
                return oldRegion.FromValue();
            }

            var region = _repository.ResolveController<IController>(regionKey);
            var adapter = GetApplicableAdapter<TComponent>(region);
            // The context carries the component's correlation id, looked up by its ComponentKey,
            // together with the supplied metadata.
            var context = GetContext(component, componentMetadata);

            return adapter.GetContainerController<TComponent>(context, _repository, _constructor, region, oldRegion)
                .ContinueWith(newRegionTask =>
                {
                    // Result rethrows if the adapter's task faulted, so that failure faults the
                    // continuation and the returned task.
                    var newRegion = newRegionTask.Result;
                    // An adapter may return the container the component is already in, recognised
                    // by equal ComponentKey; the component is then neither removed nor added.
                    if (oldRegion.ComponentKey == newRegion.ComponentKey)
                    {
                        return newRegion.FromValue();
                    }

                    // Remove and Add start together and are not ordered; the continuation runs
                    // only after both finish, throws their combined exceptions if either failed,
                    // and otherwise yields the new container.
                    return _backgroundTaskFactory.ContinueWhenAll(new[]
                    {
                                (Task)oldRegion.Remove(component), newRegion.Add(component)
                    },
                    tasks =>
                    {
                        var aggregatedException = tasks.AggregateExceptions();
                        if (aggregatedException != null)
                        {
                            throw aggregatedException;
                        }

                        return newRegion;
                    });
                }, _backgroundTaskFactory)
                .Unwrap(_backgroundTaskFactory.Scheduler);
        }

        private IUiRegionAdapterContext GetContext(IUiComponent component, ComponentMetadata componentMetadata)
        {
            UiKey correlationId;
            // The bool result is ignored, so whatever TryGetCorrelationId leaves in the out value
            // is used even when no correlation id is found.
            _repository.TryGetCorrelationId(component.ComponentKey, out correlationId);
            return new UiRegionAdapterContext(correlationId, componentMetadata);
        }

        /// <summary>
        /// Adapters are tried in array order and the first match wins, so earlier adapters take
        /// precedence; if none matches, MetadataValidationException is thrown.
        /// </summary>
        private IComponentRegionAdapter GetApplicableAdapter<TComponent>(IController region) where TComponent : IUiComponent
        {
            foreach (var adapter in _adapters)
            {
                if (adapter.IsApplicable<TComponent>(_repository, region))
                {
                    return adapter;
                }
            }

            throw new MetadataValidationException("There is no registered region adapters for component");
        }
    }
}
