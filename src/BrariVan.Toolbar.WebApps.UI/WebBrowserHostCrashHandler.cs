/*
 * Reacts when a browser engine host process ends unexpectedly. It tells the user through a
 * fire-and-forget error message, logs the event, then closes every running web app whose engine
 * matches the crashed one. The closing tasks are not awaited; each runs on its own with failures
 * logged, so one app's close error neither stops the others nor reaches the caller.
 */
using System;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;

namespace BrariVan.Toolbar.WebApps.UI
{
    /* When we load dependencies at runtime with an external app and an unhandled exception is thrown
       in that assembly, it crashes the whole dna exe with a windows crash dump.
    */
    internal sealed class WebBrowserHostCrashHandler : IWebBrowserHostCrashHandler
    {
        private static readonly ILog Log = LogManager.GetLogger<WebBrowserHostCrashHandler>();
        /// <summary>
        /// The factories are called at each crash, so the services are obtained when they are
        /// needed rather than when the handler is built.
        /// </summary>
        private readonly Func<IUserMessageService> _userMessageServiceFactory;
        private readonly Func<IRunningApplicationService> _runningApplicationServiceFactory;

        public WebBrowserHostCrashHandler(Func<IUserMessageService> userMessageServiceFactory, Func<IRunningApplicationService> runningApplicationServiceFactory)
        {
            _userMessageServiceFactory = userMessageServiceFactory;
            _runningApplicationServiceFactory = runningApplicationServiceFactory;
        }

        public void OnWebBrowserHostCrashed(BrowserEngineDescriptor browserEngineDescriptor, int exitCode)
        {
            _userMessageServiceFactory().ShowAndForget(UserMessageType.ErrorWebBrowserHostTerminated);

            Log.InfoFormat("Closing all the web apps running in {0}", browserEngineDescriptor);

            // The predicate keeps only apps that implement IWebApp and whose browser engine equals
            // the crashed descriptor; apps on other engines keep running.
            _runningApplicationServiceFactory().CloseRunningApps(AppClosingReason.No,
                l => l is IWebApp && ((IWebApp)l).WebAppDetails.BrowserTechnology.Engine == browserEngineDescriptor)
            .ForEach(t => t.IgnoreAwait(Log, messageFormat: "Exception while closing web app after the host crash."));
        }
    }
}
