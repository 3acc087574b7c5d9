/*
 * Asks the location selection service for a usable location, passing the whole startup context. It
 * switches the toolbar context to that location if it differs, then stores the update details for
 * a later step. A null selection throws InvalidOperationException. Progress moves from
 * InitializingConnectivity to CheckingForUpdate.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Finds a reachable toolbar server (the current location, a fallback, or the cached package
    /// in safe mode) and keeps its update details for the update step. With none, startup fails.
    /// </summary>
    internal sealed class InitializeConnectivityAndCheckForUpdate : IStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<InitializeConnectivityAndCheckForUpdate>();
        private readonly ILocationSelectionService _locationSelectionService;

        public InitializeConnectivityAndCheckForUpdate(ILocationSelectionService locationSelectionService)
        {
            _locationSelectionService = locationSelectionService;
        }

        public string Description => "Initialize connectivity and check for update";

        public async Task Perform(StartupContext startupContext)
        {
            startupContext.ReportProgress(ProgressStatus.InitializingConnectivity);
            // A null result means neither a server nor a cached package was usable.
            var selectedLocation = await _locationSelectionService.SelectAccessibleLocation(startupContext);
            if (selectedLocation == null)
            {
                throw new InvalidOperationException("No toolbar server could be reached and no cached toolbar package is available.");
            }

            // ReferenceEquals compares identity, so an equal but separate location instance still
            // triggers UpdateLocation.
            if (!ReferenceEquals(selectedLocation.Location, startupContext.ToolbarContext.Location))
            {
                Log.InfoFormat("Switching to location '{0}'", selectedLocation.Location.Name);
                startupContext.ToolbarContext.UpdateLocation(selectedLocation.Location);
            }

            startupContext.ReportProgress(ProgressStatus.CheckingForUpdate);
            // Set last, after any location switch, so the stored details belong to the location
            // now in the context.
            startupContext.AutoUpdateDetails = selectedLocation.AutoUpdateDetails;
        }
    }
}
