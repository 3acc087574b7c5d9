using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Common.Threading;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Modularity.Components;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    /// <summary>
    /// A special component builder that can move the focus when
    /// the created component is loaded.
    /// </summary>
    public sealed class FocusComponentPartBuilder
        : BaseComponentPartBuilder
    {
        /// <summary>
        /// Processes the component by moving the focus to it once it is loaded.
        /// </summary>
        /// <param name="context">The component context.</param>
        /// <param name="component">The component.</param>
        /// <returns>
        /// A <see cref="T:System.Threading.Tasks.Task" /> that represents the asynchronous operation.
        /// </returns>
        protected override Task<IPostCreateComponentStep> ProcessAsync(ComponentContext context, IUiComponent component)
        {
            return FocusComponentProcessor.ProcessAsync(context, component, FaultedStepTask, SucceededStepTask);
        }
    }

    /// <summary>
    /// Processor that sets focus to the controller.
    /// </summary>
    public static class FocusComponentProcessor
    {
        /// <summary>
        /// Processes the asynchronous.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="component">The component.</param>
        /// <param name="faulted">The faulted task.</param>
        /// <param name="succeeded">The succeeded task.</param>
        public static Task<IPostCreateComponentStep> ProcessAsync(ComponentContext context, IUiComponent component,
            Task<IPostCreateComponentStep> faulted, Task<IPostCreateComponentStep> succeeded)
        {
            // Components restored from a layout do not take focus, and the step reports a fault.
            if (context.IsRestoredFromLayout)
            {
                return faulted;
            }

            // A component without a focusable controller cannot take focus, so the step faults.
            if (!component.TryGetController(out IFocusableComponentPart focusController))
            {
                return faulted;
            }

            if (component.TryGetController(out ILoadComponentPart loadController) == false)
            {
                // We must move the focus in a separate task in case the component was loaded
                // programmatically as well, so that all routed events are interpreted correctly.
                var focusControllerTask = new Task(MoveFocus, focusController);

                focusControllerTask.Start(context.UiTaskFactory.Scheduler);
            }
            else
            {
                // With a load controller, focus waits for Loaded; subscribing on the UI scheduler
                // keeps the IsLoaded check and the event on the same thread.
                var focusControllerTask = new Task(new TaskRunner(loadController, focusController).Subscribe);

                focusControllerTask.Start(context.UiTaskFactory.Scheduler);
            }

            // Success is reported as soon as the focus work has been scheduled, before focus
            // actually moves.
            return succeeded;
        }

        private static void MoveFocus(object controller)
        {
            ((IFocusableComponentPart)controller).MoveFocus();
        }
        
        private sealed class TaskRunner
        {
            private readonly ILoadComponentPart _loadController;
            private readonly IFocusableComponentPart _focusController;
            private readonly Latch _executeLatch = new Latch();

            public TaskRunner(ILoadComponentPart loadController, IFocusableComponentPart focusController)
            {
                _loadController = loadController;
                _focusController = focusController;
            }

            public void Subscribe()
            {
                // Subscribing before checking IsLoaded closes the window where the component loads
                // between the check and the subscription.
                _loadController.Loaded += OnLoaded;

                if (_loadController.IsLoaded)
                {
                    Execute();
                }
            }

            private void OnLoaded(object sender, System.EventArgs e)
            {
                Execute();
            }

            private void Execute()
            {
                // The latch lets focus move only once, even when IsLoaded is already true and
                // Loaded also fires.
                if (_executeLatch.TryEnter())
                {
                    _loadController.Loaded -= OnLoaded;

                    _focusController.MoveFocus();
                }
            }
        }
    }
}
