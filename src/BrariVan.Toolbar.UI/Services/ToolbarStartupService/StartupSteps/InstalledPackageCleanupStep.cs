using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.Packages.InstalledPackages;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Removes the installed packages of apps no longer pinned; its exceptions fail the step.
    /// </summary>
    internal sealed class InstalledPackageCleanupStep : IStartupStep
    {
        private readonly IInstalledPackagesCleanupService _cleanupService;

        public InstalledPackageCleanupStep(IInstalledPackagesCleanupService cleanupService)
        {
            _cleanupService = cleanupService;
        }

        public string Description => "Cleanup unpinned packages";

        public async Task Perform(StartupContext startupContext)
        {
            await _cleanupService.CleanupAllAppPackages().ConfigureAwait(false);
        }
    }
}
