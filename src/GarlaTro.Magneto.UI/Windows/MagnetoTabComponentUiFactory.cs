/*
 * Creates, restores and saves tab components for a UI shell. Creation either brings an existing
 * component forward or waits for both the container controller and the view, builds the tab,
 * restores its saved state when there is any, runs a chain of post-create steps, adds the tab to
 * its container, and then shows it and may activate it. Saving a layout serializes the tab state
 * and the content state in parallel. If content serialization fails, the component's original
 * content state is used instead. The post-create chain checks a window prerequisite, builds the
 * content parts, builds the footer, menu and icon, and then freezes the component.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity.Builders;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.ComponentFactories;
using GarlaTro.UI.Modularity.RegionAdapters;
using GarlaTro.UI.Modularity.ValidationRules;
using BrariVan.Toolbar.WebBrowsers.LightweightPopup.Helpers;
using Shell = BrariVan.Shell;

namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// Component factory for tab components whose container is an IMagnetoTabParentComponent; the
    /// base class receives the metadata validation rules from CreateRules.
    /// </summary>
    internal sealed class MagnetoTabComponentUiFactory : BaseUiComponentFactory
    {
        /// <summary>
        /// The prerequisites are joined with &amp;, so this expression covers all four region
        /// builders completing; visibilityBuilder uses it to gate the whole content chain.
        /// </summary>
        private static readonly BasePrerequisiteExpression WindowPermission =
            new UiComponentRootBuildingCompletionPrerequisite(StatusBarRegionBuilder.Key) &
            new UiComponentRootBuildingCompletionPrerequisite(MenuRegionBuilder.Key) &
            new UiComponentRootBuildingCompletionPrerequisite(ApplicationMenuRegionBuilder.Key) &
            new UiComponentRootBuildingCompletionPrerequisite(PreferencesRegionBuilder.Key);
        /// <summary>
        /// Produces the tab's view asynchronously; CreateComponentAsync waits on it together with
        /// the container controller.
        /// </summary>
        private readonly IFactory<ComponentContext, Task<IMagnetoWindowTabComponentView>>
            _componentViewFactory;
        private readonly IFactory<ComponentContext, IMagnetoTabParentComponent, IMagnetoWindowTabComponentView, IMagnetoTabComponent> _componentFactory;
        private readonly IStateHandler<MagnetoWindowTabState> _tabStateHandler;
        private readonly IExceptionHandlingStrategy _exceptionHandlingStrategy;
        private readonly TaskFactory _taskFactory;
        private readonly IUiComponentActivationStrategy[] _componentActivationStrategies;
        private readonly IPostCreateComponentStep _initializeComponentStep;

        /// <summary>
        /// Builds the post-create chain from the status bar and menu providers and passes it to the
        /// other constructor, which stores the chain as given.
        /// </summary>
        public MagnetoTabComponentUiFactory(
            IFactory<ComponentContext, IMagnetoTabParentComponent, IMagnetoWindowTabComponentView, IMagnetoTabComponent>
                componentFactory,
            IFactory<ComponentContext, Task<IMagnetoWindowTabComponentView>> componentViewFactory,
            IStateHandler<MagnetoWindowTabState> tabStateHandler,
            IExceptionHandlingStrategy exceptionHandlingStrategy,
            TaskFactory taskFactory,
            IViewPartPresentationProvider statusBarProvider,
            IViewPartPresentationProvider menuPartProvider,
            IUiComponentActivationStrategy[] componentActivationStrategies)
            : this(
                componentFactory,
                componentViewFactory,
                tabStateHandler,
                exceptionHandlingStrategy,
                taskFactory,
                componentActivationStrategies,
                CreateInitializeComponentStep(statusBarProvider, menuPartProvider))
        {
        }

        /// <summary>
        /// The validation rules are built once per instance and handed to the base class before any
        /// field here is assigned.
        /// </summary>
        public MagnetoTabComponentUiFactory(
            IFactory<ComponentContext, IMagnetoTabParentComponent, IMagnetoWindowTabComponentView, IMagnetoTabComponent>
                componentFactory,
            IFactory<ComponentContext, Task<IMagnetoWindowTabComponentView>> componentViewFactory,
            IStateHandler<MagnetoWindowTabState> tabStateHandler,
            IExceptionHandlingStrategy exceptionHandlingStrategy,
            TaskFactory taskFactory,
            IUiComponentActivationStrategy[] componentActivationStrategies,
            IPostCreateComponentStep initializeComponentStep)
            : base(CreateRules())
        {
            Guard.ArgumentIsNotNull(tabStateHandler, nameof(tabStateHandler));
            Guard.ArgumentIsNotNull(componentFactory, nameof(componentFactory));
            Guard.ArgumentIsNotNull(taskFactory, nameof(taskFactory));
            Guard.ArgumentIsNotNull(exceptionHandlingStrategy, nameof(exceptionHandlingStrategy));
            Guard.ArgumentIsNotNull(componentActivationStrategies, nameof(componentActivationStrategies));

            _componentFactory = componentFactory;
            _tabStateHandler = tabStateHandler;
            _exceptionHandlingStrategy = exceptionHandlingStrategy;
            _taskFactory = taskFactory;
            _componentActivationStrategies = componentActivationStrategies;
            _componentViewFactory = componentViewFactory;
            _initializeComponentStep = initializeComponentStep;
        }

        /// <summary>
        /// Uses the base layout unless the tab has a content serializer and reports support for it.
        /// Throws InvalidCastException if the component is not an IMagnetoTabComponent.
        /// </summary>
        public override Task<ComponentState> GetComponentLayoutAsync(Shell.Core.Modularity.IUiComponent component)
        {
            IMagnetoTabComponent magnetoWindowTabComponent = (IMagnetoTabComponent)component;
            if (magnetoWindowTabComponent.ContentSerializer == null ||
                !magnetoWindowTabComponent.IsContentSerializationSupported)
            {
                return base.GetComponentLayoutAsync(component);
            }
            // Both continuations below use the factory's scheduler, so WriteAsync runs where the
            // handler expects it; Unwrap flattens the nested Task<Task<StateData>>.
            TaskScheduler taskScheduler = _taskFactory.Scheduler;
            // If GetStateAsync faults, task.Result rethrows, so tabStateTask faults too and
            // tasks[1].Result fails further down.
            Task<StateData> tabStateTask = magnetoWindowTabComponent.GetStateAsync()
                .ContinueWith(task => _tabStateHandler.WriteAsync(task.Result), taskScheduler).Unwrap(taskScheduler);
            Task<StateData> contentStateTask = magnetoWindowTabComponent.ContentSerializer.SerializeState(
                magnetoWindowTabComponent.Content);
            // ContinueWhenAll fires once both tasks finish, faulted or not; the array order fixes
            // content at index 0 and tab state at index 1.
            return _taskFactory.ContinueWhenAll(
                new[]
                {
                    contentStateTask,
                    tabStateTask
                }, tasks =>
                {
                    StateData contentState;
                    // Only a content failure is recovered: the strategy may rethrow, otherwise the
                    // original content state is kept. A tab state failure is not caught here and
                    // faults the returned task.
                    if (tasks[0].Exception == null)
                    {
                        contentState = tasks[0].Result;
                    }
                    else
                    {
                        _exceptionHandlingStrategy.HandleOrRethrow(tasks[0].Exception);
                        contentState = magnetoWindowTabComponent.OriginalContentState;
                    }
                    return new ComponentState(tasks[1].Result, contentState);
                });
        }

        /// <summary>
        /// Returns a component that has been built, initialized, added to its container and shown,
        /// or the existing component.
        /// </summary>
        protected override Task<Shell.Core.Modularity.IUiComponent> CreateComponentAsync(ComponentContext context)
        {
            // A component that already exists is not rebuilt; it is only brought forward, on the
            // UI task factory.
            if (context.ExistingComponent != null)
            {
                return context.UiTaskFactory.StartNew(() => BringToFrontMagnetoWindowComponent(context.ExistingComponent));
            }
            // Container lookup and view creation run concurrently. The container result must be an
            // IMagnetoTabParentComponent or the cast throws. After the tab is created, it is shown
            // on the context's factory. Each Unwrap turns the nested task into the component task
            // itself.
            return context.TaskFactory.ContinueWhenAll(
                context.RegionAdapter.GetContainerController<IMagnetoTabComponent>(
                    new UiRegionAdapterContext(context)),
                _componentViewFactory.Create(context),
                (containerTask, viewTask) =>
                    CreateMagnetoWindowTabComponentAsync(
                        (IMagnetoTabParentComponent)containerTask.Result, viewTask.Result, context))
                .Unwrap(context.TaskFactory.Scheduler).ContinueWith(
                            tabComponentTask => ShowMagnetoWindowTabComponentAsync(context, tabComponentTask.Result), context.TaskFactory)
                .Unwrap(context.TaskFactory.Scheduler);
        }

        /// <summary>
        /// Requires an IResizingViewController controller and size, content and view component
        /// metadata. The OrValidationRule lets the component sit in any one of four regions:
        /// desktop, work area, a tab parent, or another tab.
        /// </summary>
        private static IEnumerable<IMetadataValidationRule> CreateRules()
        {
            return new IMetadataValidationRule[]
            {
                new ControllerValidationRule<IResizingViewController>(),
                new MetadataValidationRule(typeof(SizeMetadata), typeof(ContentMetadata),
                    typeof(ViewComponentMetadata)),
                new OrValidationRule(
                    new RegionValidationRule<Shell.Core.Modularity.IUiComponent>(DesktopRegionBuilder.Key),
                    new RegionValidationRule<Shell.Core.Modularity.IUiComponent>(WorkAreaRegionBuilder.Key),
                    new RegionValidationRule<IMagnetoTabParentComponent>(),
                    new RegionValidationRule<IMagnetoTabComponent>())
            };
        }

        /// <summary>
        /// Each builder's succeeded step leads to the next stage: window prerequisite, content,
        /// content template, content decorator, availability decision. Every faulted branch goes to
        /// setAdornerContentByContentStep, which builds the faulted content and shows it as the
        /// view's adorner.
        /// </summary>
        private static IPostCreateComponentStep CreateInitializeComponentStep(
            IViewPartPresentationProvider statusBarProvider, IViewPartPresentationProvider menuProvider)
        {
            // Stores the built faulted content on the component, where the adorner steps read it
            // later.
            var buildFaultedContentStep = BuildFaultedContentComponentPartBuilder.Create<IMagnetoTabComponent>(
                (component, content) => { component.FaultedContent = content; });
            // Copies FaultedContent into the view's adorner on the UI task factory, because it
            // touches the view.
            var setAdornerContentStep = new PostCreateComponentStep(
                context => context.UiTaskFactory, (context, component) =>
                {
                    var magnetoTabComponent = (IMagnetoTabComponent)component;
                    magnetoTabComponent.ComponentView.AdornerContent = magnetoTabComponent.FaultedContent;
                });
            var setAdornerContentByContentStep = new ContinuousAggregatedComponentPartBuilder(buildFaultedContentStep,
                setAdornerContentStep);

            // Keeps the adorner in step with the observed permission: a fault clears it, and a
            // success shows the stored FaultedContent again.
            var bindAvailabilityStep =
                BindObservablePermissionComponentPartBuilder.CreateAndBindAvailability<IMagnetoTabComponent>(
                        onFaulted: component =>
                        {
                            var requestedUiComponent = component;
                            requestedUiComponent.ComponentView.AdornerContent = null;
                        },
                        onSucceeded: component =>
                        {
                            var requestedUiComponent = component;
                            requestedUiComponent.ComponentView.AdornerContent = requestedUiComponent.FaultedContent;
                        })
                    .WithUiScheduler();
            // On success, faulted content is built first so that onSucceeded has something to
            // show, and then availability is bound.
            var bindAvailabilityDecisionBuilder = ObservablePermissionComponentBuilderStep.Create<IMagnetoTabComponent>()
                .WithSucceededStep(new ContinuousAggregatedComponentPartBuilder(
                    buildFaultedContentStep, bindAvailabilityStep));

            var contentDecoratorBuilder = ContentDecoratorComponentPartBuilder.Create<IMagnetoTabComponent>()
                .WithSucceededStep(bindAvailabilityDecisionBuilder)
                .WithFaultedStep(setAdornerContentByContentStep);

            var contentTemplateBuilder = ContentTemplateComponentPartBuilder.Create<IMagnetoTabComponent>()
                .WithUiScheduler().WithSucceededStep(contentDecoratorBuilder)
                .WithFaultedStep(setAdornerContentByContentStep);

            var contentBuilder = ContentComponentPartBuilder.Create<IMagnetoTabComponent>().WithUiScheduler()
                .WithSerializerPart(component => (IMagnetoTabComponent)component)
                .WithSucceededStep(contentTemplateBuilder).WithFaultedStep(setAdornerContentByContentStep);

            // Heads the content chain: nothing past this point is built when WindowPermission
            // fails, and only the faulted adorner path runs.
            var visibilityBuilder = PermissionComponentPartBuilder
                .Create<IMagnetoTabComponent>(WindowPermission)
                .WithSucceededStep(contentBuilder).WithFaultedStep(setAdornerContentByContentStep);

            var buildFooterStep = new BuildFooterStep(statusBarProvider);
            var buildMenuStep = new BuildMenuStep(menuProvider);
            // Assigns the icon to the tab and returns the assigned value through FromValue.
            var buildIconStep = new IconBuilderStep((context, component, icon) =>
                (((IMagnetoTabComponent)component).Icon = icon).FromValue());
            // Footer, menu and icon are grouped in one parallel aggregate because none of them
            // depends on another.
            var partsBuilder = new ParallelAggregatedComponentPartBuilder(
                buildFooterStep, buildMenuStep, buildIconStep);

            var freezeStep = new FreezeComponentPartBuilder();

            // The content chain, the parts aggregate and the freeze step are passed in this order,
            // so freezing is listed after everything it would affect.
            return new ContinuousAggregatedComponentPartBuilder(visibilityBuilder, partsBuilder, freezeStep);
        }

        /// <summary>
        /// A tab that has never been visible is returned untouched. Activating or raising it would
        /// force it forward before its first show.
        /// </summary>
        private static Shell.Core.Modularity.IUiComponent BringToFrontMagnetoWindowComponent(
            Shell.Core.Modularity.IUiComponent component)
        {
            var magnetoTabComponent = (IMagnetoTabComponent)component;
            if (!magnetoTabComponent.WasEverVisible)
            {
                return magnetoTabComponent;
            }
            magnetoTabComponent.Activate();
            magnetoTabComponent.BringToFront();
            return magnetoTabComponent;
        }

        /// <summary>
        /// Puts the status bar part into the tab view's footer; a failure from the provider
        /// rethrows through task.Result and faults this step.
        /// </summary>
        private sealed class BuildFooterStep : IPostCreateComponentStep
        {
            private readonly IViewPartPresentationProvider _provider;

            public BuildFooterStep(IViewPartPresentationProvider provider)
            {
                _provider = provider;
            }

            public Task ExecuteAsync(ComponentContext context, Shell.Core.Modularity.IUiComponent component)
            {
                // The continuation runs on the UI task factory because it sets view properties.
                return _provider.GetAsync(component, context.UiTaskFactory).ContinueWith(task =>
                {
                    IContentComponentPart content = task.Result;
                    IMagnetoWindowTabComponentView componentView = ((IMagnetoTabComponent)component).ComponentView;
                    componentView.FooterContent = content.Content;
                    componentView.FooterContentTemplate = content.ContentTemplate;
                    // A disposable part is owned by the component and is disposed when the
                    // component is destroyed.
                    object disposable = content as IDisposable;
                    if (disposable != null)
                    {
                        component.WhenDestroyed(((IDisposable)disposable).Dispose);
                    }
                }, context.UiTaskFactory);
            }
        }

        /// <summary>
        /// Stores the provider's menu part on the tab. The part must be an
        /// IModifiableContentComponentPart, otherwise the cast throws and the step faults.
        /// </summary>
        private sealed class BuildMenuStep : IPostCreateComponentStep
        {
            private readonly IViewPartPresentationProvider _provider;

            public BuildMenuStep(IViewPartPresentationProvider provider)
            {
                _provider = provider;
            }

            public Task ExecuteAsync(ComponentContext context, Shell.Core.Modularity.IUiComponent component)
            {
                // Unlike the footer, this continuation runs on context.TaskFactory; it only
                // assigns a property on the component and does not touch the view.
                return _provider.GetAsync(component, context.UiTaskFactory).ContinueWith(task =>
                {
                    IModifiableContentComponentPart menuComponentPart = (IModifiableContentComponentPart)task.Result;
                    ((IMagnetoTabComponent)component).MenuComponentPart =
                        menuComponentPart;
                    object disposable = menuComponentPart as IDisposable;
                    if (disposable != null)
                    {
                        component.WhenDestroyed(((IDisposable)disposable).Dispose);
                    }
                }, context.TaskFactory);
            }
        }

        /// <summary>
        /// Initializes the container with the tab, then shows the container's view controller and
        /// may activate the tab.
        /// </summary>
        private Task<Shell.Core.Modularity.IUiComponent> ShowMagnetoWindowTabComponentAsync(ComponentContext context,
            Shell.Core.Modularity.IUiComponent component)
        {
            var windowTabComponent = (IMagnetoTabComponent)component;
            TaskScheduler taskScheduler = context.TaskFactory.Scheduler;
            return windowTabComponent.Container.Initialize(windowTabComponent).ContinueWith(initializationTask =>
            {
                // Wait rethrows an initialization failure, so Show is skipped and the returned
                // task faults.
                initializationTask.Wait();

                windowTabComponent.Container.GetController<IViewController>().Show();
                // Activation needs every strategy to agree; with an empty array All returns true
                // and the tab is always activated.
                if (_componentActivationStrategies.All(strategy => strategy.NeedsActivation(context)))
                {
                    windowTabComponent.Activate();
                }
                return component;
            }, taskScheduler);
        }

        /// <summary>
        /// The component object is created synchronously; only restoring state and running
        /// initialization are asynchronous.
        /// </summary>
        private Task<Shell.Core.Modularity.IUiComponent> CreateMagnetoWindowTabComponentAsync(
            IMagnetoTabParentComponent componentContainer,
            IMagnetoWindowTabComponentView componentView, ComponentContext context)
        {
            IMagnetoTabComponent windowTabComponent = _componentFactory.Create(context, componentContainer, componentView);
            TaskScheduler taskScheduler = _taskFactory.Scheduler;

            // Saved container state, when present, is read back into tab state and applied before
            // initialization, so the post-create steps see the restored tab.
            if (context.ComponentContainerState != null)
            {
                return
                    _tabStateHandler.ReadAsync(context.ComponentContainerState)
                        .ContinueWith(task => windowTabComponent.SetStateAsync(task.Result), taskScheduler)
                        .Unwrap(taskScheduler)
                        .ContinueSynchronouslyWith(layoutTask =>
                        {
                            // Surfaces a read or SetStateAsync failure here, which stops
                            // initialization from running on a half-restored tab.
                            layoutTask.Wait();
                            return InitializeMagnetoWindowTabComponentAsync(componentContainer, windowTabComponent,
                                context);
                        }, taskScheduler)
                        .Unwrap(taskScheduler);
            }
            return InitializeMagnetoWindowTabComponentAsync(componentContainer, windowTabComponent, context);
        }

        /// <summary>
        /// Runs the post-create chain, then adds the tab to its container, and resolves to the tab
        /// itself.
        /// </summary>
        private Task<Shell.Core.Modularity.IUiComponent> InitializeMagnetoWindowTabComponentAsync(
            IMagnetoTabParentComponent componentContainer,
            IMagnetoTabComponent component,
            ComponentContext context)
        {
            return
                _initializeComponentStep
                    .ExecuteAsync(context, component)
                    .ContinueSynchronouslyWith(task =>
                    {
                        // A failed post-create step rethrows here, so a partly built tab is never
                        // added to its container.
                        task.Wait();
                        return componentContainer.Add(component);
                    }, context.TaskFactory.Scheduler)
                    .Unwrap(context.TaskFactory.Scheduler)
                    .ContinueWith(additionTask =>
                    {
                        // Propagates a failure from Add; otherwise returns the tab rather than
                        // whatever Add produced.
                        additionTask.Wait();
                        return (Shell.Core.Modularity.IUiComponent)component;
                    }, context.TaskFactory.Scheduler);
        }
    }
}
