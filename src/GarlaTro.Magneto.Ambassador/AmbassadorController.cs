/*
 * Serves Ambassador requests to open views, bring components to front, load or read layouts and
 * shut the application down. Opening a view waits for the UI-building task to finish. It then runs
 * on the given scheduler and resolves the entry-point key against the UI repository in a fixed
 * order: linked factory component part, parameterless factory, then factory taking a key. The
 * created component's key is the result. Layout calls pass straight to the layout controller, and
 * shutdown is marshalled through the UI task factory.
 */
using System;
using System.Threading.Tasks;

using Common.Logging;

using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Builders;
using BrariVan.Shell.Contracts.Modularity.Controllers;

using GarlaTro.Contracts;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.Ambassador.Layout;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Application;
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity;

using static BrariVan.Common.Extensions.ThreadingExtensions;

namespace GarlaTro.Magneto.Ambassador
{
    internal sealed class AmbassadorController : IAmbassadorController
    {
        private static readonly ILog Logger = LogManager.GetLogger("GarlaTro");

        private readonly IApplicationProxy _application;
        private readonly IAmbassadorLayoutController _layoutController;
        private readonly IUiRepository _repository;
        /// <summary>
        /// Gate for opening views. ContinueWith without options runs its continuation whether this
        /// task succeeds, faults or is canceled, so a view is opened after any outcome.
        /// </summary>
        private readonly Task _buildingUiCompletedTask;
        /// <summary>
        /// Scheduler on which the open-view continuations run and their nested tasks are unwrapped.
        /// </summary>
        private readonly TaskScheduler _scheduler;
        /// <summary>
        /// Used here only for shutdown, which must run on the UI thread.
        /// </summary>
        private readonly TaskFactory _uiTaskFactory;

        public AmbassadorController(
            IApplicationProxy application,
            IAmbassadorLayoutController layoutController,
            IUiRepository repository,
            Task buildingUiCompletedTask,
            TaskScheduler scheduler,
            [Prerequisite(UiPrerequisites.UiThread)] TaskFactory uiTaskFactory)
        {
            Guard.ArgumentIsNotNull(scheduler, nameof(scheduler));
            Guard.ArgumentIsNotNull(application, nameof(application));
            Guard.ArgumentIsNotNull(uiTaskFactory, nameof(uiTaskFactory));
            Guard.ArgumentIsNotNull(layoutController, nameof(layoutController));
            Guard.ArgumentIsNotNull(repository, nameof(repository));
            Guard.ArgumentIsNotNull(buildingUiCompletedTask, nameof(buildingUiCompletedTask));

            _application = application;
            _layoutController = layoutController;
            _repository = repository;
            _buildingUiCompletedTask = buildingUiCompletedTask;
            _scheduler = scheduler;
            _uiTaskFactory = uiTaskFactory;
        }

        public Task<UiKey> OpenViewFromEntryPointAsync(UiKey entryPointComponentKey, UiKey correlationId)
        {
            Logger.InfoFormat("Ambassador open view from entry point {0}", entryPointComponentKey);

            // Passes null as the serialized inner state, which the factory context carries as is.
            return OpenViewFromEntryPointAsync(entryPointComponentKey, correlationId, null);
        }

        public Task<UiKey> OpenViewFromEntryPointAsync(UiKey entryPointComponentKey, UiKey correlationId, string serializedInnerState)
        {
            Logger.InfoFormat("Ambassador open view from entry point {0}", entryPointComponentKey);

            // ContinueWith yields a task of a task. Unwrap turns it into one task, so callers see
            // the open result, including the ArgumentException fault for an unknown key.
            return _buildingUiCompletedTask
                .ContinueWith(_ => OpenViewAsync(entryPointComponentKey, correlationId, serializedInnerState), _scheduler)
                .Unwrap(_scheduler);
        }

        public Task<bool> BringToFront(UiKey componentKey)
        {
            // Short-circuits. BringToFront is tried only when the key resolves to an activation
            // part, and Activate only when BringToFront returned true. Any false gives FalseTask.
            // The calls run synchronously on the caller's thread.
            return _repository.TryResolveController(componentKey, out IActivationComponentPart activationPart)
                && activationPart.BringToFront()
                && activationPart.Activate()
                    ? TrueTask
                    : FalseTask;
        }

        public Task LoadLayoutAsync(BaseAmbassadorComponentLayout[] components)
        {
            Logger.Info("Ambassador load layout");

            return _layoutController.LoadLayoutAsync(components);
        }

        public Task<BaseAmbassadorComponentLayout[]> GetLayoutAsync()
        {
            Logger.Info("Ambassador get layout");

            return _layoutController.GetLayoutAsync();
        }

        public Task ShutdownApplicationAsync()
        {
            Logger.Info("Ambassador shutdown application");

            // The application may only be shut down from its UI thread.
            return _uiTaskFactory.StartNew(() => _application.Shutdown());
        }

        private Task<UiKey> OpenViewAsync(UiKey entryPointComponentKey, UiKey correlationId, string serializedInnerState)
        {
            // The correlation id and optional state reach every factory kind through this one
            // context.
            IUiFactoryComponentContext context = new UiFactoryComponentContext()
            {
                CorrelationId = correlationId,
                SerializedInnerState = serializedInnerState,
            };

            // Order matters. A key that resolves to a linked factory component part wins over a
            // plain factory registered under the same key.
            if (_repository.TryResolveController(entryPointComponentKey, out ILinkedFactoryComponentPart controller))
            {
                return controller
                    .LinkedComponentFactory
                    .CreateAsync(context)
                    .ContinueWith(task => task.Result.ComponentKey, _scheduler);
            }

            if (_repository.TryResolveFactory(entryPointComponentKey, out IUiFactory<IController> factoryWithoutParameters))
            {
                return factoryWithoutParameters
                    .CreateAsync(context)
                    .ContinueWith(task => task.Result.ComponentKey, _scheduler);
            }

            if (_repository.TryResolveFactory(entryPointComponentKey, out IUiFactory<IController, UiKey> factoryWithKey))
            {
                // This factory kind also takes the correlation id as a separate argument, besides
                // the copy in the context.
                return factoryWithKey
                    .CreateAsync(correlationId, context)
                    .ContinueWith(task => task.Result.ComponentKey, _scheduler);
            }

            // No registration matched. Returns an already-faulted task instead of throwing, so the
            // error reaches callers through the task.
            return ThreadingExtensions.FromException<UiKey>(new ArgumentException($"{entryPointComponentKey} is not found in UI repository."));
        }
    }
}
