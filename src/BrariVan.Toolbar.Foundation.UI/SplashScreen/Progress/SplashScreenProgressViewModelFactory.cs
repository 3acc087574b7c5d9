/*
 * Builds splash-screen progress view models from progress info supplied by a provider. Toolbar
 * startup uses primary login mode and lite startup uses secondary; neither passes an app, so both
 * hide application info.
 */
namespace BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress
{
    using Applications.Contracts;
    using Dialogs.SplashScreen.Login;
    using Model;
    using Model.AppLaunch;

    public class SplashScreenProgressViewModelFactory : ISplashScreenProgressViewModelFactory
    {
        private readonly IProgressMediatorFactory _progressMediatorFactory;
        private readonly IProgressInfoProvider _progressInfoProvider;

        public SplashScreenProgressViewModelFactory(IProgressMediatorFactory progressMediatorFactory, IProgressInfoProvider progressInfoProvider)
        {
            _progressMediatorFactory = progressMediatorFactory;
            _progressInfoProvider = progressInfoProvider;
        }

        public ISplashScreenProgressViewModel Create(ProgressInfo progressInfo, LoginMode loginMode, ILaunchable app)
        {
            // ShowApplicationInfo on the result is true only when app is not null.
            return new SplashScreenProgressViewModel(_progressMediatorFactory, progressInfo, loginMode, app);
        }

        public ISplashScreenProgressViewModel CreateToolbarStartupProgress()
        {
            ProgressInfo progressInfo = _progressInfoProvider.GetToolbarStartupProgressInfo();
            return Create(progressInfo, LoginMode.Primary, null);
        }

        public ISplashScreenProgressViewModel CreateLiteStartupProgress()
        {
            ProgressInfo progressInfo = _progressInfoProvider.GetLiteStartupProgressInfo();
            return Create(progressInfo, LoginMode.Secondary, null);
        }
    }
}
