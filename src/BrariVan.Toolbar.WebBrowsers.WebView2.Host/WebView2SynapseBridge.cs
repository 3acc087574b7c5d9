namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
  using System;
  using System.Threading;
  using System.Threading.Tasks;
  using global::Common.Logging;
  using BrariVan.Synapse.WebBrowser;
  using BrariVan.Toolbar.WebBrowsers.WebView2.Host.Internal;
  using Microsoft.Web.WebView2.Core;

  /// <summary>
  /// Create  a bridge between WebView2 and .NET
  /// </summary>
  public sealed class WebView2SynapseBridge : ISynapseJsBridge, IDisposable
  {
    private static readonly ILog Log = LogManager.GetLogger(typeof(WebView2SynapseBridge));
    private static int _instanceCounter;

    private readonly CoreWebView2 _webView;
    private readonly CoreWebView2Frame _frame;
    /// <summary>
    ///   The SynapseJS library options (provide WebView2-specific values)
    /// </summary>
    private readonly ISynapseJsOptions _options;
    private ISynapseJsBridge _bridge;
    private WebView2JsContextAdapter _contextAdapter;
    private readonly System.Windows.Threading.Dispatcher _dispatcher;
    private readonly int _instanceId;

    /// <summary>
    ///   Initializes a new instance of the <see cref="WebView2SynapseBridge"/> class.
    /// </summary>
    /// <param name="webView">The web view instance.</param>
    /// <param name="options">Options for configuring and simplifying use of Synapse.</param>
    /// <param name="dispatcher">The dispatcher (usually the UI thread's dispatcher).</param>
    public WebView2SynapseBridge(CoreWebView2 webView, ISynapseJsOptions options, System.Windows.Threading.Dispatcher dispatcher)
        : this(webView, null, options, dispatcher, null)
    {
    }
    /// <summary>
    ///   Initializes a new instance of the <see cref="WebView2SynapseBridge" /> class.
    /// </summary>
    /// <param name="webView">The web view instance.</param>
    /// <param name="frame">The frame instance (or null for top level HTML context).</param>
    /// <param name="options">Options for configuring and simplifying use of Synapse.</param>
    /// <param name="dispatcher">The dispatcher (usually the UI thread's dispatcher).</param>
    /// <param name="contextId">The context identifier.</param>
    public WebView2SynapseBridge(CoreWebView2 webView, CoreWebView2Frame frame, ISynapseJsOptions options, System.Windows.Threading.Dispatcher dispatcher, WebView2ContextId contextId)
    {
      this._webView = webView;
      this._frame = frame;
      this._options = options;
      this._dispatcher = dispatcher;
      this.ContextId = contextId;

      // Interlocked keeps ids unique when bridges are built on several threads. The first instance
      // gets 1.
      this._instanceId = Interlocked.Increment(ref _instanceCounter);
      Log.InfoFormat("[SynapseDiag] WebView2SynapseBridge #{0} constructed for context {1}", this._instanceId, this.ContextId);
    }

    /// <summary>
    ///   Gets the unique context ID for this bridge
    /// </summary>
    public WebView2ContextId ContextId { get; }

    /// <summary>
    ///   Returns true if the underlying JS context was created (completed)
    /// </summary>
    public bool HasCreatedContexts => this._contextAdapter?.HasCreatedContexts is true;

    /// <summary>
    ///   Task that completes after all script registrations (AddScriptToExecuteOnDocumentCreatedAsync)
    ///   have stored a script id or failed, so Dispose can remove them without racing
    /// </summary>
    public Task WhenRegistrationsComplete => this._contextAdapter?.WhenRegistrationsComplete ?? Task.CompletedTask;

    /// <summary>
    ///   Gets this bridge's instance number (unique per bridge instance)
    /// </summary>
    public int InstanceId => _instanceId;

    /// <summary>
    ///   Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      Log.InfoFormat("[SynapseDiag] WebView2SynapseBridge #{0} Dispose (bridge={1}, adapter={2})", this._instanceId, this._bridge != null, this._contextAdapter != null);
      ((IDisposable)this._bridge)?.Dispose();
      // Remove the AddScriptToExecuteOnDocumentCreated registrations this adapter installed
      // (the cross-eval bridge + global tracking), so they stop firing on all future navigations.
      this._contextAdapter?.Dispose();
      // Clearing both fields makes a repeated Dispose do nothing. Because the guard checks
      // _bridge, it also lets Initialize run again after Dispose.
      this._bridge = null;
      this._contextAdapter = null;
    }

    /// <summary>
    ///   JS library should be initialized and the application should not execute JS code until this
    ///   task completes.
    /// </summary>
    /// <returns>A task you can wait on and tells you if/when the JS library is initialized.</returns>
    /// <remarks><c>Task.IsCompleted</c> is true after this task completes</remarks>
    public async Task Initialize()
    {
      // _bridge is assigned before the await below. A second call therefore returns at once, even
      // while the first initialization is still pending, and it does not wait for that first call.
      if (this._bridge != null)
      {
        Log.InfoFormat("[SynapseDiag] WebView2SynapseBridge #{0} Initialize skipped (already initialized)", this._instanceId);
        return;
      }

      Log.InfoFormat("[SynapseDiag] WebView2SynapseBridge #{0} Initialize starting", this._instanceId);
      // A new adapter is created on each initialization that passes the guard, including after
      // Dispose.
      this._contextAdapter = new WebView2JsContextAdapter(this._webView, this._frame, this._dispatcher);

      // The injection task is not awaited here; it is only observed so that failures get logged.
      Task injection = this._contextAdapter.JsInjection();
      this.ObserveInjectionFailures(injection);

      // The bridge is built on the adapter created above, after injection has started. The order
      // keeps the adapter ready before the library's own Initialize uses it.
      this._bridge = new SynapseJsBridge(this._contextAdapter, this._options);

      // With ConfigureAwait(false), the completion log and the caller's continuation may run off
      // the dispatcher thread.
      await this._bridge.Initialize().ConfigureAwait(false);
      Log.InfoFormat("[SynapseDiag] WebView2SynapseBridge #{0} Initialize completed", this._instanceId);
    }

    /// <summary>
    ///   Observes failures of <see cref="WebView2JsContextAdapter.JsInjection" /> so a faulted
    ///   injection task does not go unobserved.
    /// </summary>
    /// <param name="injection">The JS injection task (may already be complete).</param>
    private void ObserveInjectionFailures(Task injection)
    {
      if (injection == null || injection.IsCompleted)
        return;

      // Copied to a local so the continuation captures only the number, not the bridge.
      int instanceId = this._instanceId;
      // Only a faulted task reaches this continuation, because the flags exclude both successful
      // and cancelled completion. Reading t.Exception marks the fault as observed, so it is not
      // raised later as an unobserved task exception. With ExecuteSynchronously and the default
      // scheduler, the log call runs on whichever thread completes the injection, not on the
      // dispatcher.
      injection.ContinueWith(
        t => Log.Error($"[SynapseDiag] WebView2SynapseBridge #{instanceId} JS API injection failed", t.Exception),
        System.Threading.CancellationToken.None,
        TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously,
        TaskScheduler.Default);
    }
  }
}
