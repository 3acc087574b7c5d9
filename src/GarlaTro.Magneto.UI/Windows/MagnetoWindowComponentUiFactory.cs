/*
 * Creates, reuses and saves the layout of window container components. Creating one either brings
 * an existing component to the front on the UI task factory, or creates a window, wraps it in a
 * component, optionally restores saved container state, and then runs a chain of post-create steps
 * built at construction. Saving the layout serializes the content and writes the container state
 * at the same time, then combines both on the background task factory. If content serialization
 * faults, the component's original content state is used instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarlaTro.Contracts;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.ComponentFactories;
using GarlaTro.UI.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.Controllers;
using GarlaTro.UI.Modularity.ValidationRules;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Builders;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Core.Modularity.Controllers;

namespace GarlaTro.Magneto.UI.Windows
{
	/// <summary>
	/// The validation rules passed to the base constructor limit which metadata and target regions
	/// this factory accepts.
	/// </summary>
	internal class MagnetoWindowComponentUiFactory : BaseUiComponentFactory
	{
		/// <summary>
		/// Creates the window for a context and key; its result is passed to _componentProvider to
		/// build the component.
		/// </summary>
		private readonly IFactory<ComponentContext, UiKey, Task<IMagnetoWindow>> _windowFactory;
		private readonly IFactory<ComponentContext, IMagnetoWindow, UiKey, IMagnetoWindowComponent> _componentProvider;
		/// <summary>
		/// Reads saved container state during creation and writes the current state when the layout
		/// is saved.
		/// </summary>
		private readonly IStateHandler<MagnetoWindowComponentState> _containerStateHandler;
		private readonly IExceptionHandlingStrategy _exceptionHandlingStrategy;
		/// <summary>
		/// Its scheduler runs the state-write continuation, and it runs the final combine in
		/// GetComponentLayoutAsync.
		/// </summary>
		private readonly TaskFactory _backgroundTaskFactory;
		/// <summary>
		/// Root of the post-create step chain, executed once for each newly created component.
		/// </summary>
		private readonly IPostCreateComponentStep _initializationSteps;

		/// <summary>
		/// Builds the default step chain from the activation strategies, which only the focus step
		/// uses.
		/// </summary>
		public MagnetoWindowComponentUiFactory(IUiComponentActivationStrategy[] activationStrategies, IFactory<ComponentContext, UiKey, Task<IMagnetoWindow>> windowFactory, IFactory<ComponentContext, IMagnetoWindow, UiKey, IMagnetoWindowComponent> componentProvider, IStateHandler<MagnetoWindowComponentState> containerStateHandler, IExceptionHandlingStrategy exceptionHandlingStrategy, TaskFactory backgroundTaskFactory)
			: this(windowFactory, componentProvider, containerStateHandler, exceptionHandlingStrategy, backgroundTaskFactory, CreateInitializeComponentStep(activationStrategies))
		{
		}

		public MagnetoWindowComponentUiFactory(IFactory<ComponentContext, UiKey, Task<IMagnetoWindow>> windowFactory, IFactory<ComponentContext, IMagnetoWindow, UiKey, IMagnetoWindowComponent> componentProvider, IStateHandler<MagnetoWindowComponentState> containerStateHandler, IExceptionHandlingStrategy exceptionHandlingStrategy, TaskFactory backgroundTaskFactory, IPostCreateComponentStep initializationSteps)
			: base(GetValidationRules())
		{
			// Each dependency is checked here, so a missing one is reported at construction rather
			// than partway through an asynchronous creation.
			Guard.ArgumentIsNotNull(windowFactory, "windowFactory");
			Guard.ArgumentIsNotNull(componentProvider, "componentProvider");
			Guard.ArgumentIsNotNull(containerStateHandler, "containerStateHandler");
			Guard.ArgumentIsNotNull(exceptionHandlingStrategy, "exceptionHandlingStrategy");
			Guard.ArgumentIsNotNull(backgroundTaskFactory, "backgroundTaskFactory");
			Guard.ArgumentIsNotNull(initializationSteps, "initializationSteps");

			_windowFactory = windowFactory;
			_componentProvider = componentProvider;
			_containerStateHandler = containerStateHandler;
			_exceptionHandlingStrategy = exceptionHandlingStrategy;
			_backgroundTaskFactory = backgroundTaskFactory;
			_initializationSteps = initializationSteps;
		}

		/// <summary>
		/// Runs focus processing only when the activation strategies agree that the context needs
		/// activation; otherwise it returns the faulted-step task.
		/// </summary>
		private class FocusComponentPartBuilderDecorator : BaseComponentPartBuilder
		{
			private readonly IUiComponentActivationStrategy[] _activationStrategies;

			public FocusComponentPartBuilderDecorator(IUiComponentActivationStrategy[] activationStrategies)
			{
				_activationStrategies = activationStrategies;
			}

			protected override Task<IPostCreateComponentStep> ProcessAsync(ComponentContext context, IUiComponent component)
			{
				// All returns true for an empty array, so with no strategies focus processing
				// always runs.
				if (_activationStrategies.All(x => x.NeedsActivation(context)))
				{
					return FocusComponentProcessor.ProcessAsync(context, component, FaultedStepTask, SucceededStepTask);
				}
				return FaultedStepTask;
			}
		}

		/// <summary>
		/// A component without a content serializer is saved by the base implementation alone.
		/// </summary>
		public override Task<ComponentState> GetComponentLayoutAsync(IUiComponent component)
		{
			var containerComponent = (IMagnetoWindowComponent)component;
			var serializer = containerComponent.ContentSerializer;
			if (serializer == null)
				return base.GetComponentLayoutAsync(component);

			// Content is serialized only if some child exposes a content serializer part;
			// otherwise a completed task holding null keeps two tasks for the combine below.
			var hasContent = containerComponent.Children.Any(x => x.TryGetController(out IContentSerializerPart _));
			var scheduler = _backgroundTaskFactory.Scheduler;
			var contentSerializationTask = hasContent
				? serializer.SerializeState(containerComponent.Content)
				: ThreadingExtensions.FromValue<StateData>(null);
			// The state is fetched and then written through the state handler on the background
			// scheduler; Unwrap makes the combine wait for the write itself rather than only its
			// start.
			var stateSerializationTask = containerComponent.GetStateAsync().ContinueWith(task => _containerStateHandler.WriteAsync(task.Result), scheduler).Unwrap(scheduler);
			// ContinueWhenAll waits for both tasks even if one faults; index 0 is the content task
			// and index 1 is the container state task.
			return _backgroundTaskFactory.ContinueWhenAll(new[] { contentSerializationTask, stateSerializationTask }, tasks =>
			{
				StateData state;
				// A content fault goes to the exception strategy; if that does not rethrow,
				// OriginalContentState is saved so the layout still completes.
				if (tasks[0].Exception == null)
				{
					state = tasks[0].Result;
				}
				else
				{
					_exceptionHandlingStrategy.HandleOrRethrow(tasks[0].Exception);
					state = containerComponent.OriginalContentState;
				}
				// Reading tasks[1].Result rethrows any state-write failure, which faults the
				// returned task.
				return new ComponentState(tasks[1].Result, state);
			});
		}

		/// <summary>
		/// An existing component is reused and brought to the front instead of opening another
		/// window.
		/// </summary>
		protected override Task<IUiComponent> CreateComponentAsync(ComponentContext context)
		{
			if (context.ExistingComponent != null)
			{
				return context.UiTaskFactory.StartNew(() => BringToFrontMagnetoWindowComponent(context.ExistingComponent));
			}

			// Initialization starts only after creation finishes; componentTask.Result rethrows a
			// creation failure, so the steps are skipped and the returned task faults.
			return CreateContainerComponent(context)
				.ContinueWith(componentTask => InitializeComponent(context, componentTask.Result), context.TaskFactory)
				.Unwrap(context.TaskFactory.Scheduler);
		}

		/// <summary>
		/// Metadata must carry a container controller and the four listed metadata types, and must
		/// target the desktop region, the work area region, a tab parent or a tab.
		/// </summary>
		private static IEnumerable<IMetadataValidationRule> GetValidationRules()
		{
			return new IMetadataValidationRule[]
			{
				new ControllerValidationRule<IContainerController<object>>(),
				new MetadataValidationRule(new[] { typeof(SizeMetadata), typeof(ContentMetadata), typeof(ViewComponentMetadata), typeof(ChildrenMetadata) }),
				new OrValidationRule
				(
					new RegionValidationRule<IUiComponent>(DesktopRegionBuilder.Key),
					new RegionValidationRule<IUiComponent>(WorkAreaRegionBuilder.Key),
					new RegionValidationRule<IMagnetoTabParentComponent>(),
					new RegionValidationRule<IMagnetoTabComponent>()
				)
			};
		}

		/// <summary>
		/// Permission leads to content creation, then the content template, then observable
		/// permission. A fault at any of the first three goes to aggregatedWindowSteps, which
		/// builds faulted content and shows it as the window adorner on the UI task factory.
		/// </summary>
		private static IPostCreateComponentStep CreateInitializeComponentStep(IUiComponentActivationStrategy[] activationStrategies)
		{
			var faultedContentSteps = BuildFaultedContentComponentPartBuilder.Create<IMagnetoWindowComponent>((component, content) => component.FaultedContent = content);
			var activationStep = new PostCreateComponentStep(context => context.UiTaskFactory,
				(context, component) =>
				{
					var containerComponent = (IMagnetoWindowComponent)component;
					containerComponent.Window.AdornerContent = containerComponent.FaultedContent;
				});
			var aggregatedWindowSteps = new ContinuousAggregatedComponentPartBuilder(faultedContentSteps, activationStep);

			// One delegate clears the window adorner and the other shows the faulted content in
			// it; both are bound to the UI scheduler.
			var processAvailableState = BindObservablePermissionComponentPartBuilder.CreateAndBindAvailability<IMagnetoWindowComponent>
			(
				component => component.Window.AdornerContent = null,
				component => component.Window.AdornerContent = component.FaultedContent
			).WithUiScheduler();
			var processSucceededState = ObservablePermissionComponentBuilderStep.Create<IMagnetoWindowComponent>().WithSucceededStep(new ContinuousAggregatedComponentPartBuilder(faultedContentSteps, processAvailableState));

			var windowFactoryStep = ContentTemplateComponentPartBuilder.Create(component => ((IMagnetoWindowComponent)component).Window).WithUiScheduler().WithSucceededStep(processSucceededState).WithFaultedStep(aggregatedWindowSteps);
			var contentFactoryStep = ContentComponentPartBuilder.Create(component => (((IMagnetoWindowComponent)component).Window)).WithUiScheduler().WithSerializerPart(component => (IMagnetoWindowComponent)component).WithSucceededStep(windowFactoryStep).WithFaultedStep(aggregatedWindowSteps);
			var permissionStep = PermissionComponentPartBuilder.Create<IMagnetoWindowComponent>().WithSucceededStep(contentFactoryStep).WithFaultedStep(aggregatedWindowSteps);

			var iconStep = new IconBuilderStep((context, component, icon) => ThreadingExtensions.FromValue(((IMagnetoWindowComponent)component).Icon = icon));
			var freezeStep = new FreezeComponentPartBuilder();
			var preferenceStep = new FocusComponentPartBuilderDecorator(activationStrategies);
			var subscribeContainerRegionObserversStep = new SubscribeContainerRegionObserversStep();
			var modalOwnerStep = new ModalOwnerStep();

			// The top-level chain takes the permission subtree, region observers, icon, freeze,
			// modal owner and focus steps, in that order.
			return new ContinuousAggregatedComponentPartBuilder(permissionStep, subscribeContainerRegionObserversStep, iconStep, freezeStep, modalOwnerStep, preferenceStep);
		}

		private sealed class SubscribeContainerRegionObserversStep : IPostCreateComponentStep
		{
			/// <summary>
			/// If the content controller holds an observer factory, the observer is created and
			/// subscribed on the context scheduler. The step returns a completed task without
			/// waiting for that subscription.
			/// </summary>
			public Task ExecuteAsync(ComponentContext context, IUiComponent component)
			{
				var containerComponent = (IMagnetoWindowComponent)component;
				if (component.TryGetController<IContentController>(out var contentController)
					&& contentController.TryGetContent<IFactory<Task<IContainerRegionObserver>>>(out var observerTaskFactory))
				{
					observerTaskFactory.Create()
						.ContinueSynchronouslyWith(containerRegionObserverTask => containerComponent.Subscribe(containerRegionObserverTask.Result),
							context.TaskFactory.Scheduler);
				}

				return ThreadingExtensions.TrueTask;
			}
		}

		/// <summary>
		/// Called through the UI task factory, so Activate and BringToFront run there.
		/// </summary>
		private static IUiComponent BringToFrontMagnetoWindowComponent(IUiComponent component)
		{
			var containerComponent = (IMagnetoWindowComponent)component;
			containerComponent.Window.Activate();
			containerComponent.Window.BringToFront();
			return containerComponent;
		}

		private Task<IMagnetoWindowComponent> CreateContainerComponent(ComponentContext context)
		{
			// The key is fetched once so the window and its component are created with the same
			// key.
			var containerComponentkey = context.GetOrCreateComponentKey();

			var componentCreator = new Func<Task<IMagnetoWindowComponent>>(() => _windowFactory.Create(context, containerComponentkey)
				.ContinueWith(windowTask => _componentProvider.Create(context, windowTask.Result, containerComponentkey), context.TaskFactory));

			// Without saved container state the component is only created; with it, creation and
			// state reading start together and are joined below.
			return context.ComponentContainerState == null
			 	? componentCreator.Invoke()
			 	: CreateComponentAndRestoreLayoutAsync(context, componentCreator.Invoke(), _containerStateHandler.ReadAsync(context.ComponentContainerState));
		}

		private Task<IMagnetoWindowComponent> CreateComponentAndRestoreLayoutAsync(ComponentContext context, Task<IMagnetoWindowComponent> componentTask, Task<MagnetoWindowComponentState> stateTask)
		{
			// Both tasks must finish before SetStateAsync applies the state. Wait rethrows a
			// failure from it, so the task faults instead of returning a component whose restore
			// failed.
			return context.TaskFactory.ContinueWhenAll(componentTask, stateTask,
				(c, s) => c.Result.SetStateAsync(s.Result)
					.ContinueSynchronouslyWith(setStateTask => { setStateTask.Wait(); return c.Result; }, context.TaskFactory.Scheduler)
			).Unwrap(context.TaskFactory.Scheduler);
		}

		/// <summary>
		/// Runs the whole step chain; Wait rethrows any step failure, and on success the same
		/// component instance is returned.
		/// </summary>
		private Task<IUiComponent> InitializeComponent(ComponentContext context, IUiComponent component)
		{
			return _initializationSteps.ExecuteAsync(context, component).ContinueSynchronouslyWith(task => { task.Wait(); return component; }, context.TaskFactory.Scheduler);
		}
	}
}
