/*
 * Shows a splash screen on the main thread and returns its view model, which already carries the
 * initial content, the footer and the context of the window showing it. Missing settings fall back
 * to a default SplashScreenSettings. Both the request and the completion are logged with the
 * content's full type name.
 */
using System;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen;
using BrariVan.Toolbar.Foundation.UI.Threading;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
    public sealed class SplashScreenService : ISplashScreenService
    {
        private static readonly ILog Log = LogManager.GetLogger<SplashScreenService>();

        private readonly Func<ISplashScreenWindowViewModel> _screenWindowViewModelFactory;
        private readonly Func<IDialogService> _dialogServiceFactory;
        private readonly IMainThreadScheduler _mainThreadScheduler;

        public SplashScreenService(
            Func<IDialogService> dialogServiceFactory,
            IMainThreadScheduler mainThreadScheduler,
            Func<ISplashScreenWindowViewModel> screenWindowViewModelFactory)
        {
            _dialogServiceFactory = dialogServiceFactory;
            _mainThreadScheduler = mainThreadScheduler;
            _screenWindowViewModelFactory = screenWindowViewModelFactory;
        }

        public ISplashScreenWindowViewModel ShowSplashScreen(ISplashScreenContent initialContent = null, SplashScreenSettings settings = null)
        {
            settings = settings ?? new SplashScreenSettings();

            // This is logged as the literal "null" when no initial content is given.
            var initialContentType = initialContent == null ? "null" : initialContent.GetType().FullName;
            Log.InfoFormat("Showing splash screen for type {0}", initialContentType);

            // Invoke returns the delegate's result directly, so this method waits for the main
            // thread to create and show the splash screen.
            return _mainThreadScheduler.Invoke(() =>
            {
                // Create new VM each time, splash screen does not allow to delay its appearance
                var viewModel = _screenWindowViewModelFactory();
                viewModel.CurrentContent = initialContent;
                viewModel.Footer = settings.Footer;
                var windowContext = _dialogServiceFactory().ShowSplashScreen(
                    viewModel,
                    settings);

                // The context only exists once the window has been shown, so it is assigned last.
                viewModel.WindowContext = windowContext;

                Log.InfoFormat("Splash screen for type {0} has been shown", initialContentType);
                return viewModel;
            });
        }
    }
}
