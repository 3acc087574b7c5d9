/*
 * Exposes host-side .NET objects and script execution to the JavaScript of a WebView2 page or of
 * one of its frames. The constructor adds one host object under a per-instance random name, and
 * hands it the same dictionaries that RegisterJsObject and RegisterJsObjectFactory later fill.
 * Those methods then run WebView2ScriptFactory scripts that define JavaScript stubs calling back
 * through that host object. Most public calls go through WebView2Task on the
 * SynchronizationContext captured at construction, and the WebView2 calls themselves are posted to
 * the given Dispatcher. Scripts from JsInjection and ExecuteScript share one queue, so each
 * finishes before the next starts. Dispose tears this down and nulls the web view, which
 * CheckDisposed then treats as disposed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Common.Logging;
using BrariVan.Synapse.WebBrowser;
using Microsoft.Web.WebView2.Core;
using Db.Toolbar.Toolbar.WebBrowsers.Host.Internal;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Internal
{
    internal sealed class WebView2JsContextAdapter : IJsContext, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(WebView2JsContextAdapter));

        /// <summary>
        /// When a queued script asks for it, this runs after the script and returns a JSON string.
        /// The string says whether a global synapse exists, gives the typeof of its populate,
        /// configure and Subject members, and gives its initialized flag as a boolean. If the probe
        /// itself throws, it returns 'ERR:' plus the error. ExecuteScriptAsync JSON-encodes the
        /// returned value, so the logged state arrives as a quoted string.
        /// </summary>
        private const string PostInjectProbeScript =
            "(function(){try{return JSON.stringify({synapse:(typeof synapse!=='undefined'),populate:(typeof synapse!=='undefined'?typeof synapse.populate:'no-synapse'),configure:(typeof synapse!=='undefined'?typeof synapse.configure:'no-synapse'),Subject:(typeof synapse!=='undefined'?typeof synapse.Subject:'no-synapse'),initialized:(typeof synapse!=='undefined'?!!synapse.initialized:false)});}catch(e){return 'ERR:'+e;}})()";

        /// <summary>
        /// The prefix plus a GUID formatted as 32 hex digits gives each adapter a distinct host
        /// object name. The generated stubs and Dispose both look the object up by this name.
        /// </summary>
        private readonly string _hostObjectName;
        private readonly WebView2HostObject _hostObject;
        /// <summary>
        /// Marshals work onto whichever SynchronizationContext was current when this adapter was
        /// built. If none was current, the work runs inline on the caller.
        /// </summary>
        private readonly WebView2Task _webViewTask;
        /// <summary>
        /// Not readonly because Dispose sets it to null. A null value is the disposed marker that
        /// CheckDisposed tests.
        /// </summary>
        private CoreWebView2 _webView;
        /// <summary>
        /// When set, scripts run in this frame and the host object is added to it instead of to the
        /// top-level document.
        /// </summary>
        private CoreWebView2Frame _frame;
        private readonly Dispatcher _dispatcher;
        /// <summary>
        /// Keyed by the registered JavaScript name. This same dictionary instance is passed to the
        /// host object's constructor.
        /// </summary>
        private readonly ConcurrentDictionary<string, WebView2BoundObject> _boundObjects = new ConcurrentDictionary<string, WebView2BoundObject>();
        /// <summary>
        /// Keyed by "factory:" plus the registered name. For example, the name "ab.make" is stored
        /// under "factory:ab.make".
        /// </summary>
        private readonly ConcurrentDictionary<string, Func<object>> _objectFactories = new ConcurrentDictionary<string, Func<object>>();
        private readonly object _scriptQueueLock = new object();
        /// <summary>
        /// This is the last link of the script chain, and each new script continues from it. It is
        /// replaced under _scriptQueueLock.
        /// </summary>
        private Task _scriptQueueTail = Task.CompletedTask;
        /// <summary>
        /// Static and lazy, so the embedded scripts are read at most once per process and shared by
        /// every adapter.
        /// </summary>
        private static readonly Lazy<IReadOnlyList<KeyValuePair<string, string>>> JsInjectionScripts =
            new Lazy<IReadOnlyList<KeyValuePair<string, string>>>(LoadJsInjectionScripts);

        // Tracks the ids returned by AddScriptToExecuteOnDocumentCreatedAsync so
        // Dispose can call RemoveScriptToExecuteOnDocumentCreated for each one.
        private readonly ConcurrentBag<string> _documentCreatedScriptIds = new ConcurrentBag<string>();

        private readonly object _registrationLock = new object();
        /// <summary>
        /// Combined with Task.WhenAll, so it completes only after every registration tracked so far
        /// has completed.
        /// </summary>
        private Task _pendingRegistrations = Task.CompletedTask;

        /// <summary>
        /// A task that completes when all pending RegisterJsObject and RegisterJsObjectFactory operations
        /// have been dispatched to the WebView2 control.
        /// </summary>
        public Task WhenRegistrationsComplete
        {
            // Returns a snapshot of the chain. A registration is added only when its WebView2Task
            // work runs, so await the Register call's task before reading this property, or the
            // snapshot may miss that registration.
            get
            {
                lock (_registrationLock)
                {
                    return _pendingRegistrations;
                }
            }
        }

        /// <summary>
        /// Replaces the aggregate with WhenAll(previous, registration) under the lock, so
        /// concurrent registrations cannot overwrite each other's link. A null task is ignored.
        /// </summary>
        private void TrackRegistration(Task registration)
        {
            if (registration is null) { return; }

            lock (_registrationLock)
            {
                var previous = _pendingRegistrations;
                _pendingRegistrations = Task.WhenAll(previous, registration);
            }
        }

        /// <summary>
        /// Picks the manifest resources whose names contain ".JsInjection." and end in ".js",
        /// ignoring case for the extension. It sorts them by ordinal name, so the injection order
        /// follows the resource names. For example, a resource named "X.JsInjection.01.js" comes
        /// before "X.JsInjection.02.js".
        /// </summary>
        private static IReadOnlyList<KeyValuePair<string, string>> LoadJsInjectionScripts()
        {
            var scripts = new List<KeyValuePair<string, string>>();

            try
            {
                var assembly = Assembly.GetExecutingAssembly();

                var resourceNames = assembly.GetManifestResourceNames()
                    .Where(name => name.Contains(".JsInjection.") && name.EndsWith(".js", StringComparison.OrdinalIgnoreCase))
                    .OrderBy(name => name, StringComparer.Ordinal);

                foreach (var resourceName in resourceNames)
                {
                    using (var stream = assembly.GetManifestResourceStream(resourceName))
                    {
                        // A resource without a stream is skipped with a warning, and the rest are
                        // still loaded.
                        if (stream is null)
                        {
                            Log.WarnFormat("JsInjection: stream null for resource '{0}'", resourceName);
                            continue;
                        }
                        using (var reader = new System.IO.StreamReader(stream))
                        {
                            scripts.Add(new KeyValuePair<string, string>(resourceName, reader.ReadToEnd()));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception stops loading. The scripts read so far are returned, and because
                // Lazy caches the result, that partial list stays in use for the life of the
                // process.
                Log.Error("JsInjection: failed to read embedded JS API scripts", ex);
            }

            return scripts;
        }

        public WebView2JsContextAdapter(CoreWebView2 webView, Dispatcher dispatcher)
            : this(webView, null, dispatcher)
        {
        }

        /// <summary>
        /// webView must not be null. A null dispatcher is accepted, but then JsInjection and
        /// ExecuteScript do nothing.
        /// </summary>
        public WebView2JsContextAdapter(CoreWebView2 webView, CoreWebView2Frame frame, Dispatcher dispatcher)
        {
            if (webView is null)
            {
                throw new ArgumentNullException(nameof(webView));
            }

            _webView = webView;
            _frame = frame;
            _dispatcher = dispatcher;
            _hostObjectName = "__synapseWebView2Host" + Guid.NewGuid().ToString("N");
            _hostObject = new WebView2HostObject(_hostObjectName, _boundObjects, _objectFactories);
            // Captures the caller's current SynchronizationContext. The thread that constructs the
            // adapter therefore decides where WebView2Task work runs later.
            _webViewTask = new WebView2Task(SynchronizationContext.Current);

            // GetLeftPart(UriPartial.Authority) keeps the scheme, host and port of the page's
            // Source and drops the path and query. new Uri throws if Source is not an absolute
            // URI.
            if (_frame is not null)
            {
                // Only a frame document of the top-level page's origin can reach the host object.
                _frame.AddHostObjectToScript(_hostObjectName, _hostObject, new[] { new Uri(_webView.Source).GetLeftPart(UriPartial.Authority) });
            }
            else
            {
                // A top-level registration passes no origin list.
                _webView.AddHostObjectToScript(_hostObjectName, _hostObject);
            }
        }

        /// <summary>
        /// Routes every script to the frame when one is set and otherwise to the whole web view.
        /// Either way it returns WebView2's JSON-encoded result string.
        /// </summary>
        private Task<string> ExecuteInContextAsync(string script)
        {
            if (_frame is null)
            {
                return _webView.ExecuteScriptAsync(script);
            }

            return _frame.ExecuteScriptAsync(script);
        }

        public bool HasCreatedContexts => _hostObject.CreatedObjectCount > 0;

        /// <summary>
        /// Injects all embedded JS-API scripts into the top-level document.
        /// </summary>
        public Task JsInjection()
        {
            // JS-API injection is for the top-level document only.
            if (_frame is not null)
            {
                Log.Info("Skipping ab_toolbar JS API injection for frame context (host object/ab_toolbar global are top-level document only)");
                return Task.CompletedTask;
            }

            // The scripts are queued rather than run directly, so they execute one after another
            // in resource-name order and ahead of any later ExecuteScript call. Only the last
            // script's task is returned, but given the chain, it completes only after all earlier
            // scripts have finished.
            return _webViewTask.Run("JS injection", () =>
            {
                if (CheckDisposed()) { return Task.CompletedTask; }

                if (_dispatcher is null)
                {
                    Log.Warn("Cannot inject JS API scripts: dispatcher is null");
                    return Task.CompletedTask;
                }

                var scripts = JsInjectionScripts.Value;
                Log.InfoFormat("Injecting {0} JS API script(s) into {1} context",
                    scripts.Count, _frame is not null ? "frame" : "document");

                // Starts as a completed task, so an empty resource list completes at once.
                var last = Task.CompletedTask;
                foreach (var kvp in scripts)
                {
                    // The two false flags mean no post-inject probe and no populate tag.
                    last = EnqueueScriptAsync(kvp.Value, false, false);
                    Log.DebugFormat("Queued JS API script '{0}' (len={1})", kvp.Key, kvp.Value.Length);
                }
                return last;
            });
        }

        /// <summary>
        /// The returned task completes once the name is stored and the dispatcher work is posted,
        /// not when the page has the stub; use WhenRegistrationsComplete for that. Registering the
        /// same name again replaces the dictionary entry, but the earlier document-created script
        /// stays registered until Dispose.
        /// </summary>
        public Task RegisterJsObject(string name, object objectToBind)
        {
            return _webViewTask.Run("Register JS object", () =>
            {
                if (CheckDisposed()) { return; }

                Log.DebugFormat("Registering JS object {0} of type {1}", name, objectToBind.GetType().Name);

                var boundObject = new WebView2BoundObject(name, objectToBind);
                _boundObjects[name] = boundObject;

                // Track this registration so WhenRegistrationsComplete waits until it is dispatched
                var registered = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
                // The task is tracked before the dispatcher work is posted. This way a reader of
                // WhenRegistrationsComplete who awaits this method's task already sees it.
                TrackRegistration(registered.Task);

                // The async lambda runs on the dispatcher thread. Its finally block completes the
                // tracked task even if building or adding the script throws, so
                // WhenRegistrationsComplete cannot wait forever on a failed registration.
                _dispatcher.BeginInvoke(new Action(async () =>
                {
                    try
                    {
                        var script = WebView2ScriptFactory.CreateObjectRegistrationScript(name, _hostObjectName, name, boundObject.MethodNames);

                        // Register as a document-created script so it is restored in new documents.
                        // Track the returned id so Dispose can call RemoveScriptToExecuteOnDocumentCreated.
                        // Both this and ExecuteInContextAsync are needed: AddScriptToExecuteOnDocumentCreatedAsync
                        // covers re-creates; ExecuteScriptAsync covers the current document.
                        try
                        {
                            // ConfigureAwait(true) resumes on the dispatcher thread, which
                            // WebView2 objects require for the ExecuteInContextAsync call that
                            // follows.
                            var scriptId = await _webView.AddScriptToExecuteOnDocumentCreatedAsync(script).ConfigureAwait(true);
                            if (!string.IsNullOrEmpty(scriptId))
                            {
                                _documentCreatedScriptIds.Add(scriptId);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Warn("Failed to register document-created script for " + name, ex);
                        }
                        // The call is not awaited, and the finally block then completes the
                        // registration. As a result, WhenRegistrationsComplete does not wait for
                        // the current document to run the script.
                        _ = ExecuteInContextAsync(script);
                    }
                    finally
                    {
                        registered.TrySetResult(null);
                    }
                }));
            });
        }

        /// <summary>
        /// Registers a JavaScript function at the dotted name. Each call of that function asks the
        /// host object to run the stored factory, through CreateObject with the factory id, and
        /// evaluates the descriptor string it returns. As with RegisterJsObject, the returned task
        /// completes once the work is posted, not when the page has the function.
        /// </summary>
        public Task RegisterJsObjectFactory(string name, Func<object> objectFactory)
        {
            return _webViewTask.Run("Register JS object factory", () =>
            {
                if (CheckDisposed()) { return; }

                Log.DebugFormat("Registering JS object factory {0}", name);

                var factoryId = "factory:" + name;
                _objectFactories[factoryId] = objectFactory;

                // Track this registration so WhenRegistrationsComplete waits until it is dispatched
                var registered = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
                TrackRegistration(registered.Task);

                _dispatcher.BeginInvoke(new Action(async () =>
                {
                    try
                    {
                        var script = WebView2ScriptFactory.CreateObjectFactoryRegistrationScript(name, _hostObjectName, factoryId);

                        // Register as a document-created script so it is restored in new documents.
                        // Track the returned id so Dispose can call RemoveScriptToExecuteOnDocumentCreated.
                        // Both this and ExecuteInContextAsync are needed: AddScriptToExecuteOnDocumentCreatedAsync
                        // covers re-creates; ExecuteScriptAsync covers the current document.
                        try
                        {
                            var scriptId = await _webView.AddScriptToExecuteOnDocumentCreatedAsync(script).ConfigureAwait(true);
                            if (!string.IsNullOrEmpty(scriptId))
                            {
                                _documentCreatedScriptIds.Add(scriptId);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Warn("Failed to register document-created factory script for " + name, ex);
                        }
                        // This call is not awaited either, so the registration completes before
                        // the current document has run the script.
                        _ = ExecuteInContextAsync(script);
                    }
                    finally
                    {
                        registered.TrySetResult(null);
                    }
                }));
            });
        }

        public Task ExecuteScript(string script)
        {
            // Bootstrap scripts are already pre-injected into the document;
            // short-circuit with CompletedTask so a second call is a no-op.
            if (IsSynapseBootstrapScript(script))
            {
                Log.InfoFormat("[SynapseDiag] ExecuteScript short-circuited bootstrap script (already pre-injected), len={0}", script?.Length ?? 0);
                return Task.CompletedTask;
            }

            // Non-bootstrap scripts are queued behind every earlier JsInjection and ExecuteScript
            // script. The returned task completes when this script's turn has finished.
            return _webViewTask.Run("Execute Script", () =>
            {
                if (CheckDisposed()) { return Task.CompletedTask; }

                if (_dispatcher is null)
                {
                    Log.Warn("Cannot execute script: dispatcher is null");
                    return Task.CompletedTask;
                }

                var isBootstrap = IsSynapseBootstrapScript(script);
                // This only marks scripts that redefine synapse.populate. The mark feeds the log
                // and the probe log, and does not change how the script runs.
                var isPopulateUpdate = !string.IsNullOrEmpty(script) && script.Contains("synapse.populate = function");
                Log.InfoFormat("[SynapseDiag] ExecuteScript called: len={0}, isBootstrap={1}, isPopulate(messaging.js)={2}, head='{3}'",
                    script?.Length ?? 0, isBootstrap, isPopulateUpdate,
                    (script ?? string.Empty).Replace("\r", " ").Replace("\n", " ").TruncateWithEllipsis(160));

                // Execute script within the context of the appropriate frame
                return EnqueueScriptAsync(script, isBootstrap, isPopulateUpdate);
            });
        }

        /// <summary>
        /// The lock makes reading and replacing the tail one atomic step, so two callers never
        /// continue from the same tail. ExecuteScriptCoreAsync for a script is not even called
        /// until the previous script's task completes. For scripts A then B, B is posted to the
        /// dispatcher only after A's ExecuteScriptAsync has returned. Unwrap returns the task of
        /// the script itself.
        /// </summary>
        private Task EnqueueScriptAsync(string script, bool runPostInjectProbe, bool isPopulateScript)
        {
            lock (_scriptQueueLock)
            {
                var execution = _scriptQueueTail
                    .ContinueWith(_ => ExecuteScriptCoreAsync(script, runPostInjectProbe, isPopulateScript), CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default)
                    .Unwrap();
                // The tail is a continuation that ignores the outcome of the script, so the next
                // script starts whether this one succeeded or not.
                _scriptQueueTail = execution.ContinueWith(_ => { }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
                return execution;
            }
        }

        /// <summary>
        /// Posts the work to the dispatcher and reports back through a TaskCompletionSource. It
        /// sets true on success and false when the adapter is disposed or the script throws. The
        /// task never faults, so a failing script does not stop the queue. A failed probe is only
        /// logged and still counts as success.
        /// </summary>
        private Task ExecuteScriptCoreAsync(string script, bool runPostInjectProbe, bool isPopulateScript)
        {
            // RunContinuationsAsynchronously keeps the next queued script from starting inline
            // inside this dispatcher callback when the result is set.
            var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            _dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    if (CheckDisposed())
                    {
                        tcs.TrySetResult(false);
                        return;
                    }

                    // TRACE-level serialization: only computed if TRACE is enabled.
                    Log.Trace(f => f("Evaluating JS:\n" + script.TruncateWithEllipsis(500)));

                    // ConfigureAwait(true) keeps the probe and the result on the dispatcher
                    // thread.
                    await ExecuteInContextAsync(script).ConfigureAwait(true);

                    if (runPostInjectProbe)
                    {
                        try
                        {
                            var state = await ExecuteInContextAsync(PostInjectProbeScript).ConfigureAwait(true);
                            Log.InfoFormat("[SynapseDiag] Post-inject state (isPopulate={0}): {1}", isPopulateScript, state);
                        }
                        catch (Exception probeEx)
                        {
                            Log.Warn("[SynapseDiag] Post-inject state probe failed", probeEx);
                        }
                    }

                    tcs.TrySetResult(true);
                }
                catch (Exception ex)
                {
                    // A disposed WebView2 control can throw ObjectDisposedException or InvalidOperationException
                    // asynchronously after the task-level guard passes; treat those as debug, not errors.
                    if (IsControlDisposedException(ex))
                    {
                        Log.Debug("Skipping script execution: WebView2 control was disposed during teardown", ex);
                    }
                    else
                    {
                        Log.Error("Error executing script", ex);
                    }
                    tcs.TrySetResult(false);
                }
            }));
            return tcs.Task;
        }

        /// <summary>
        /// Returns true for the two exception types thrown when the WebView2 control is disposed
        /// mid-call, including the InvalidOperationException message pattern the runtime uses.
        /// </summary>
        private static bool IsControlDisposedException(Exception ex)
        {
            if (ex is ObjectDisposedException) { return true; }
            // The message test is a case-insensitive substring match, so any
            // InvalidOperationException whose message mentions a disposed WebView2 control counts.
            if (ex is InvalidOperationException && ex.Message.IndexOf("WebView2 control is disposed", StringComparison.OrdinalIgnoreCase) >= 0) { return true; }
            return false;
        }

        /// <summary>
        /// Detects scripts that carry the synapse bootstrap definitions.
        /// </summary>
        private static bool IsSynapseBootstrapScript(string script)
        {
            if (string.IsNullOrEmpty(script)) { return false; }
            // These are plain substring tests, so any script containing one of the four fragments
            // counts. For example, "var synapse = {};" matches "synapse = {", and ExecuteScript
            // would then skip it. Null or empty scripts never match.
            return script.Contains("synapse = {")
                || script.Contains("synapse.populate = function")
                || script.Contains("synapse.Subject = function")
                || script.Contains("synapse.writeMessage = function");
        }

        /// <summary>
        /// Unlike ExecuteScript, this skips the script queue and the dispatcher. It runs in the
        /// WebView2Task context and can therefore overtake queued scripts. Newtonsoft turns the
        /// JSON result into a CLR value: a script yielding 2 returns a long 2, and "null" returns
        /// null. A disposed adapter also returns null.
        /// </summary>
        public Task<object> EvaluateScript(string script)
        {
            return _webViewTask.Run("Evaluate Script", async () =>
            {
                if (CheckDisposed()) { return null; }

                var isBootstrap = IsSynapseBootstrapScript(script);
                Log.InfoFormat("[SynapseDiag] EvaluateScript called: len={0}, isBootstrap={1}, head='{2}'",
                    script?.Length ?? 0, isBootstrap,
                    (script ?? string.Empty).Replace("\r", " ").Replace("\n", " ").TruncateWithEllipsis(160));

                // Execute script within the context of the appropriate frame
                var result = await ExecuteInContextAsync(script).ConfigureAwait(false);
                return JsonConvert.DeserializeObject<object>(result);
            });
        }

        /// <summary>
        /// Runs the teardown through WebView2Task and blocks until it finishes. A second call finds
        /// _webView already null, so it only logs a warning. _webView is nulled last, so the script
        /// and host-object removals above can still reach the control.
        /// </summary>
        public void Dispose()
        {
            _webViewTask.Run("Disposing", () =>
            {
                if (CheckDisposed()) { return; }

                Log.Info("Disposing WebView2 JS context");

                _boundObjects.Clear();
                _objectFactories.Clear();

                // Remove document-created scripts that this adapter registered.
                foreach (var scriptId in _documentCreatedScriptIds)
                {
                    try
                    {
                        // Each removal is tried separately, so one failing id does not stop the
                        // rest from being removed.
                        _webView.RemoveScriptToExecuteOnDocumentCreated(scriptId);
                    }
                    catch (Exception ex)
                    {
                        Log.Warn("[SynapseDiag] Failed to remove document-created script id '" + scriptId + "'", ex);
                    }
                }

                if (_frame is not null)
                {
                    try
                    {
                        _frame.RemoveHostObjectFromScript(_hostObjectName);
                    }
                    catch (Exception ex)
                    {
                        Log.Warn("[SynapseDiag] Failed to remove host object '" + _hostObjectName + "' from frame", ex);
                    }
                    _frame = null;
                }
                else
                {
                    // In the top-level case the removal is not wrapped in try, so an exception
                    // here propagates out of Dispose through GetResult.
                    _webView.RemoveHostObjectFromScript(_hostObjectName);
                }

                _webView = null;
                Log.Info("Disposed WebView2 JS context");
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Every public path checks this first. It logs a warning each time the adapter is used
        /// after Dispose.
        /// </summary>
        private bool CheckDisposed()
        {
            if (_webView is null)
            {
                Log.Warn("Trying to access disposed WebView2 JS context");
                return true;
            }
            return false;
        }
    }
}
