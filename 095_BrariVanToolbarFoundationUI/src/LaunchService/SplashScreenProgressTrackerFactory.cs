using System;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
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
    /// passes progress on to the launch's additional progress.
    /// </summary>
    internal sealed class SplashScreenProgressTrackerFactory : ISplashScreenProgressTrackerFactory
    {
        private readonly Func<ISplashScreenService> _splashScreenServiceFactory;
        private readonly ISplashScreenProgressViewModelFactory _progressViewModelFactory;

        public SplashScreenProgressTrackerFactory(Func<ISplashScreenService> splashScreenServiceFactory, ISplashScreenProgressViewModelFactory progressViewModelFactory)
        {
            _splashScreenServiceFactory = splashScreenServiceFactory;
            _progressViewModelFactory = progressViewModelFactory;
        }

        public Task<ISplashScreenProgressTracker> StartProgressReporting(ILaunchMessage launchMessage)
        {
            if (launchMessage.SkipSplashScreen)
            {
                return Task.FromResult<ISplashScreenProgressTracker>(SplashScreenProgressTracker.NoOp(launchMessage.AdditionalLaunchProgress));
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
