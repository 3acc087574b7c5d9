using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Configuration;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Sets the location the toolbar works in: the one named on the command line (or derived from
    /// the install path), with the server addresses the command line overrides.
    /// </summary>
    internal sealed class InitializeCurrentLocationStep : IStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<InitializeCurrentLocationStep>();
        private readonly ILocationProvider _locationProvider;
        private readonly ICommandLineArguments _commandLineArguments;

        public InitializeCurrentLocationStep(ILocationProvider locationProvider, ICommandLineArguments commandLineArguments)
        {
            _locationProvider = locationProvider;
            _commandLineArguments = commandLineArguments;
        }

        public string Description => "Initialize current location";

        public Task Perform(StartupContext startupContext)
        {
            var location = _locationProvider.GetLocation(_commandLineArguments.Location, _commandLineArguments.ToolbarServerUri, _commandLineArguments.SearchServerUri);
            Log.InfoFormat("Using location '{0}'", location.Name);
            startupContext.ToolbarContext.UpdateLocation(location);
            return Task.CompletedTask;
        }
    }
}
