/*
 * Launches a web app in two awaited steps. The browser app launcher opens the browser app on its
 * engine host, and then the window factory opens a toolbar window around it, sized and titled from
 * the launch message. The message, the browser app and the window together form the running
 * application returned. A failure in the first step reaches the caller directly. Any failure in
 * the second, cancellation included, closes the browser app before it is rethrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Instrumentation;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <summary>
    /// Launches a web app in its own toolbar window: opens the browser app, then the window that
    /// holds it. A browser whose window cannot be opened is closed again.
    /// </summary>
    internal sealed class WebApplicationRunner : IWebApplicationRunner
    {
        private static readonly ILog Log = LogManager.GetLogger<WebApplicationRunner>();

        private readonly IWebBrowserAppLauncher _webBrowserAppLauncher;
        private readonly IWebBrowserWindowFactory _webBrowserWindowFactory;

        public WebApplicationRunner(IWebBrowserAppLauncher webBrowserAppLauncher, IWebBrowserWindowFactory webBrowserWindowFactory)
        {
            _webBrowserAppLauncher = webBrowserAppLauncher;
            _webBrowserWindowFactory = webBrowserWindowFactory;
        }

        public async Task<IRunningApplication> Run(ILaunchMessage launchMessage, IProgress<IProgressStatus> progress, CancellationToken cancellationToken, IPerformanceMonitor perfMonitor)
        {
            // A message of another type yields null here, and Argument.Require rejects it before
            // it is used.
            var webAppLaunchMessage = launchMessage as IWebAppLaunchMessage;
            Argument.Require(webAppLaunchMessage != null, "launchMessage", "launchMessage must be of type IWebAppLaunchMessage");
            Log.InfoFormat("Launching web app '{0}' with url '{1}'", webAppLaunchMessage.AppKey, webAppLaunchMessage.LocationUrl);

            progress.Report(ProgressStatus.LoadingApplication);
            var webBrowserApp = await _webBrowserAppLauncher.LaunchWebBrowserApp(webAppLaunchMessage, progress, perfMonitor, cancellationToken).ConfigureAwait(false);
            perfMonitor.RecordStep("Open web browser app");

            try
            {
                // Only the size, resizing, initial state, title and app id go to the window; the
                // browser app launcher reads the other settings.
                var details = webAppLaunchMessage.WebAppDetails;
                var window = await _webBrowserWindowFactory.Create(webBrowserApp, new WebBrowserWindowProperties
                {
                    AppId = webAppLaunchMessage.AppId,
                    Title = webAppLaunchMessage.Title,
                    Width = details.Width,
                    Height = details.Height,
                    IsResizable = details.IsResizable,
                    InitialWindowState = details.InitialWindowState,
                }, cancellationToken).ConfigureAwait(false);
                perfMonitor.RecordStep("Open web browser window");

                return new RunningWebApplication(webAppLaunchMessage, webBrowserApp, window);
            }
            catch (Exception ex)
            {
                Log.InfoFormat("{0}: Launch failed: {1}", webAppLaunchMessage.AppKey, ex.Message);
                // The force close is started but not awaited, so the original failure is rethrown
                // at once, and throw; keeps its stack trace.
                webBrowserApp.ForceClose().IgnoreAwait(Log, "Exception while force-closing web browser app {0} after its window failed", webBrowserApp.BrowserAppId);
                throw;
            }
        }
    }
}
