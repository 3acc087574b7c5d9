/*
 * Shows an upgrade-authentication splash dialog and lets several callers share it. Calls with the
 * same reason and the same highest required level reuse one cached dialog, and each call is
 * counted as a waiter. When every waiter's token has been cancelled, the dialog is closed. Each
 * dialog is built from a splash screen plus a delegate that asks the toolbar authentication
 * service to perform the upgrade. When a dialog's Completion task finishes, a thread-pool
 * continuation removes its cache entry and waiter count. The progress-tracker overload keeps the
 * tracker paused for user input while the shared dialog is awaited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen;
using BrariVan.Toolbar.Foundation.UI.Framework;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;
using BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress;

namespace BrariVan.Toolbar.UI.Services.AuthenticationService
{
    [ManualRegistration]
    internal sealed class UpgradeAuthenticationService :
        IUpgradeAuthenticationService
    {
        private readonly IToolbarContext _toolbarContext;
        /// <summary>
        /// These factories are invoked at the point of use, so each call gets whatever instance the
        /// factory returns at that moment.
        /// </summary>
        private readonly Func<IMISServiceClient> _misServiceFactory;
        private readonly ISplashScreenProgressViewModelFactory _progressViewModelFactory;
        private readonly Func<ISplashScreenService> _splashScreenServiceFactory;
        private readonly Func<IToolbarAuthenticationService> _authenticationServiceFactory;

        private static readonly ILog Log = LogManager.GetLogger<UpgradeAuthenticationService>();

        // there are multiple places where perform upgrade authentication may be triggered
        // so we must ensure for concurrent access that there is only one actual authentication 
        // taking place at a time and all other waiters wait for the only one authentication to succeed
        private readonly Dictionary<UpgradeAuthenticationDialogKey, UpgradeAuthenticationDialog>
            _upgradeAuthenticationDialogCache =
                new Dictionary<UpgradeAuthenticationDialogKey, UpgradeAuthenticationDialog>();

        // count of the tasks waiting for completion of the upgrade authentication process
        private readonly Dictionary<UpgradeAuthenticationDialogKey, int>
            _upgradeAuthenticationDialogWaitersCount =
                new Dictionary<UpgradeAuthenticationDialogKey, int>();

        public UpgradeAuthenticationService(IToolbarContext toolbarContext,
            Func<IMISServiceClient> misServiceFactory,
            ISplashScreenProgressViewModelFactory progressViewModelFactory,
            Func<ISplashScreenService> splashScreenServiceFactory,
            Func<IToolbarAuthenticationService> authenticationServiceFactory)
        {
            _toolbarContext = toolbarContext;
            _misServiceFactory = misServiceFactory;
            _progressViewModelFactory = progressViewModelFactory;
            _splashScreenServiceFactory = splashScreenServiceFactory;
            _authenticationServiceFactory = authenticationServiceFactory;
        }

        /// <summary>
        /// Awaits the shared dialog's completion. ConfigureAwait(false) lets the continuation
        /// resume on any thread instead of the captured context.
        /// </summary>
        public async Task UpgradeAuthentication(CancellationToken cancellationToken,
            AuthenticationReason reason, params ILaunchable[] apps)
        {
            await ShowUpgradeAuthenticationDialog(cancellationToken, reason, apps).Completion
                                                                                  .ConfigureAwait(false);
        }

        /// <summary>
        /// The using block ends the pause once Completion finishes, also when it throws. While
        /// paused, the hint button calls the dialog's bring-to-front-and-center method.
        /// </summary>
        public async Task UpgradeAuthentication(CancellationToken cancellationToken,
            AuthenticationReason reason, ISplashScreenProgressTracker progressTracker, params ILaunchable[] apps)
        {
            IUpgradeAuthenticationDialog dialog = ShowUpgradeAuthenticationDialog(cancellationToken, reason, apps);
            using (progressTracker.PauseForUserInput(
                notificationText: "Please login with your security device to continue",
                hintButtonText: "Show Login Form",
                hintButtonAction: dialog.BringToFrontAndCenterOnActiveScreen))
            {
                await dialog.Completion;
            }
        }

        /// <summary>
        /// Throws OperationCanceledException at once if the token is already cancelled, and
        /// InvalidOperationException when there is no session. Otherwise it returns the dialog for
        /// the (reason, level) key, creating and caching one if none exists.
        /// </summary>
        public IUpgradeAuthenticationDialog ShowUpgradeAuthenticationDialog(CancellationToken cancellationToken,
            AuthenticationReason reason, ILaunchable[] apps)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The dialog asks for the highest level any of the apps needs. With no apps, the
            // default level is used.
            RequiredAuthentication newAuthLevel = apps.Select(x => x.RequiredAuthentication).DefaultIfEmpty().Max();
            Log.InfoFormat("Update authentication to {0}", newAuthLevel);
            if (_toolbarContext.Session == null)
            {
                throw new InvalidOperationException("Toolbar is not authorized");
            }

            Log.Info($"Update authentication to {reason} for apps: {string.Join(", ", apps.Select(x => $"{x}"))}");
            // Only a level upgrade reports an activation-request inactivity event, one per app.
            // Each returned task is handed to TaskHelper.IgnoreAwait instead of being awaited, so
            // this method stays synchronous.
            if (reason == AuthenticationReason.UpgradeAuthenticationLevel)
            {
                IMISServiceClient misService = _misServiceFactory();
                foreach (ILaunchable app in apps)
                {
                    // ReSharper disable once AsyncConverter.AsyncWait
                    TaskHelper.IgnoreAwait(misService.RegisterInactivityEvent(app.Name,
                        InactivityEventType.AppAskedForActivation));
                }
            }

            // Key equality comes from Tuple, so two calls with the same reason and computed level
            // share a dialog even when they pass different apps.
            var key = new UpgradeAuthenticationDialogKey(reason, newAuthLevel);
            UpgradeAuthenticationDialog dialog;
            bool newDialogCreated;
            // This one lock guards both the cache and the waiter counts. The cleanup continuation
            // and OnWaitCancelled take the same lock.
            lock (_upgradeAuthenticationDialogCache)
            {
                if (!_upgradeAuthenticationDialogCache.TryGetValue(key, out dialog))
                {
                    dialog = CreateUpgradeAuthenticationDialog(reason, newAuthLevel, apps);
                    _upgradeAuthenticationDialogCache[key] = dialog;
                    // Whatever way the dialog completes, its entry and count are dropped. A later
                    // call then builds a fresh dialog instead of getting a finished one.
                    TaskHelper.ContinueWithOnThreadPool(dialog.Completion, _ =>
                    {
                        lock (_upgradeAuthenticationDialogCache)
                        {
                            _upgradeAuthenticationDialogCache.Remove(key);
                            _upgradeAuthenticationDialogWaitersCount.Remove(key);
                        }
                    });
                    newDialogCreated = true;
                }
                else
                {
                    newDialogCreated = false;
                }

                // Registering inside the lock keeps the waiter count in step with the cache entry
                // it belongs to. It also ensures a cancellation cannot decrement a count before it
                // has been incremented.
                AddNewWaiter(dialog, key, apps, cancellationToken);
            }

            // A newly created dialog is centred on the active screen. A reused one is only raised
            // and keeps its current position.
            if(newDialogCreated)
            {
                dialog.BringToFrontAndCenterOnActiveScreen();
            }
            else
            {
                dialog.BringToFront();
            }

            return dialog;
        }

        /// <summary>
        /// Called with the cache lock held. It adds the caller's apps to the dialog's waiting list
        /// and increments the key's count, starting from what GetValueOrPredefined returns for an
        /// absent key. Cancelling the caller's token removes this waiter. The registration is
        /// disposed when the dialog completes, so later cancellations no longer touch the count.
        /// </summary>
        private void AddNewWaiter(IUpgradeAuthenticationDialog dialog, UpgradeAuthenticationDialogKey key,
            ILaunchable[] apps, CancellationToken cancellationToken)
        {
            dialog.UpdateWaitingApps(apps);
            _upgradeAuthenticationDialogWaitersCount[key] =
                _upgradeAuthenticationDialogWaitersCount.GetValueOrPredefined(key) + 1;

            CancellationTokenRegistration cancellationRegistration =
                cancellationToken.Register(() => OnWaitCancelled(dialog, key));
            TaskHelper.ContinueWithOnThreadPool(dialog.Completion, _ => cancellationRegistration.Dispose());
        }

        /// <summary>
        /// Runs when one waiter's token is cancelled. For example, if two callers share a dialog
        /// the count is 2. The first cancellation leaves 1 and the dialog stays open; the second
        /// leaves 0 and closes it.
        /// </summary>
        private void OnWaitCancelled(IUpgradeAuthenticationDialog dialog, UpgradeAuthenticationDialogKey key)
        {
            lock (_upgradeAuthenticationDialogCache)
            {
                int newCount = _upgradeAuthenticationDialogWaitersCount[key] - 1;
                _upgradeAuthenticationDialogWaitersCount[key] = newCount;
                if (newCount < 1)
                {
                    // nobody is waiting for the authentication anymore
                    dialog.Close();
                }
            }
        }

        /// <summary>
        /// Shows the splash screen immediately. The returned dialog gets a delegate that, given a
        /// token, obtains an authentication service from the factory and asks it to upgrade to the
        /// required level for these apps.
        /// </summary>
        private UpgradeAuthenticationDialog CreateUpgradeAuthenticationDialog(AuthenticationReason reason,
            RequiredAuthentication requiredAuthentication, ILaunchable[] apps)
        {
            var splashScreenSettings = new SplashScreenSettings
            {
                Title = "Autobahn Login",
                Footer = "Please login with your security device",
                Topmost = true,
                NoOwner = true  // launched apps may be visible from underlying applications bypassing dialog otherwise
            };
            
            ISplashScreenProgressViewModel authenticationProgress = GetAuthenticationProgress(apps);
            ISplashScreenWindowViewModel splashScreenViewModel =
                _splashScreenServiceFactory().ShowSplashScreen(authenticationProgress, splashScreenSettings);

            Func<CancellationToken, Task> performAuthenticationTask =
                ct => _authenticationServiceFactory().PerformUpgradeAuthentication(splashScreenViewModel,
                    requiredAuthentication, apps, ct);

            return new UpgradeAuthenticationDialog(splashScreenViewModel, reason, requiredAuthentication,
                performAuthenticationTask);
        }

        /// <summary>
        /// Only the first app drives the progress display. With no apps, the toolbar startup
        /// progress view is returned instead.
        /// </summary>
        private ISplashScreenProgressViewModel GetAuthenticationProgress(ILaunchable[] apps)
        {
            ILaunchable appInfo = apps.FirstOrDefault();
            if (appInfo == null)
            {
                return _progressViewModelFactory.CreateToolbarStartupProgress();
            }

            // If the app image yields no bitmap, an empty BitmapImage is used so the view model
            // still gets an image.
            var progressInfo = new ProgressInfo(appInfo.DisplayName, appInfo.Version,
                new AppImageViewModel(appInfo.ImageData.GetBitmapImage() ?? new BitmapImage(),
                    new BitmapImage()), ProgressType.Authentication);

            var viewModel = _progressViewModelFactory.Create(progressInfo, Foundation.UI.Dialogs.SplashScreen.Login.LoginMode.Primary, appInfo);
            // Reports Authenticating right away, so the view starts in the authentication state
            // rather than waiting for a first update.
            viewModel.ProgressMediator.Report(ProgressStatus.Authenticating);
            
            return viewModel;
        }
        
        /// <summary>
        /// A named Tuple subclass used as the dictionary key. It inherits value equality and
        /// hashing over the reason and the required level.
        /// </summary>
        private sealed class UpgradeAuthenticationDialogKey : Tuple<AuthenticationReason, RequiredAuthentication>
        {
            public UpgradeAuthenticationDialogKey(AuthenticationReason reason, RequiredAuthentication requiredAuthentication)
                : base(reason, requiredAuthentication)
            {
            }
        }
    }
}
