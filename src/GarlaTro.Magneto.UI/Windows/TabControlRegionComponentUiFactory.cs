/*
 * Creates tab control region components and writes their layout state. Creation reuses an existing
 * component from the context or builds a new one, giving it the background task factory, the
 * parent region and the services handed to this factory. Layout writing checks the region's
 * children. Only when at least one of them supports content serialization does it write a state
 * record through the state handler. Otherwise it falls back to the base layout. Validation rules
 * are passed to the base class at construction.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Core.Modularity.ComponentFactories;
using BrariVan.Shell.Core.Modularity.Controllers;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Modularity.ComponentFactories;
using GarlaTro.UI.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.ValidationRules;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.Components;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.Contracts;
using GarlaTro.UI.StateSerialization;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// Empty record whose serialized contract name is fixed to TabControlRegionComponent. Its
    /// presence in saved layout is what GetComponentLayoutAsync writes when a child has content to
    /// serialize.
    /// </summary>
    [DataContract(Name = "TabControlRegionComponent")]
    internal class TabControlRegionComponentState
    {
        public TabControlRegionComponentState()
        {
        }
    }

    internal sealed class TabControlRegionComponentUiFactory : BaseComponentFactory
    {
        private readonly IStateHandler<TabControlRegionComponentState> _tabRegionStateHandler;

        private readonly TaskScheduler _backgroundTaskScheduler;

        private readonly IRibbonWindowStatusService _ribbonWindowStatusService;

        private readonly ILayoutService _layoutService;

        private readonly IWindowNavigationStatusService _windowNavigationStatusService;

        public TabControlRegionComponentUiFactory(IStateHandler<TabControlRegionComponentState> tabRegionStateHandler,
                                                  TaskScheduler backgroundTaskScheduler, IRibbonWindowStatusService ribbonWindowStatusService,
                                                  ILayoutService layoutService, IWindowNavigationStatusService windowNavigationStatusService)
            : base(GetValidationRules(), Enumerable.Empty<IPostCreateComponentStep>())
        {
            // Only the state handler and scheduler are guarded; the three services are stored as
            // given.
            Guard.ArgumentIsNotNull(tabRegionStateHandler, nameof(tabRegionStateHandler));
            Guard.ArgumentIsNotNull(backgroundTaskScheduler, nameof(backgroundTaskScheduler));

            _tabRegionStateHandler = tabRegionStateHandler;
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _ribbonWindowStatusService = ribbonWindowStatusService;
            _layoutService = layoutService;
            _windowNavigationStatusService = windowNavigationStatusService;
        }

        #region Overrides of ComponentFactory<IUiComponent>

        /// <summary>
        /// Builds the saved layout entry for one region. The cast requires the component to
        /// implement ITabControlRegionComponent.
        /// </summary>
        public override Task<ComponentState> GetComponentLayoutAsync(IUiComponent component)
        {
            ITabControlRegionComponent tabRegion = (ITabControlRegionComponent)component;
            // Any stops at the first child that exposes a content serializer part reporting
            // support. Children without that part count as not needing it.
            bool isStateSerializationRequired = tabRegion.Children.Any(x =>
                                                                       {
                                                                           IContentSerializerPart contentSerializerPart;
                                                                           return x.TryGetController(out contentSerializerPart) && contentSerializerPart.IsContentSerializationSupported;
                                                                       });
            if (!isStateSerializationRequired)
            {
                return base.GetComponentLayoutAsync(component);
            }
            return _tabRegionStateHandler.WriteAsync(new TabControlRegionComponentState())
                .ContinueSynchronouslyWith(t =>
                                           {
                                               // Wraps the handler's written result as the
                                               // component state, with null for the second
                                               // argument. Result rethrows if the write failed.
                                               return new ComponentState(t.Result, null);
                                           }, _backgroundTaskScheduler);
        }

        protected override IUiComponent CreateComponent(ComponentContext context)
        {
            // Returns an already existing component unchanged, so no second instance or
            // subscription set is built for it.
            if (context.ExistingComponent != null)
            {
                return context.ExistingComponent;
            }
            // The region must be an IMagnetoTabParentComponent; any other region makes the cast
            // throw here.
            return new TabControlRegionComponent(context.GetOrCreateComponentKey(), (IMagnetoTabParentComponent)context.Region,
                                                 context.Repository, context.TaskFactory,
                                                 _ribbonWindowStatusService, _layoutService, _windowNavigationStatusService);
        }

        /// <summary>
        /// Rules for the base factory: the component must provide a tab container controller, and
        /// its region must be a window component.
        /// </summary>
        private static IEnumerable<IMetadataValidationRule> GetValidationRules()
        {
            return new IMetadataValidationRule[]
                   {
                       new ControllerValidationRule<IContainerController<IMagnetoTabComponent>>(),
                       new RegionValidationRule<IMagnetoWindowComponent>()
                   };
        }

        #endregion
    }
}
