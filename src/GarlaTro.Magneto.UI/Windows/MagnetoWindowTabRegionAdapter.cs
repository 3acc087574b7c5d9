/*
 * Decides whether a tab component gets a window container when it is placed into the desktop or
 * work area, or into a region nested under either of them, and supplies that container.
 * IsApplicable accepts only the tab component type and those regions. GetContainerController
 * either reuses a container that is already registered, when restoring a layout or for dockable
 * metadata, or builds a new one. Building creates a window through the factory named by the view
 * metadata. Unless that factory is one of the two tab-less window factories, it then creates a tab
 * control region inside the new window, running continuations on the background scheduler.
 */
using System;
using System.Threading.Tasks;
using GarlaTro.Contracts;
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.RegionAdapters;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Builders;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Prerequisites;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Core.Modularity.Controllers;

namespace GarlaTro.Magneto.UI.Windows
{
    internal class MagnetoWindowTabRegionAdapter : IComponentRegionAdapter
    {
        private readonly IPrerequisiteRepository _prerequisiteRepository;
        private readonly IViewRegionKeyMetadataProcessor _viewRegionKeyMetadataProcessor;
        private readonly TaskFactory _backgroundTaskFactory;

        public MagnetoWindowTabRegionAdapter(IPrerequisiteRepository prerequisiteRepository,
            IViewRegionKeyMetadataProcessor viewRegionKeyMetadataProcessor, TaskFactory backgroundTaskFactory)
        {
            Guard.ArgumentIsNotNull(prerequisiteRepository, "prerequisiteRepository");
            Guard.ArgumentIsNotNull(viewRegionKeyMetadataProcessor, "viewRegionKeyMetadataProcessor");

            _prerequisiteRepository = prerequisiteRepository;
            _viewRegionKeyMetadataProcessor = viewRegionKeyMetadataProcessor;
            _backgroundTaskFactory = backgroundTaskFactory;
        }

        public bool IsApplicable<TComponent>(IUiRepository repository, IController region) where TComponent : IUiComponent
        {
            Guard.ArgumentIsNotNull(region, "region");
            Guard.ArgumentIsNotNull(repository, "repository");

            // This is an exact type match, so a type that only derives from or implements
            // IMagnetoTabComponent is rejected.
            if (typeof(IMagnetoTabComponent) != typeof(TComponent))
                return false;

            return region.ComponentKey == DesktopRegionBuilder.Key
                || region.ComponentKey == WorkAreaRegionBuilder.Key
                || IsParentRegionIsDesktopOrWorkArea(repository, region);
        }

        public Task<IContainerController<TComponent>> GetContainerController<TComponent>(IUiRegionAdapterContext context,
            IUiRepository repository, IUiConstructor constructor, IController newRegion,
            IContainerController<TComponent> oldRegion) where TComponent : IUiComponent
        {
            // Reuse happens only when restoring from a layout or when the metadata marks the view
            // dockable, and only if a container of the requested type is already registered under
            // the new region's key. Otherwise a new container is built below.
            if ((context.IsRestoredFromLayout || _viewRegionKeyMetadataProcessor.IsDockable(context.Metadata)) 
                && repository.TryResolveController(newRegion.ComponentKey, out IContainerController<TComponent> existingComponent))
            {
                return existingComponent.FromValue();
            }

            // This mirrors the region test in IsApplicable; any other region falls through to the
            // exception.
            if (newRegion.ComponentKey == WorkAreaRegionBuilder.Key
                || newRegion.ComponentKey == DesktopRegionBuilder.Key
                || IsParentRegionIsDesktopOrWorkArea(repository, newRegion))
            {
                return CreateContainerController<TComponent>(context, newRegion.ComponentKey);
            }

            throw new InvalidOperationException("Can not adapt window region."); 
        }

        /// <summary>
        /// Walks up the chain of regions, starting from the component's own region key and
        /// resolving each parent controller. It stops at the desktop or work area (true) or at an
        /// empty key (false). Example: a component in region A, whose controller sits in the work
        /// area, returns true on the second step. Every non-empty key along the way must resolve to
        /// a controller.
        /// </summary>
        private static bool IsParentRegionIsDesktopOrWorkArea(IUiRepository repository, IController component)
        {
            var parentRegionKey = component.RegionKey;
            while (!parentRegionKey.IsEmpty)
            {
                if (parentRegionKey == DesktopRegionBuilder.Key || parentRegionKey == WorkAreaRegionBuilder.Key)
                    return true;

                parentRegionKey = repository.ResolveController<IController>(parentRegionKey).RegionKey;
            }

            return false;
        }

        private Task<IContainerController<TComponent>> CreateContainerController<TComponent>(
            IUiRegionAdapterContext context, UiKey regionKey)
        {
            // The factory key taken from the metadata picks the kind of window and decides below
            // whether a tab control is added.
            var viewRegionFactoryKey = _viewRegionKeyMetadataProcessor.GetViewRegionFactoryKey(context.Metadata);

            IUiFactoryComponentContext factoryContext = new UiFactoryComponentContext
            {
                RegionKey = regionKey,
                CorrelationId = context.CorrelationId
            };


            // Waits for the factory prerequisite, then calls its CreateAsync with the target
            // region and correlation id. Unwrap flattens the nested task, so the result is the
            // window container itself.
            var regionTask = _prerequisiteRepository.GetValueAsync(new UiFactoryPrerequisite<IContainerController<TComponent>>(viewRegionFactoryKey))
                .ContinueSynchronouslyWith(factoryTask => factoryTask.Result.CreateAsync(factoryContext), _backgroundTaskFactory.Scheduler)
                .Unwrap(_backgroundTaskFactory.Scheduler);

            //Для detached и default окон
            if (viewRegionFactoryKey == WellKnownMagnetoFactoryKeys.DetachedTabLessWindowFactoryKey
                || viewRegionFactoryKey == WellKnownMagnetoFactoryKeys.DefaultTabLessWindowFactoryKey)
            {
                // Tab-less windows are returned exactly as created, with no tab control inside.
                return regionTask;
            }

            //Теперь для царских вкладок
            return
                _backgroundTaskFactory.ContinueWhenAll(regionTask,
                    _prerequisiteRepository.GetValueAsync(new UiFactoryPrerequisite<IContainerController<TComponent>>(WellKnownMagnetoFactoryKeys.TabControlRegionComponentFactoryKey)),
                        (windowTask, tabControlRegionComponentTask) => tabControlRegionComponentTask.Result.CreateAsync(new UiFactoryComponentContext(context.CorrelationId, windowTask.Result.ComponentKey)))
                    .Unwrap(_backgroundTaskFactory.Scheduler);
        }
    }
}
