/*
 * Startup step that calls Initialize on every registered IToolbarApplicationService, in
 * enumeration order, and then initializes the statistics recorder. The work is synchronous, and
 * the step returns an already completed task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Startup;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps
{
    /// <summary>
    /// Plugin for initialization of launched applications services. Example: Identity monitoring
    /// </summary>
    public class InitializeApplicationServicesStep : IStartUpStep
    {
        private readonly IEnumerable<IToolbarApplicationService> _applicationServices;
        private readonly IToolbarStatisticsRecorder _toolbarStatisticsRecorder;

        /// <summary>
        /// Plugin for initialization of launched applications services
        /// </summary>
        public InitializeApplicationServicesStep(
            IEnumerable<IToolbarApplicationService> applicationServices,
            IToolbarStatisticsRecorder toolbarStatisticsRecorder)
        {
            _applicationServices = applicationServices;
            _toolbarStatisticsRecorder = toolbarStatisticsRecorder;
        }

        /// <inheritdoc />
        public Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
        {
            // With no services registered the loop does nothing, but the statistics recorder is
            // still initialized.
            foreach (var applicationService in _applicationServices)
            {
                // Perform is not async, so an exception here is thrown directly to the caller
                // rather than returned as a faulted task, and the services after it and the
                // recorder stay uninitialized.
                applicationService.Initialize();
            }

            _toolbarStatisticsRecorder.Initialize();

            return TaskHelper.CompletedTask;
        }

        /// <inheritdoc />
        public string Description => "Initialize application services";

        /// <inheritdoc />
        public IProgressStatus Report => null;
    }
}
