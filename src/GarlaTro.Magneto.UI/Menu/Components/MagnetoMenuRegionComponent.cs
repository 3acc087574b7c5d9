/*
 * Defines a menu region component that holds menu item components, along with the factory that
 * builds it from metadata. The component keeps its icon, tooltip, tooltip template and style in
 * volatile fields whose setters are refused once the component is frozen. Its items live in a list
 * guarded by a lock. The factory reads title and style from metadata, creates the component and
 * runs a composed step chain: a permission check, then icon, tooltip and observable permission
 * once that succeeds, then freezing, then adding to the container. If the context already holds a
 * component, that component is reused instead of building a new one.
 */
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using GarlaTro.UI.Contracts.Constants;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.ComponentFactories;
using GarlaTro.UI.Modularity.Components;
using GarlaTro.UI.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.ValidationRules;

namespace GarlaTro.Magneto.UI.Menu.Components
{
    internal sealed class MagnetoMenuRegionComponent : BaseRegionComponent, IMagnetoMenuRegionComponent
    {
        private readonly ITitleComponentPart _titlePart;
        private readonly List<IMagnetoMenuItemComponent> _items;

        /// <summary>
        /// Volatile so that a read on any thread sees the latest assigned value.
        /// </summary>
        private volatile ImageSource _icon;
        private volatile Object _tooltip;
        private volatile DataTemplate _tooltipTemplate;
        private volatile RegionStyle _style;


        public MagnetoMenuRegionComponent(UiKey componentKey, UiKey regionKey) :
            base(componentKey, regionKey, null)
        {
            _titlePart = new TitleComponentPart();
            _items = new List<IMagnetoMenuItemComponent>();
        }


        #region IToolTipComponentPart implementation

        /// <summary>
        /// Gets or sets the tooltip for the component.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// The exception is thrown if the component is frozen.
        /// </exception>
        Object IToolTipComponentPart.ToolTip
        {
            get { return _tooltip; }
            set
            {
                // The frozen check runs first, so when the setter throws, the component keeps its
                // previous tooltip.
                ValidateIsFrozen();
                _tooltip = value;
            }
        }


        /// <summary>
        /// Gets or sets the tooltip template for the component.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// The exception is thrown if the component is frozen.
        /// </exception>
        DataTemplate IToolTipComponentPart.ToolTipTemplate
        {
            get { return _tooltipTemplate; }
            set
            {
                ValidateIsFrozen();
                _tooltipTemplate = value;
            }
        }

        #endregion

        #region IIconComponentPart implementation

        /// <summary>
        /// Gets or sets the icon for the component.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// The exception is thrown if the component is frozen.
        /// </exception>
        ImageSource IIconComponentPart.Icon
        {
            get { return _icon; }
            set
            {
                ValidateIsFrozen();
                _icon = value;
            }
        }

        #endregion

        #region IMagnetoMenuRegionComponent implementation

        public override ITitleComponentPart TitlePart
        {
            get { return _titlePart; }
        }

        public override ISelectionComponentPart SelectionPart
        {
            // Returns the shared NopSelectionComponentPart rather than keeping any selection state
            // per instance.
            get { return NopSelectionComponentPart.Instance; }
        }

        public override IIconComponentPart IconPart
        {
            // The component implements IIconComponentPart itself, so the explicit Icon property
            // above serves as this part.
            get { return this; }
        }

        public override IToolTipComponentPart ToolTipPart
        {
            get { return this; }
        }


        /// <summary>
        /// Gets or sets the style of the region.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// The exception is thrown if the component is frozen.
        /// </exception>
        public RegionStyle Style
        {
            get { return _style; }
            set
            {
                ValidateIsFrozen();
                _style = value;
            }
        }

        #endregion


        public Task Add(IMagnetoMenuItemComponent component)
        {
            // Adding to a destroyed region is refused before the list is touched.
            ValidateIsDestroyed();

            lock (_items)
            {
                _items.Add(component);
                // The subscription lets an item that is destroyed on its own drop out of the list
                // through OnItemDestroyed. Duplicates are not checked, so adding an item twice
                // stores it twice and subscribes twice.
                component.Destroyed += OnItemDestroyed;
            }

            // The work is synchronous, so an already-completed task is returned.
            return ThreadingExtensions.TrueTask;
        }


        public Task Remove(IMagnetoMenuItemComponent component)
        {
            ValidateIsDestroyed();

            lock (_items)
            {
                // Removes one occurrence and one subscription; removing an item that is not in the
                // list changes nothing.
                _items.Remove(component);
                component.Destroyed -= OnItemDestroyed;
            }

            return ThreadingExtensions.TrueTask;
        }


        protected override void OnDestroyed()
        {
            IMagnetoMenuItemComponent[] items;

            lock (_items)
            {
                // The list is copied and cleared under the lock, and the items are destroyed
                // outside it, so item code run by Destroy does not execute while the lock is held.
                items = _items.ToArray();
                _items.Clear();
            }

            foreach (var item in items)
            {
                // Unsubscribing first stops each item's destruction from calling back into Remove
                // while the region itself is being torn down.
                item.Destroyed -= OnItemDestroyed;
                item.Destroy();
            }

            // The base teardown runs only after every item has been destroyed.
            base.OnDestroyed();
        }


        private void OnItemDestroyed(Object sender, EventArgs e)
        {
            var item = (IMagnetoMenuItemComponent)sender;
            // The task returned by Remove is already complete, so nothing is lost by not awaiting
            // it.
            Remove(item);
        }
    }

    internal sealed class MagnetoMenuRegionComponentFactory : BaseUiComponentFactory
    {
        /// <summary>
        /// Collects only the title and the region style from the metadata; all other metadata kinds
        /// are left to the base visitor.
        /// </summary>
        private sealed class MagnetoMenuRegionMetadataReader : BaseShallowMetadataVisitor
        {
            public String Title
            {
                get;
                private set;
            }

            public RegionStyle Style
            {
                get;
                private set;
            }


            public override void Visit(TitleMetadata metadata)
            {
                // If several title entries are visited, the last one wins.
                Title = metadata.Title;
            }


            public override void Visit<T>(ComponentStyleMetadata<T> metadata)
            {
                // Styles for other component types are ignored. The cast goes through Object
                // because T is only known to equal RegionStyle at run time.
                if (typeof(T) == typeof(RegionStyle))
                {
                    Style = (RegionStyle)(Object)metadata.Style;
                }
            }
        }


        private readonly TaskScheduler _backgroundTaskScheduler;
        private readonly IPostCreateComponentStep _initializeComponentStep;


        public MagnetoMenuRegionComponentFactory(TaskScheduler backgroundTaskScheduler) :
            base(CreateRules())
        {
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _initializeComponentStep = CreateInitializeComponentStep();
        }


        protected override Task<IUiComponent> CreateComponentAsync(ComponentContext context)
        {
            // A component that already exists is type-checked and returned as it is, which skips
            // both the metadata reading and the initialization chain.
            if (context.ExistingComponent != null)
            {
                Guard.OfType<IMagnetoMenuRegionComponent>(context.ExistingComponent);
                return ThreadingExtensions.FromValue(context.ExistingComponent);
            }

            var component = CreateMagnetoMenuRegionComponent(context);
            // The continuation runs on the background scheduler. A failure in the step chain is
            // passed to the context's exception strategy, and if that strategy does not rethrow,
            // the component is still returned.
            return _initializeComponentStep.ExecuteAsync(context, component)
                .ContinueSynchronouslyWith<IUiComponent>(task =>
                {
                    if (task.Exception != null)
                    {
                        context.ExceptionStrategy.HandleOrRethrow(task.Exception);
                    }

                    return component;
                }, _backgroundTaskScheduler);
        }


        private static IMagnetoMenuRegionComponent CreateMagnetoMenuRegionComponent(ComponentContext context)
        {
            var reader = new MagnetoMenuRegionMetadataReader();
            context.Metadata.Accept(reader);


            // Title, style and order are set here, before the step chain freezes the component,
            // because the style setter refuses changes once the component is frozen.
            return new MagnetoMenuRegionComponent(context.GetOrCreateComponentKey(), context.RegionKey)
            {
                Title = reader.Title,
                Style = reader.Style,
                Order = context.Position
            };
        }


        private static IEnumerable<IMetadataValidationRule> CreateRules()
        {
            // The region must accept IMagnetoMenuItemComponent children. It may have either a
            // region controller or a UI command controller, with neither required. It is also
            // checked against the children, tooltip and hotkey metadata types.
            return new IMetadataValidationRule[]
            {
                new RegionValidationRule<IContainerComponentPart<IMagnetoMenuItemComponent>>(),
                new OrValidationRule(
                    new ControllerValidationRule<IRegionController>(isRequiredControllerType: false),
                    new ControllerValidationRule<IUiCommandController>(isRequiredControllerType: false)),
                new MetadataValidationRule(
                    typeof(ChildrenMetadata),
                    typeof(ToolTipMetadata),
                    typeof(HotkeyMetadata))
            };
        }


        private static IPostCreateComponentStep CreateInitializeComponentStep()
        {
            // Icon
            IPostCreateComponentStep iconStep = new IconBuilderStep((component, icon) => ((IMagnetoMenuRegionComponent)component).Icon = icon);


            // Tooltip
            IPostCreateComponentStep tooltipStep = new ToolTipBuilderStep((context, component, tooltip) => ((IMagnetoMenuRegionComponent)component).ToolTip = tooltip);

            // Permission
            IPostCreateComponentStep observablePermissionStep = ObservablePermissionComponentBuilderStep.Create<IMagnetoMenuRegionComponent>();
            // Icon, tooltip and observable permission are applied together, and only when the
            // permission step succeeds.
            IPostCreateComponentStep permissionStep = PermissionComponentPartBuilder
                .Create<IMagnetoMenuRegionComponent>()
                .WithSucceededStep(new ParallelAggregatedComponentPartBuilder(iconStep, tooltipStep, observablePermissionStep));



            // Freeze
            var freezeStep = new FreezeComponentPartBuilder();

            // Adding component to container.
            var addComponentToContainerStep = new AddComponentToContainerBuilderStep<IMagnetoMenuRegionComponent>();

            // The steps are listed as permission, then freeze, then add-to-container. Icon and
            // tooltip sit inside the permission step, so they are set before freezing, which would
            // otherwise make their setters throw. The container therefore receives a component
            // that is already frozen.
            IPostCreateComponentStep singlyInitializeStep = new ContinuousAggregatedComponentPartBuilder(permissionStep, freezeStep, addComponentToContainerStep);
            return singlyInitializeStep;
        }
    }
}
