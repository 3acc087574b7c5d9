/*
 * Checks for cancellation once, then builds the browser window on the WPF dispatcher with the
 * injected window, screen, icon and message box services. It initializes the window from the given
 * properties, then shows it. Initialize always completes before ShowAsync starts, so the window is
 * sized and placed before it appears.
 */
namespace BrariVan.Toolbar.WebApps.UI
{
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
    using BrariVan.Toolbar.Foundation.UI.IconService;
    using BrariVan.Toolbar.Foundation.UI.ScreenManagement;
    using BrariVan.Toolbar.Foundation.UI.Windows;

    /// <summary>
    /// Opens the toolbar window that holds a web app's browser (the web runner's window, outside
    /// Magneto): made on the UI thread, sized and placed from its properties, then shown.
    /// </summary>
    internal sealed class WebBrowserWindowFactory : IWebBrowserWindowFactory
    {
        private readonly IWindowSettingsService _windowSettingsService;
        private readonly IScreenService _screenService;
        private readonly IIconService _iconService;
        private readonly INativeWebBrowserMessageBoxService _nativeWebBrowserMessageBoxService;

        public WebBrowserWindowFactory(IWindowSettingsService windowSettingsService, IScreenService screenService,
            IIconService iconService, INativeWebBrowserMessageBoxService nativeWebBrowserMessageBoxService)
        {
            _windowSettingsService = windowSettingsService;
            _screenService = screenService;
            _iconService = iconService;
            _nativeWebBrowserMessageBoxService = nativeWebBrowserMessageBoxService;
        }

        public async Task<IWebBrowserWindow> Create(IWebBrowserApp webBrowserApp, WebBrowserWindowProperties properties, CancellationToken cancellationToken)
        {
            // This is the only cancellation check. A token cancelled after this point does not
            // stop creation, initialization or showing.
            cancellationToken.ThrowIfCancellationRequested();
            // A WPF window has to be created on the dispatcher's thread, so only the constructor
            // is marshalled there. The await has no ConfigureAwait and resumes on the caller's
            // context.
            var window = await Application.Current.Dispatcher.InvokeAsync(() =>
                new WebBrowserWindow(webBrowserApp, _windowSettingsService, _screenService, _iconService, _nativeWebBrowserMessageBoxService));

            // After this ConfigureAwait(false) the method may go on on a pool thread, so code
            // added below must not touch the window's UI directly.
            await window.Initialize(properties).ConfigureAwait(false);
            await window.ShowAsync().ConfigureAwait(false);
            return window;
        }
    }
}
