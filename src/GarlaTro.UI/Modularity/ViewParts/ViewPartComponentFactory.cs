/*
 * Tracks the region keys it is told about and, for a given view, asks each factory in those
 * regions whether its applicability shares a key with the view's. Creation first waits for the
 * prerequisite that builds the component factories, then starts every matching factory at once.
 * Afterwards it collects the components that were built and are still registered in the
 * repository.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.Modularity;

namespace GarlaTro.UI.Modularity.ViewParts
{
    /// <summary>
    /// Builds the view parts made per view: once the UI factories are built, every factory placed
    /// in a region of the view part tree whose applicability matches the view's creates one
    /// component in that region, under the view's correlation id, so the view part repository
    /// gathers it for that view.
    /// </summary>
    internal sealed class ViewPartComponentFactory : IViewPartComponentFactory
    {
        private readonly IUiRepository _repository;
        private readonly IApplicabilityDescriptorProvider _viewApplicabilityProvider;
        private readonly IApplicabilityDescriptorProvider _viewPartApplicabilityProvider;
        private readonly IPrerequisiteValueProvider<bool> _buildComponentFactoriesTaskProvider;
        private readonly TaskFactory _taskFactory;
        /// <summary>
        /// Used as a set of region keys, and the byte value is never read. Only regions reported
        /// through OnRegionAdded are searched for factories.
        /// </summary>
        private readonly ConcurrentDictionary<UiKey, byte> _regions = new ConcurrentDictionary<UiKey, byte>();

        public ViewPartComponentFactory(IUiRepository repository, IApplicabilityDescriptorProvider viewApplicabilityProvider,
            IApplicabilityDescriptorProvider viewPartApplicabilityProvider, IPrerequisiteValueProvider<bool> buildComponentFactoriesTaskProvider, TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(repository, nameof(repository));
            Guard.ArgumentIsNotNull(viewApplicabilityProvider, nameof(viewApplicabilityProvider));
            Guard.ArgumentIsNotNull(viewPartApplicabilityProvider, nameof(viewPartApplicabilityProvider));
            Guard.ArgumentIsNotNull(buildComponentFactoriesTaskProvider, nameof(buildComponentFactoriesTaskProvider));
            Guard.ArgumentIsNotNull(taskFactory, nameof(taskFactory));

            _repository = repository;
            _viewApplicabilityProvider = viewApplicabilityProvider;
            _viewPartApplicabilityProvider = viewPartApplicabilityProvider;
            _buildComponentFactoriesTaskProvider = buildComponentFactoriesTaskProvider;
            _taskFactory = taskFactory;
        }

        public void OnRegionAdded(UiKey regionKey)
        {
            // Adding the same region twice keeps a single entry.
            _regions.TryAdd(regionKey, 0);
        }

        public void OnRegionRemoved(UiKey regionKey)
        {
            byte value;
            // Removing an unknown region does nothing.
            _regions.TryRemove(regionKey, out value);
        }

        public Task<IUiComponent[]> CreateViewPartComponetsAsync(ViewPartContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            // The prerequisite's bool value is ignored; only its completion matters. Unwrap makes
            // the returned task finish when all part creations have finished.
            return _buildComponentFactoriesTaskProvider.GetAsync().ContinueSynchronouslyWith(
                    _ => CreateComponents(context),
                    _taskFactory.Scheduler)
                .Unwrap(_taskFactory.Scheduler);
        }

        private Task<IUiComponent[]> CreateComponents(ViewPartContext context)
        {
            // The view's applicability keys are put into a set once, so each factory's keys can be
            // checked against it.
            var viewKeys = new HashSet<ApplicabilityContextKey>(_viewApplicabilityProvider.Create(context.ViewMetadata.Context));
            var creations = new List<Task<IController>>();
            // Keys of a ConcurrentDictionary is a snapshot, so regions added or removed during
            // this loop do not affect it.
            foreach (UiKey region in _regions.Keys)
            {
                foreach (IUiFactory factory in _repository.GetFactoriesByRegion(region))
                {
                    ComponentMetadata metadata;
                    // A factory qualifies only if it has metadata and shares at least one key with
                    // the view. For example, view keys {A, B} against part keys {B, C} match
                    // through B, while part keys {C} are skipped.
                    if (_repository.TryGetFactoryMetadata(factory.FactoryKey, out metadata) &&
                        _viewPartApplicabilityProvider.Create(metadata.Context).Any(viewKeys.Contains))
                    {
                        // Each factory builds in this region under the view's correlation id. A
                        // factory reached through two tracked regions is asked only for the region
                        // its index lists it under.
                        creations.Add(factory.CreateAsync(new UiFactoryComponentContext(context.CorrelationId, region)));
                    }
                }
            }

            if (creations.Count == 0)
            {
                // TaskFactory.ContinueWhenAll throws on an empty task array, so an empty result is
                // returned directly.
                return new IUiComponent[0].FromValue();
            }

            // A part that fails to build is left out; the others still reach the view.
            return _taskFactory.ContinueWhenAll(creations.ToArray(), tasks =>
                tasks.Where(t => t.Status == TaskStatus.RanToCompletion && t.Result != null)
                    .Select(t =>
                    {
                        IUiComponent component;
                        // The component is looked up again by key as an IUiComponent. One already
                        // destroyed, or one that does not offer itself this way, is dropped.
                        return _repository.TryResolveController(t.Result.ComponentKey, out component) ? component : null;
                    })
                    .Where(component => component != null)
                    .ToArray());
        }
    }
}
