/*
 * Handles web apps around a session expiry and a later re-authentication. On invalidation it
 * cancels apps still starting, closes non-browsable Magneto popup web apps, and tells each running
 * web app that restarts on session timeout that its session expired, pausing its inactivity
 * tracking. The tasks for those notified apps are kept in _closingWebApps under _closingLock. On
 * restore, completed tasks whose app can reauthenticate with the new session are taken out of that
 * list, resumed and notified. They are then either relaunched at once through the ordered launch
 * manager or first put through an authentication upgrade. Until an invalidation has stored the
 * list, a restore does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Model.UserInactivity;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Common.Logging;
using IRequiredAuthenticationProvider = BrariVan.Toolbar.DataAccess.AuthenticationService.IRequiredAuthenticationProvider;
using BrariVan.Toolbar.Foundation.Logging;

namespace BrariVan.Toolbar.Foundation.Model.SessionExpiry
{
    [ManualRegistration]
    internal class WebAppsSessionInvalidationService : IWebAppsSessionInvalidationService
    {
        /// <summary>
        /// Invoked on every cancellation, so each call to CancelStartingWebApps asks the factory
        /// for the service instead of holding one instance.
        /// </summary>
        private readonly Func<IRunningApplicationService> _runningApplicationServiceFactory;
        private readonly ITimedTaskFactory _timedTaskFactory;
        private readonly IRunningApplicationRepository _runningApplicationRepository;
        private readonly IUpgradeAuthenticationService _upgradeAuthenticationService;
        private readonly IAppInactivityService _appInactivityService;
        private readonly IToolbarContext _toolbarContext;
        private readonly IOrderedAppLaunchManager _orderedAppLaunchManager;
        private readonly IRequiredAuthenticationProvider _requiredAuthenticationProvider;

        private static readonly ILog Log = LogManager.GetLogger<WebAppsSessionInvalidationService>();
        /// <summary>
        /// Guards _closingWebApps, which DisableRunningWebApps replaces and RestoreApps reads and
        /// trims from different calls.
        /// </summary>
        private readonly object _closingLock = new object();
        /// <summary>
        /// Null until the first DisableRunningWebApps finishes. RestoreApps keeps the tasks it
        /// could not restore, so such an app can still be restored by a later call.
        /// </summary>
        private List<Task<IRunningWebApplication>> _closingWebApps;

        public WebAppsSessionInvalidationService(
            Func<IRunningApplicationService> runningApplicationServiceFactory,
            ITimedTaskFactory timedTaskFactory,
            IRunningApplicationRepository runningApplicationRepository,
            IUpgradeAuthenticationService upgradeAuthenticationService,
            IAppInactivityService appInactivityService,
            IToolbarContext toolbarContext,
            IOrderedAppLaunchManager orderedAppLaunchManager,
            IRequiredAuthenticationProvider requiredAuthenticationProvider)
        {
            _runningApplicationServiceFactory = runningApplicationServiceFactory;
            _timedTaskFactory = timedTaskFactory;
            _runningApplicationRepository = runningApplicationRepository;
            _upgradeAuthenticationService = upgradeAuthenticationService;
            _appInactivityService = appInactivityService;
            _toolbarContext = toolbarContext;
            _orderedAppLaunchManager = orderedAppLaunchManager;
            _requiredAuthenticationProvider = requiredAuthenticationProvider;
        }

        /// <summary>
        /// The three steps are awaited one after another, each wrapped so its error is logged with
        /// its own message; starting apps are cancelled before running ones are disabled.
        /// </summary>
        public async Task InvalidateSessionForWebAppsSafe()
        {
            await TaskHelper.LogAndIgnoreExceptions(
                CancelStartingWebApps(),
                Log,
                "Error on cancellation of starting web apps");
            await TaskHelper.LogAndIgnoreExceptions(
                CloseInteropOnlyPopupWebApps(),
                Log,
                "Error on closing interop-only popup web apps");
            await TaskHelper.LogAndIgnoreExceptions(
                DisableRunningWebApps(),
                Log,
                "Error on closing running Web apps");
        }

        /// <summary>
        /// Popup instances are closed for good rather than paused: they never enter
        /// _closingWebApps, so RestoreApps will not relaunch them. All closes run together and are
        /// awaited as a group.
        /// </summary>
        private async Task CloseInteropOnlyPopupWebApps()
        {
            await TaskHelper.WhenAll(
                _runningApplicationRepository
                    .GetRunningApplications()
                    .SelectMany(x => x.Instances)
                    .OfType<IRunningWebApplication>()
                    .Where(x => !x.LaunchMessage.Launchable.IsBrowsable)
                    .Where(x => x.LaunchMessage is IMagnetoWebAppLaunchMessage)
                    .Where(x => ((IMagnetoWebAppLaunchMessage)x.LaunchMessage).MagnetoAppLaunchDetails.IsPopup)
                    .Select(x => x.CloseApplication(AppClosingReason.ReStartApp)));
        }

        public async Task RestoreSessionForWebAppsSafe(ISession session)
        {
            await TaskHelper.LogAndIgnoreExceptions(
                RestoreApps(session),
                Log,
                "Exception while restarting web apps after re-authentication");
        }

        /// <summary>
        /// Splits the stored tasks under the lock. A task that has not RanToCompletion (still
        /// running, faulted or cancelled), or whose app cannot reauthenticate, stays in the list.
        /// Example: A done and able to reauthenticate, B still running, C faulted gives A restored,
        /// with B and C kept.
        /// </summary>
        private async Task RestoreApps(ISession session)
        {
            var appsToRestore = new List<IRunningWebApplication>();
            var closingTasks = new List<Task<IRunningWebApplication>>();
            lock (_closingLock)
            {
                if (_closingWebApps == null)
                    return;
                foreach (var closingTask in _closingWebApps)
                {
                    if (closingTask.Status == TaskStatus.RanToCompletion && CanReauthenticate(closingTask.Result, session))
                        appsToRestore.Add(closingTask.Result);
                    else
                        closingTasks.Add(closingTask);
                }
                _closingWebApps = closingTasks;
            }

            // Undoes the pause that DisableRunningWebApps applied after OnSessionExpired.
            foreach (IRunningWebApplication appToRestore in appsToRestore)
            {
                _appInactivityService.ResumeInactivityTracking(appToRestore);
            }

            // Each app's OnSessionRestoring failure is logged on its own, so one app's error does
            // not stop the others from being notified.
            await TaskHelper.WhenAll(appsToRestore.Select(app => TaskHelper.LogAndIgnoreExceptions(app.OnSessionRestoring(), Log, "Failed to notify app {0} about session restore", app.LaunchMessage.Launchable)));

            // matchingApps holds apps whose required authentication the current login type does
            // not satisfy, nor, in an NgLite instance, the parent login type; these need an
            // upgrade. nonMatchingApps, the rest, are relaunched directly.
            var currentLoginType = session.LoginType;
            var matchingApps = appsToRestore
                .Where(app => !IsLiteAuthMatchesParentAuthType(app) && !_requiredAuthenticationProvider.Matches(app.LaunchMessage.Launchable.RequiredAuthentication, currentLoginType))
                .ToArray();
            var nonMatchingApps = appsToRestore.Except(matchingApps)
                .ToArray();

            // Captured once here so every launch task carries the same correlation context.
            var correlationContext = LogContextExtensions.ExtractCorrelationContext();
            var relaunchTask = _orderedAppLaunchManager.LaunchApps(nonMatchingApps.Select(app => ConvertAppToLaunchRequest(app, correlationContext)));
            // Direct relaunch and the upgrade path run at the same time; the method finishes when
            // both do.
            var restoreNotAuthenticatedAppsTask = RestoreNotAuthenticatedApps(matchingApps);
            
            await TaskHelper.WhenAll(relaunchTask, restoreNotAuthenticatedAppsTask);
        }

        /// <summary>
        /// Returns false when the app has SAML cookie domains but the session lacks the assertion
        /// matching the app's CIDP support. It also returns false when the app starts with web SSO
        /// cookies but the session lacks the assertion for its identity provider. Example: two
        /// SamlCookieDomains, CidpSupported true, CidpSamlAssertion null gives false. A launch
        /// message that is not a web one yields null details, so it returns true.
        /// </summary>
        private bool CanReauthenticate(IRunningWebApplication application, ISession session)
        {
            var webAppDetails = (application.LaunchMessage as IWebAppLaunchMessage)?.WebApp.WebAppDetails;
            var requiresSsoAuth = webAppDetails?.StartupAuthenticationType == WebAuthenticationType.ProvideWebSSOCookies;
            var samlUrlsCount = webAppDetails?.SamlCookieDomains?.Length ?? 0;

            var hasSamlAssertion =
                session.IdentityProvider == IdentityProviderType.CIDP
                    ? session.CidpSamlAssertion != null
                    : session.SamlAssertion != null;

            var hasCidpAssertion = application.LaunchMessage.Launchable.CidpSupported
                ? session.CidpSamlAssertion != null
                : session.SamlAssertion != null;

            if (samlUrlsCount > 0 && !hasCidpAssertion)
                return false;

            if (requiresSsoAuth && !hasSamlAssertion)
                return false;

            return true;
        }

        /// <summary>
        /// Only an NgLite instance checks against the parent login type; a missing parent type
        /// falls back to the enum's default value.
        /// </summary>
        private bool IsLiteAuthMatchesParentAuthType(IRunningWebApplication app)
        {
            if (!_toolbarContext.IsNgLiteInstance)
                return false;

            return _requiredAuthenticationProvider.Matches(app.LaunchMessage.Launchable.RequiredAuthentication,
                _toolbarContext.ParentLoginType.GetValueOrDefault());
        }
        
        /// <summary>
        /// Receives the apps whose required authentication the current login is not enough for.
        /// With zero apps no upgrade is asked for.
        /// </summary>
        private async Task RestoreNotAuthenticatedApps(IRunningWebApplication[] nonMatchingApps)
        {
            if (nonMatchingApps.Length == 0)
                return;

            var reason = AuthenticationReason.UpgradeAuthenticationLevel;
            try
            {
                // Not cancellable from here; cancellation can only come from inside the upgrade,
                // surfacing as OperationCanceledException.
                await _upgradeAuthenticationService.UpgradeAuthentication(
                    CancellationToken.None,
                    reason,
                    nonMatchingApps.Select(x => x.LaunchMessage.Launchable).ToArray());
            }
            catch (OperationCanceledException)
            {
                Log.InfoFormat("User canceled authentication on renewing session for Web apps ({0})", reason);
                await TaskHelper.WhenAll(nonMatchingApps.Select(app => app.CloseApplication(AppClosingReason.ReStartApp)));
                return;
            }
            catch (Exception e)
            {
                Log.ErrorFormat("Failed to authenticate on renewing session for Web apps ({0})", e, reason);
                await TaskHelper.WhenAll(nonMatchingApps.Select(app => app.CloseApplication(AppClosingReason.ReStartApp)));
                return;
            }
            var correlationContext = LogContextExtensions.ExtractCorrelationContext();
            await _orderedAppLaunchManager.LaunchApps(nonMatchingApps.Select(app => ConvertAppToLaunchRequest(app, correlationContext))); // Launch apps after session restore
        }
        
        /// <summary>
        /// A blank AppInstanceId gives a null UiKey. The launch action runs OnSessionRestored for
        /// the app.
        /// </summary>
        private LaunchTask<UiKey?> ConvertAppToLaunchRequest(IRunningWebApplication app, CorrelationContext correlationContext)
        {
            var appInstanceId = app.LaunchMessage.AppInstanceId;
            var uiKey = string.IsNullOrWhiteSpace(appInstanceId) ? (UiKey?)null : UiKey.Create(appInstanceId);
            return new LaunchTask<UiKey?>(uiKey, () => OnSessionRestored(app), correlationContext);
        }
        
        /// <summary>
        /// Exceptions from the restore and from the fallback close are both caught and logged, so a
        /// failing app does not fault the launch task.
        /// </summary>
        private static async Task OnSessionRestored(IRunningWebApplication app)
        {
            try
            {
                await app.OnSessionRestored();
            }
            catch (Exception e)
            {
                Log.Error($"Cannot restore app {app}", e);
                try
                {
                    await app.CloseApplication(AppClosingReason.ReStartApp);
                }
                catch (Exception ex)
                {
                    Log.Error($"Cannot close app {app}", ex);
                }
            }
        }
        /// <summary>
        /// Only apps whose launchable restarts on session timeout are cancelled. If the wait of at
        /// most 10 seconds times out, a warning is logged and the method returns without awaiting
        /// the cancellation again.
        /// </summary>
        private async Task CancelStartingWebApps()
        {
            Log.Debug("Cancelling to start web applications...");
            var cancellationTask = _runningApplicationServiceFactory()
                .CancelStartingApps(x => x.ShouldRestartOnSessionTimeout());
            if (!await _timedTaskFactory.TimeoutAfter(cancellationTask, TimeSpan.FromSeconds(10)))
            {
                Log.Warn("Timeout expired on cancelling to start web apps.");
            }
        }
        /// <summary>
        /// ToList starts every async lambda once, so all notifications run concurrently. The same
        /// task objects are then awaited and stored; enumerating the lazy query twice would notify
        /// each app again.
        /// </summary>
        private async Task DisableRunningWebApps()
        {
            Log.Debug("Disabling running web applications...");
            var closingWebApps = _runningApplicationRepository.GetRunningApplications()
                   .Where(x => x.Launchable.ShouldRestartOnSessionTimeout())
                   .SelectMany(x => x.Instances)
                   .OfType<IRunningWebApplication>()
                   .Select(async runningWebApp =>
                   {
                       await runningWebApp.OnSessionExpired();
                       // Runs only if OnSessionExpired succeeded; otherwise the task faults and
                       // RestoreApps will not restore that app.
                       _appInactivityService.PauseInactivityTracking(runningWebApp);
                       return runningWebApp;
                   })
                   .ToList();
            // Tasks still running after the 10-second timeout are stored anyway; RestoreApps keeps
            // them until they have completed.
            if (!await _timedTaskFactory.WhenAll(closingWebApps, TimeSpan.FromSeconds(10)))
            {
                Log.Warn("Timeout expired on stopping web apps.");
            }
            // The count is of instances notified, not of those that finished.
            Log.DebugFormat("Closed {0} web applications.", closingWebApps.Count);
            lock (_closingLock)
            {
                // Replaces any earlier list, so apps left from a previous invalidation drop out of
                // it.
                _closingWebApps = closingWebApps;
            }
        }
    }
}
