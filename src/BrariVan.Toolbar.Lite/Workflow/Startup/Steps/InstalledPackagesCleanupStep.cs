/*
 * A startup step that awaits CleanupAllAppPackages on the installed-packages cleanup service. It
 * does not catch exceptions, so a failed cleanup fails the step. It reports no progress status.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.Packages.InstalledPackages;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps
{
    public sealed class InstalledPackagesCleanupStep : IStartUpStep
    {
        private readonly IInstalledPackagesCleanupService _cleanupService;

        public InstalledPackagesCleanupStep(IInstalledPackagesCleanupService cleanupService)
        {
            _cleanupService = cleanupService;
        }

        public async Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
        {
            // ConfigureAwait(false) means the step's completion does not need to return to the
            // caller's synchronization context.
            await _cleanupService.CleanupAllAppPackages().ConfigureAwait(false);
        }

        public string Description => "Cleanup unpinned packages";

        public IProgressStatus Report => null;
    }
}
