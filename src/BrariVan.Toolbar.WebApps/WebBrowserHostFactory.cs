/*
 * Builds a browser host for an engine. It creates the adapter, a fresh browser cache and the
 * WebBrowserHost, then opens an out-of-process callback service at the engine's callback address.
 * Next it starts the host process and registers the host as a cookie receiver. The process exit
 * drives cleanup: when WaitForExit completes, the exit code is set on the task given to
 * WebBrowserHost, and the callback service host is untracked and disposed together with the
 * callback. Failures are undone in layers: the inner catch releases the callback resources and the
 * outer catch disposes the host, and both rethrow.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.OutProc;
using BrariVan.Toolbar.WebApps.Cookies;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebApps
{
    internal class WebBrowserHostFactory : IWebBrowserHostFactory
    {
        private static readonly ILog Log = LogManager.GetLogger<WebBrowserHostFactory>();

        private readonly IWebBrowserHostProcessFactory _webBrowserHostProcessFactory;
        private readonly IWebBrowserServiceCallbackHandlerFactory _webBrowserServiceCallbackHandlerFactory;
        private readonly IReusedCookieCache _cookieCache;
        private readonly IOutProcServiceHostFactory _outProcServiceHostFactory;
        private readonly Func<IWebBrowserCache> _webBrowserCacheFactory;
        private readonly IAppsCache _appsCache;
        private readonly IToolbarDirectoriesProvider _directoriesProvider;
        private readonly IWebBrowserHostAuthenticatorFactory _webBrowserHostAuthenticatorFactory;
        /// <summary>
        /// Callback service hosts whose process is still running. Each is added after opening and
        /// removed either on process exit or when starting the process fails.
        /// </summary>
        private readonly ConcurrentSet<IOutProcServiceHost> _callbackServiceHosts = new ConcurrentSet<IOutProcServiceHost>();

        public WebBrowserHostFactory(IWebBrowserHostProcessFactory webBrowserHostProcessFactory,
                                     IWebBrowserServiceCallbackHandlerFactory webBrowserServiceCallbackHandlerFactory,
                                     IReusedCookieCache cookieCache,
                                     IOutProcServiceHostFactory outProcServiceHostFactory,
                                     Func<IWebBrowserCache> webBrowserCacheFactory,
                                     IAppsCache appsCache,
                                     IToolbarDirectoriesProvider directoriesProvider,
                                     IWebBrowserHostAuthenticatorFactory webBrowserHostAuthenticatorFactory)
        {
            _webBrowserHostProcessFactory = webBrowserHostProcessFactory;
            _webBrowserServiceCallbackHandlerFactory = webBrowserServiceCallbackHandlerFactory;
            _cookieCache = cookieCache;
            _outProcServiceHostFactory = outProcServiceHostFactory;
            _webBrowserCacheFactory = webBrowserCacheFactory;
            _appsCache = appsCache;
            _directoriesProvider = directoriesProvider;
            _webBrowserHostAuthenticatorFactory = webBrowserHostAuthenticatorFactory;
        }


        public async Task<IWebBrowserHost> Create(BrowserEngineDescriptor browserEngineDescriptor, IProgress<IProgressStatus> progress, CancellationToken cancellationToken)
        {
            // Completed with the process exit code. Its Task is handed to the WebBrowserHost
            // constructor, so the host is told when its process ends.
            var processExited = new TaskCompletionSource<int>();
            var adaptor = new WebBrowserHostAdapter(browserEngineDescriptor);
            // A new cache is made for each host. The same instance goes to both the WebBrowserHost
            // and the callback handler, so they share browser state.
            var webBrowserCache = _webBrowserCacheFactory();

            var host = new WebBrowserHost(adaptor, _webBrowserHostAuthenticatorFactory, browserEngineDescriptor, processExited.Task, webBrowserCache, _appsCache, _directoriesProvider);
            IOutProcServiceHost callbackServiceHost;
            IWebBrowserServiceCallback serviceCallback;
            try
            {
                serviceCallback = await _webBrowserServiceCallbackHandlerFactory.Create(browserEngineDescriptor, adaptor, webBrowserCache);

                // The callback service is opened before the host process is started, so it is
                // already listening at the callback address when the process launches.
                callbackServiceHost = InitializeCallbackServiceHost(browserEngineDescriptor, serviceCallback);
                _callbackServiceHosts.Add(callbackServiceHost);
                try
                {
                    var process = await _webBrowserHostProcessFactory.Start(browserEngineDescriptor, progress, cancellationToken).ConfigureAwait(false);

                    // Runs once the process exits. It first publishes the exit code, then untracks
                    // and disposes the callback service, so the callback objects stay alive for as
                    // long as the process runs.
                    TaskHelper.ContinueWithSynchronously(process.WaitForExit(), task =>
                                                                                {
                                                                                    processExited.TrySetResult(task.Result);
                                                                                    _callbackServiceHosts.Remove(callbackServiceHost);

                                                                                    // dispose after process exited, otherwise GC may affect this
                                                                                    serviceCallback.Dispose();
                                                                                    callbackServiceHost.Dispose();
                                                                                });

                    // Cookie registration errors are logged inside and do not fail host creation.
                    SetupAsCookieReceiverSafe(host);
                }
                catch
                {
                    // Covers a failed or cancelled process start. The callback service opened
                    // above is released here, because the exit continuation that would otherwise
                    // do it was never attached.
                    _callbackServiceHosts.Remove(callbackServiceHost);
                    serviceCallback.Dispose();
                    callbackServiceHost.Dispose();
                    throw;
                }

                return host;
            }
            catch
            {
                // Reached on any failure, including creating the callback handler or opening the
                // service host, so a partly built host is always disposed before the exception
                // propagates.
                host.Dispose();
                throw;
            }
        }
        private IOutProcServiceHost InitializeCallbackServiceHost(BrowserEngineDescriptor browserEngineDescriptor, IWebBrowserServiceCallback serviceCallback)
        {
            Log.InfoFormat("Initializing web browser callback service host");
            // The address must be absolute; a malformed one throws here. That exception reaches
            // Create's outer catch, which disposes the host.
            var configuration = new OutProcServiceHostConfig(new Uri(WebBrowserServiceAddresses.GetCallbackAddress(browserEngineDescriptor), UriKind.Absolute));
            var callbackServiceHost = _outProcServiceHostFactory.Open(configuration, serviceCallback);
            Log.InfoFormat("Successfully initialized web browser callback service host");
            return callbackServiceHost;
        }


        private void SetupAsCookieReceiverSafe(WebBrowserHost adapter)
        {
            try
            {
                // Registration is paired with a background wait on the host's Exited task, so the
                // receiver is removed once the host process ends.
                _cookieCache.AddCookieReceiver(adapter);
                TaskHelper.IgnoreAwait(
                    TaskHelper.ScheduleOnThreadPool(async () =>
                                                    {
                                                        await adapter.Exited;
                                                        _cookieCache.RemoveCookieReceiver(adapter);
                                                    }));
            }
            catch (Exception e)
            {
                // Swallowed after logging, so a cookie cache failure leaves the host usable
                // without shared cookies.
                Log.ErrorFormat("Error on setting {0} browser as cookie receiver", e, adapter.Engine);
            }
        }
    }
}
