using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.UserInactivity;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.UI.Services.AppActivationService
{
    /// <summary>
    /// An app locked by inactivity asks for authentication before it is activated (a sign-in
    /// activates the matching apps); an app that could not be locked is restarted.
    /// </summary>
    [ManualRegistration]
    internal sealed class AppActivationService : IAppActivationService, IToolbarApplicationService
    {
        private static readonly ILog Log = LogManager.GetLogger<AppActivationService>();

        private readonly IAppInactivityService _appInactivityService;
        private readonly IUpgradeAuthenticationService _upgradeAuthenticationService;
        private readonly IRestartAppService _restartAppService;

        public AppActivationService(IAppInactivityService appInactivityService,
            IUpgradeAuthenticationService upgradeAuthenticationService,
            IRestartAppService restartAppService)
        {
            _appInactivityService = appInactivityService;
            _upgradeAuthenticationService = upgradeAuthenticationService;
            _restartAppService = restartAppService;
        }

        public Task Initialize()
        {
            _appInactivityService.ActivationRequired += app =>
                TaskHelper.IgnoreAwait(ActivateApp(app), Log, "Failed to activate app - {0}", app);
            _appInactivityService.RestartRequired += app =>
                TaskHelper.IgnoreAwait(_restartAppService.RestartApp(app), Log, "Failed to restart app - {0}", app);
            return Task.FromResult(0);
        }

        private async Task ActivateApp(IRunningApplication app)
        {
            try
            {
                await _upgradeAuthenticationService
                    .UpgradeAuthentication(CancellationToken.None, AuthenticationReason.ActivateLockedApp, app.LaunchMessage.Launchable)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                Log.InfoFormat("User canceled authentication on activating app {0}", app);
                _appInactivityService.ActivationCanceled(app);
            }
        }
    }
}
