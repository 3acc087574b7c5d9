/*
 * Runs the authentication stage of startup: it reports progress, obtains an ISession from the
 * authentication service using the splash screen and perf monitor, and turns a cancelled login
 * into a startup interruption. Once it has a session, it starts a proxy-reporting task on the
 * thread pool without awaiting it. It then asks the gradual update checker whether this session
 * requires a restart and, if so, requests one through the restart service.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.Certificates;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Proxy;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.UI.Startup;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Model.RestartService;
using BrariVan.Toolbar.Model.ToolbarUpdater;
using Common.Logging;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    public class AuthenticationStep : IStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<AuthenticationStep>();

        private readonly IToolbarAuthenticationService _toolbarAuthenticationService;
        /// <summary>
        /// Held as a factory so PublishProxyMisEvent obtains a new MIS client on each run instead
        /// of keeping one for the step's whole lifetime.
        /// </summary>
        private readonly Func<IMISServiceClient> _misServiceFactory;
        private readonly IProxySettingsRepository _proxySettingsRepository;
        private readonly IConnectedCertificateProvider _connectedCertificateProvider;
        private readonly IGradualUpdateChecker _gradualUpdateChecker;
        private readonly IRestartToolbarService _restartToolbarService;

        public AuthenticationStep(
            IToolbarAuthenticationService toolbarAuthenticationService,
            Func<IMISServiceClient> misServiceFactory,
            IProxySettingsRepository proxySettingsRepository,
            IConnectedCertificateProvider connectedCertificateProvider,
            IGradualUpdateChecker gradualUpdateChecker,
            IRestartToolbarService restartToolbarService)
        {
            _toolbarAuthenticationService = toolbarAuthenticationService;
            _misServiceFactory = misServiceFactory;
            _proxySettingsRepository = proxySettingsRepository;
            _connectedCertificateProvider = connectedCertificateProvider;
            _restartToolbarService = restartToolbarService;
            _gradualUpdateChecker = gradualUpdateChecker;
        }

        /// <summary>
        /// Cancelling the login dialog becomes a StartupInterruptedException carrying
        /// ShutdownReason.ShutdownOnUserCanceledAuthenticationStep. Any other failure from authentication propagates unchanged.
        /// </summary>
        public async Task Perform(StartupContext startupContext)
        {
            startupContext.Progress.Report(ProgressStatus.Authenticating);

            ISession session;
            try
            {
                // Only OperationCanceledException and its subclasses, such as
                // TaskCanceledException, are caught here; any other exception leaves Perform
                // unchanged.
                session = await _toolbarAuthenticationService.PerformAuthentication(
                    startupContext.SplashScreen,
                    startupContext.StartupPerfMonitor);
            }
            catch (OperationCanceledException)
            {
                throw new StartupInterruptedException(
                    "User pressed Cancel on login dialog",
                    ShutdownReason.ShutdownOnUserCanceledAuthenticationStep);
            }

            // The publish task is handed to IgnoreAwait rather than awaited. The update check
            // below therefore proceeds without waiting for the proxy settings to load or the MIS
            // call to finish.
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(() => PublishProxyMisEvent(session)));

            // When AutoUpdateDetails is null, a null manifest is passed. The last login name from
            // the context is supplied alongside the freshly obtained session.
            if (await _gradualUpdateChecker.IsRestartRequired(startupContext.AutoUpdateDetails?.Manifest, session, startupContext.LastLoginName))
            {
                // When the checker returns false, Perform completes without any restart request.
                await _restartToolbarService.RestartAsync(ShutdownReason.RestartBecauseOfGradualUpdateOnAuthenticationStep, false);
            }
        }

        public string Description => "Perform authentication";

        /// <summary>
        /// Local anonymous sessions are skipped. For all other login types, the stored proxy settings and the
        /// connected certificate are sent through a fresh MIS client from the factory.
        /// </summary>
        private async Task PublishProxyMisEvent(ISession session)
        {
            if (session.LoginType == LoginType.LocalAnonymous)
            {
                return;
            }

            IMISServiceClient misService = _misServiceFactory();

            // Proxy settings are loaded asynchronously while the certificate is read
            // synchronously; both are then sent in a single RegisterUserProxy call.
            ProxySettings proxySettingsAsync = await _proxySettingsRepository.LoadProxySettingsAsync();
            ICertificateInfo connectedCertificate = _connectedCertificateProvider.GetConnectedCertificate();
            await misService.RegisterUserProxy(proxySettingsAsync, connectedCertificate);
        }
    }
}
