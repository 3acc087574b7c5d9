/*
 * Reports interop progress, then resolves the interop initialization service from a factory and
 * awaits its Initialize. Unlike the Synapse step, exceptions are not caught and end this step with
 * an error.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Plexus;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Starts the interop messaging through a service resolved when the step runs.
    /// </summary>
    internal sealed class InitializePlexusInteropStep : IStartupStep
    {
        /// <summary>
        /// Invoked on each Perform rather than in the constructor, so the service is resolved only
        /// when the step runs.
        /// </summary>
        private readonly Func<IInteropInitializationService> _interopInitServiceFactory;

        public InitializePlexusInteropStep(Func<IInteropInitializationService> interopInitServiceFactory)
        {
            _interopInitServiceFactory = interopInitServiceFactory;
        }

        public string Description => "Starting Plexus Interop services";

        public async Task Perform(StartupContext startupContext)
        {
            startupContext.ReportProgress(ProgressStatus.InitializingInterop);
            // NoOpLaunchProgress is passed, so the service's progress reports go nowhere.
            // ConfigureAwait(false) lets the end of the step run off the captured context.
            await _interopInitServiceFactory().Initialize(NoOpLaunchProgress.Instance).ConfigureAwait(false);
        }
    }
}
