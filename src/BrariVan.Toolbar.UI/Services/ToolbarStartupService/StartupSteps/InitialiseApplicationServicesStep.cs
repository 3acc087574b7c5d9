using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Starts the services the toolbar keeps running for its whole life (URI handling, shutdown
    /// notices, event flushing and the like), then the statistics recorder.
    /// </summary>
    internal sealed class InitialiseApplicationServicesStep : IStartupStep
    {
        private readonly IEnumerable<IToolbarApplicationService> _applicationServices;
        private readonly IToolbarStatisticsRecorder _toolbarStatisticsRecorder;

        public InitialiseApplicationServicesStep(IEnumerable<IToolbarApplicationService> applicationServices, IToolbarStatisticsRecorder toolbarStatisticsRecorder)
        {
            _applicationServices = applicationServices;
            _toolbarStatisticsRecorder = toolbarStatisticsRecorder;
        }

        public string Description => "Initialise application services";

        public Task Perform(StartupContext startupContext)
        {
            foreach (var applicationService in _applicationServices)
            {
                applicationService.Initialize();
            }

            _toolbarStatisticsRecorder.Initialize();

            return Task.CompletedTask;
        }
    }
}
