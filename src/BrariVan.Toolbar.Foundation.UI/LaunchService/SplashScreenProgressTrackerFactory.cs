using System;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using BrariVan.Toolbar.Foundation.UI.Framework;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;
using BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress;

namespace BrariVan.Toolbar.Foundation.UI.LaunchService
{
    /// <summary>
    /// Shows the launching app's splash screen (its name, version, icon and the planned steps of
    /// its progress type) and hands back a tracker over it; disposing the tracker closes the
    /// window. An app that skips the splash screen gets a tracker without a window, which still
    /// passes progress on to the launch's additional progress. A Magneto app's splash screen shows
    /// in its own window, which the workspace splash screen service opens first.
    /// </summary>
    internal sealed class SplashScreenProgressTrackerFactory : ISplashScreenProgressTrackerFactory
    {
        private readonly Func<ISplashScreenService> _splashScreenServiceFactory;
        private readonly ISplashScreenProgressViewModelFactory _progressViewModelFactory;
        private readonly Func<IWorkspaceSplashScreenService> _workspaceSplashScreenServiceFactory;

        public SplashScreenProgressTrackerFactory(Func<ISplashScreenService> splashScreenServiceFactory, ISplashScreenProgressViewModelFactory progressViewModelFactory,
            Func<IWorkspaceSplashScreenService> workspaceSplashScreenServiceFactory)
        {
            _splashScreenServiceFactory = splashScreenServiceFactory;
            _progressViewModelFactory = progressViewModelFactory;
            _workspaceSplashScreenServiceFactory = workspaceSplashScreenServiceFactory;
        }

        public Task<ISplashScreenProgressTracker> StartProgressReporting(ILaunchMessage launchMessage)
        {
            if (launchMessage.SkipSplashScreen)
            {
                return Task.FromResult<ISplashScreenProgressTracker>(SplashScreenProgressTracker.NoOp(launchMessage.AdditionalLaunchProgress));
            }

            if (launchMessage is IMagnetoAppLaunchMessage magnetoAppLaunchMessage)
            {
                return _workspaceSplashScreenServiceFactory().ShowSplashScreen(magnetoAppLaunchMessage);
            }

            return Task.FromResult(ShowSplashScreen(launchMessage));
        }

        private ISplashScreenProgressTracker ShowSplashScreen(ILaunchMessage launchMessage)
        {
            var app = launchMessage.Launchable;
            var progressInfo = new ProgressInfo(launchMessage.Title, launchMessage.AppVersion,
                new AppImageViewModel(app.ImageData.GetBitmapImage() ?? new BitmapImage(), new BitmapImage()),
                launchMessage.ProgressType, launchMessage.AdditionalLaunchProgress);
            var progress = _progressViewModelFactory.Create(progressInfo, LoginMode.Primary, app);
            var splashScreen = _splashScreenServiceFactory().ShowSplashScreen(progress, new SplashScreenSettings { Title = launchMessage.Title });
            return new SplashScreenProgressTracker(splashScreen, progress, splashScreen.WindowContext);
        }
    }
}
