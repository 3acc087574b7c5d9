/*
 * A startup step that asks the factory for an interop initialization service each time Perform
 * runs and awaits its initialization, passing the shared NoOpLaunchProgress instance as progress.
 * Exceptions are not caught, so a failed interop start fails the step.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps
{
    internal class InitializePlexusInteropLiteStep : IStartUpStep
    {
        private readonly Func<IInteropInitializationService> _interopInitServiceFactory;

        public InitializePlexusInteropLiteStep(Func<IInteropInitializationService> interopInitServiceFactory)
        {
            _interopInitServiceFactory = interopInitServiceFactory;
        }

        public string Description => "Starting Plexus Interop services";
        public IProgressStatus Report => ProgressStatus.InitializingInterop;

        public async Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
        {
            // ConfigureAwait(false) lets the continuation resume on any thread rather than on the
            // caller's context.
            await _interopInitServiceFactory().Initialize(NoOpLaunchProgress.Instance).ConfigureAwait(false);
        }
    }
}
