using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.UI.Services.AppActivationService
{
    /// <summary>
    /// Closes the running app and launches it again from its own launch message.
    /// </summary>
    internal sealed class RestartAppService : IRestartAppService
    {
        private static readonly ILog Log = LogManager.GetLogger<RestartAppService>();

        private readonly ILaunchService _launchService;

        public RestartAppService(ILaunchService launchService)
        {
            _launchService = launchService;
        }

        public async Task RestartApp(IRunningApplication app)
        {
            var launchMessage = app.LaunchMessage;
            Log.Info($"Restarting {launchMessage.Launchable.Name}");
            await app.CloseApplication(AppClosingReason.No).ConfigureAwait(false);
            await _launchService.LaunchAppWithErrorHandling(launchMessage.Launchable,
                new LaunchParameters(LaunchReferrer.Toolbar, locationName: launchMessage.LocationName)).ConfigureAwait(false);
        }
    }
}
