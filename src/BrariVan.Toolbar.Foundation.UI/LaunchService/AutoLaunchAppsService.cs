/*
 * Sorts a batch of apps to auto-launch into three disjoint groups for the current session. The
 * first group holds apps whose required authentication the login type already satisfies. The
 * second holds apps that need an authentication upgrade, and the third holds pseudo-locked apps as
 * reported by the inactivity service. The first group goes straight to the ordered launch manager,
 * while each of the other two first awaits an authentication upgrade with its own reason. All
 * three run concurrently, and failures of the combined task are passed through
 * TaskHelper.LogAndIgnoreExceptions. With no session or a LocalAnonymous one, the whole batch
 * launches directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Model.UserInactivity;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using JetBrains.Annotations;
using Common.Logging;
using IRequiredAuthenticationProvider = BrariVan.Toolbar.DataAccess.AuthenticationService.IRequiredAuthenticationProvider;

namespace BrariVan.Toolbar.Foundation.UI.LaunchService
{
    [UsedImplicitly]
    [ManualRegistration]
    internal class AutoLaunchAppsService : IAutoLaunchAppsService
    {
        private static readonly ILog Log = LogManager.GetLogger<AutoLaunchAppsService>();

        private readonly IToolbarContext _toolbarContext;
        private readonly ILaunchService _launchService;
        private readonly IUpgradeAuthenticationService _upgradeAuthenticationService;
        private readonly IAppInactivityService _appInactivityService;
        private readonly IOrderedAppLaunchManager _orderedAppLaunchManager;
        private readonly IRequiredAuthenticationProvider _requiredAuthenticationProvider;

        public AutoLaunchAppsService(
            IToolbarContext toolbarContext,
            ILaunchService launchService,
            IUpgradeAuthenticationService upgradeAuthenticationService,
            IAppInactivityService appInactivityService,
            IOrderedAppLaunchManager orderedAppLaunchManager,
            IRequiredAuthenticationProvider requiredAuthenticationProvider)
        {
            _toolbarContext = toolbarContext;
            _launchService = launchService;
            _upgradeAuthenticationService = upgradeAuthenticationService;
            _appInactivityService = appInactivityService;
            _orderedAppLaunchManager = orderedAppLaunchManager;
            _requiredAuthenticationProvider = requiredAuthenticationProvider;
        }

        public Task AutoLaunchApps(ILaunchable[] apps)
        {
            Log.Info($"Auto launching {apps.Length} apps: {string.Join(", ", apps.Select(x => x.DisplayName))}");

            // With no session, or a session whose login type is LocalAnonymous, every
            // app launches directly with no authentication or inactivity check.
            if (_toolbarContext.Session != null && _toolbarContext.Session.LoginType != LoginType.LocalAnonymous)
            {
                var currentLoginType = _toolbarContext.Session.LoginType;

                // An app lands here when Matches returns false for its required authentication and
                // the current login type; these apps skip the pseudo-lock check entirely.
                var authenticationRequired = apps
                    .Where(app => _requiredAuthenticationProvider.Matches(app.RequiredAuthentication, currentLoginType) == false)
                    .ToArray();

                // Excluding the upgrade group first keeps the groups disjoint, so an app that both
                // needs an upgrade and is pseudo-locked goes only through the upgrade path.
                var pseudoLockedApps = apps
                    .Except(authenticationRequired)
                    .Where(x => _appInactivityService.IsPseudoLocked(x))
                    .ToArray();

                // Example: for apps A, B and C, where B fails Matches and C is pseudo-locked, this
                // yields just A. Except also drops duplicate entries, which the direct no-session
                // path does not.
                var matchingApps = apps.Except(authenticationRequired).Except(pseudoLockedApps).ToArray();

                LogApps(matchingApps, "matching");
                LogApps(authenticationRequired, "need authentication");
                LogApps(pseudoLockedApps, "pseudo-locked");

                // All three calls start here, before WhenAll, so the two authentication requests
                // are not sequenced against each other or against the direct launches.
                var launchMatching = AutoLaunchGroup(matchingApps);
                var launchNotMatching = LaunchNotMatching(pseudoLockedApps, AuthenticationReason.StartPseudoLockedApp);
                var launchNotMatching1 = LaunchNotMatching(authenticationRequired, AuthenticationReason.UpgradeAuthenticationLevel);

                var asyncAllowedFailure = TaskHelper.LogAndIgnoreExceptions(TaskHelper.WhenAll(
                        launchMatching,
                        launchNotMatching,
                        launchNotMatching1),
                    Log, "failed to launch apps");
                return asyncAllowedFailure;
            }

            // Unlike the session path, this task is returned without the log-and-ignore wrapper,
            // so launch failures reach the caller.
            return AutoLaunchGroup(apps);
        }

        private static void LogApps(ILaunchable[] apps, string text)
        {
            Log.InfoFormat("{0} apps {1}: {2}", apps.Length, text, string.Join(", ", apps.Select(x => x.DisplayName)));
        }

        /// <summary>
        /// Each app becomes a launch task handed to the ordered launch manager without a strategy,
        /// with the referrer set to AutoLaunch.
        /// </summary>
        private Task AutoLaunchGroup(IEnumerable<ILaunchable> apps)
        {
            // Select is lazy and each lambda defers the actual launch, so nothing starts until the
            // ordered launch manager enumerates and runs the tasks.
            var launchTasks = apps
                .Select(app =>
                    new LaunchTask<string>(null, () => 
                        _launchService.LaunchAppWithErrorHandling(app, new LaunchParameters(referrer: LaunchReferrer.AutoLaunch))));

            return _orderedAppLaunchManager.LaunchAppsWithoutStrategy(launchTasks);
        }
        
        /// <summary>
        /// An empty group returns at once without prompting. A cancelled upgrade is logged and the
        /// group is skipped, while any other exception propagates into the combined task. After a
        /// successful upgrade the whole group launches without re-checking Matches or pseudo-lock
        /// state.
        /// </summary>
        private async Task LaunchNotMatching(ILaunchable[] nonMatchingApps, AuthenticationReason reason)
        {
            if (nonMatchingApps.Length == 0)
                return;
            
            try
            {
                await _upgradeAuthenticationService
                    .UpgradeAuthentication(CancellationToken.None, reason, nonMatchingApps)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                Log.InfoFormat("User canceled authentication on auto-launching apps ({0})", reason);
                return;
            }
            
            await AutoLaunchGroup(nonMatchingApps).ConfigureAwait(false);
        }
    }
}
