/*
 * Tests whether a WebSocket URL is reachable by running an embedded script inside an invisible
 * browser on the default engine. The script's result comes back through the browser's
 * ConnectivityChecked event, which is raced against a one-minute delay. In either outcome the
 * browser is force-closed in the background, and the result is mapped to Success, BadResponse or
 * Timeout.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.TestConnection;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.Model.WebSocket
{
  internal class WebSocketChecker : IWebSocketChecker
  {
    private const string JavaScriptFilePath = "WebSocket.CheckWebSocketConnectivity.js";
    private static readonly ILog Log = LogManager.GetLogger<WebSocketChecker>();
    private static readonly TimeSpan ConnectivityTimeout = TimeSpan.FromMinutes(1);
    private readonly IWebBrowserHostCache _webBrowserHostCache;
    private readonly IBrowserEngineDescriptorsFactory _browserEngineDescriptorsFactory;

    public WebSocketChecker(IWebBrowserHostCache webBrowserHostCache, 
      IBrowserEngineDescriptorsFactory browserEngineDescriptorsFactory)
    {
      _webBrowserHostCache = webBrowserHostCache;
      _browserEngineDescriptorsFactory = browserEngineDescriptorsFactory;
    }

    public async Task<ConnectionResult> CheckConnectivity(string url)
    {
      var browserEngineDescriptor = 
        _browserEngineDescriptorsFactory.GetEngineDescriptor(BrowserEngineType.Default);
      var webBrowser = await CreateInvisibleWebBrowser(browserEngineDescriptor);
      // Subscribing before the script runs ensures that a result raised during execution is not
      // missed.
      var connectivityCheckedTask = SubscribeOnConnectivityChecked(webBrowser);
      var script = FormJavaScript(url);
      await webBrowser.ExecuteJavaScript(script);
      // The one-minute window only starts after ExecuteJavaScript has returned.
      var timeoutTask = Task.Delay(ConnectivityTimeout);
      var completedTask = await Foundation.TaskHelper.WhenAny(connectivityCheckedTask, timeoutTask);
      // Closing is scheduled before the result is built, whether or not the browser answered.
      ScheduleClosingWebBrowser(webBrowser);
      ConnectionResult result;
      if (timeoutTask == completedTask)
      {
        result = new ConnectionResult
        {
          Result = ConnectionResultType.Timeout,
          UserMessage = $"No response from browser for {ConnectivityTimeout}"
        };
      }
      else
      {
        var connectivityChecked = await connectivityCheckedTask;
        // The script's own message is passed on, and Succeeded alone decides between Success and
        // BadResponse.
        result = new ConnectionResult
        {
          Result = connectivityChecked.Succeeded ? ConnectionResultType.Success : ConnectionResultType.BadResponse,
          UserMessage = connectivityChecked.Message
        };
      }
      Log.DebugFormat("Connectivity checked in {0}", browserEngineDescriptor);
      return result;

    }

    /// <summary>
    /// ForceClose runs on the thread pool and is not awaited, and any failure is only logged.
    /// </summary>
    private static void ScheduleClosingWebBrowser(IWebBrowser webBrowser)
    {
      Log.InfoFormat("Closing invisible browser in background ({0})", webBrowser);
      var task = Foundation.TaskHelper.ScheduleOnThreadPool(webBrowser.ForceClose);
      task.IgnoreAwait(Log, "Failed to close invisible browser");
    }

    private async Task<IWebBrowser> CreateInvisibleWebBrowser(BrowserEngineDescriptor browserEngineDescriptor)
    {
      // ConfigureAwait(false) means the rest of this method may continue on a thread-pool thread.
      var webBrowserHostCache = await _webBrowserHostCache
        .GetHost(browserEngineDescriptor, progress: new Progress<IProgressStatus>(), cancellationToken: CancellationToken.None)
        .ConfigureAwait(continueOnCapturedContext: false);
      // A blank page with a fresh GUID instance id and no authentication gives the script an empty
      // host to run in.
      var webBrowserProperties = new WebBrowserProperties(
        "about:blank",
        appKey: null,
        appName: null,
        appInstanceId: Guid.NewGuid().ToString(),
        needAuthentication: false,
        sessionTimeout: null,
        launchExclusively: false,
        environmentVariables: null);
      var invisibleWebBrowser = await webBrowserHostCache.CreateWebBrowser(
        webBrowserProperties, progress: null, perfMonitor: null, cancellationToken: default)
        .ConfigureAwait(continueOnCapturedContext: false);
      return invisibleWebBrowser;
    }

    private static string FormJavaScript(string url)
    {
      // Every <WS_URI> placeholder in the embedded script is replaced with the URL exactly as
      // given.
      return EmbeddedResourceHelper.GetFileContents(JavaScriptFilePath, true).Replace("<WS_URI>", url);
    }

    private static Task<ConnectivityCheckResultDto> SubscribeOnConnectivityChecked(IWebBrowser webBrowser)
    {
      var connectivityChecked = new TaskCompletionSource<ConnectivityCheckResultDto>();
      // The handler is declared as null first so that the lambda can refer to itself when it
      // unsubscribes.
      Action<ConnectivityCheckResultDto> onConnectivityChecked = null;
      onConnectivityChecked = x =>
      {
        // It unsubscribes on the first event, and TrySetResult ignores any result after the first.
        webBrowser.ConnectivityChecked -= onConnectivityChecked;
        connectivityChecked.TrySetResult(x);
      };
      webBrowser.ConnectivityChecked += onConnectivityChecked;
      return connectivityChecked.Task;
    }
  }
}
