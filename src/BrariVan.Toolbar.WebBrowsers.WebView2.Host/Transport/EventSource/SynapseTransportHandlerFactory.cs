using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Common.Logging;
using BrariVan.Synapse.WebBrowser;
using BrariVan.Synapse.WebBrowser.Internal;
using BrariVan.Synapse.WebBrowser.Transport.EventSource;
using Microsoft.Web.WebView2.Core;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Transport.EventSource
{
    public sealed class SynapseTransportHandlerFactory : IEventSourceSessionHolder, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SynapseTransportHandlerFactory));
        /// <summary>
        /// Path segments recognised after the host. Beacon and metadata stand alone, while request
        /// and response are followed by a context id.
        /// </summary>
        private const string BeaconLiteral = "beacon";
        private const string MetadataLiteral = "metadata";
        private const string RequestLiteral = "request";
        private const string ResponseLiteral = "response";
        public const string BaseUrl = "synapse.transport";
        /// <summary>
        /// Established sessions and pending builders, both keyed by browser id and then context id.
        /// A context has a builder only between its response call and its first request call.
        /// </summary>
        private readonly TwoLevelStorage<int, string, EventSourceSession> _sessionStorage;
        private readonly TwoLevelStorage<int, string, SynapseMessageBridgeBuilder> _builderStorage;
        private readonly ISynapseJsOptionsFactory _factory;
        private readonly CoreWebView2 _webView;
        private readonly int _browserId;
        /// <summary>
        /// Upper-cased copy of the response URL, lower-cased again only when quoted in error
        /// reasons.
        /// </summary>
        private readonly string _outUrl;

        /// <summary>
        /// The handler is subscribed straight away, so Dispose is what unhooks it. A null webView
        /// or factory throws before anything is registered.
        /// </summary>
        public SynapseTransportHandlerFactory(CoreWebView2 webView, int browserId, ISynapseJsOptionsFactory factory)
        {
            if (webView == null)
            {
                throw new ArgumentNullException("webView");
            }

            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            _webView = webView;
            _browserId = browserId;
            _factory = factory;
            _sessionStorage = new TwoLevelStorage<int, string, EventSourceSession>();
            _builderStorage = new TwoLevelStorage<int, string, SynapseMessageBridgeBuilder>();
            _outUrl = $"https://{BaseUrl}/{ResponseLiteral}".ToUpperInvariant();

            _webView.AddWebResourceRequestedFilter($"https://{BaseUrl}/*", CoreWebView2WebResourceContext.All);
            _webView.WebResourceRequested += OnWebResourceRequested;
        }

        /// <summary>
        /// Disposes every session of the browser and logs at info level when it had none. Pending
        /// builders for it are only dropped, not disposed.
        /// </summary>
        public void OnRemoveBrowser(int browserId)
        {
            if (!_sessionStorage.Remove(browserId, (contextId, session) =>
            {
                Log.DebugFormat("Removed event source session for browser Id: {0}, context Id: {1}.", browserId, contextId);
                session.Dispose();
            }))
            {
                Log.InfoFormat("Cannot remove event source session for browser Id: {0}.", browserId);
            }

            _builderStorage.Remove(browserId, (contextId, session) => { Log.DebugFormat("Removed event source session builder for browser Id: {0}, context Id: {1}.", browserId, contextId); });
        }

        /// <summary>
        /// The handler is unhooked first so no new request adds entries while the maps are emptied.
        /// Sessions are disposed; builders are only forgotten.
        /// </summary>
        public void Dispose()
        {
            _webView.WebResourceRequested -= OnWebResourceRequested;
            _builderStorage.Clear();
            _sessionStorage.Clear(session => session.Dispose());
        }

        private void OnWebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs args)
        {
            Uri uri;
            // Relative or malformed URIs, and URLs that ParseUrl rejects, both get a 400 with the
            // URI echoed in the reason phrase.
            if (!Uri.TryCreate(args.Request.Uri, UriKind.Absolute, out uri))
            {
                args.Response = CreateErrorResponse($"Requested resource {args.Request.Uri} is not supported.", System.Net.HttpStatusCode.BadRequest);
                return;
            }

            string contextId;
            string method;
            if (!ParseUrl(uri, out method, out contextId))
            {
                args.Response = CreateErrorResponse($"Requested resource {args.Request.Uri} is not supported.", System.Net.HttpStatusCode.BadRequest);
                return;
            }

            // ParseUrl returns only these four methods, so the default branch is a guard.
            switch (method)
            {
                case BeaconLiteral:
                    Log.DebugFormat("Browser Id: {0} requested event-source beacon.", _browserId);
                    args.Response = CreateBeaconResponse();
                    return;
                case MetadataLiteral:
                    Log.DebugFormat("Browser Id: {0} requested event-source metadata.", _browserId);
                    args.Response = CreateMetadataResponse();
                    return;
                case ResponseLiteral:
                    args.Response = ProcessResponse(_browserId, contextId);
                    return;
                case RequestLiteral:
                    args.Response = ProcessRequest(_browserId, contextId, args.Request);
                    return;
                default:
                    args.Response = CreateErrorResponse("Internal error, unknown method.", System.Net.HttpStatusCode.InternalServerError);
                    return;
            }
        }

        /// <summary>
        /// First call of the protocol for a context. Create prunes expired builders and then adds
        /// one. It returns null when a builder already waits under the same browser and context id,
        /// which becomes a 400, so only one event stream per context is pending.
        /// </summary>
        private CoreWebView2WebResourceResponse ProcessResponse(int id, string contextId)
        {
            var builder = _builderStorage.Create(id,
                contextId,
                build => build.Expired,
                () => new SynapseMessageBridgeBuilder(id, _factory));
            if (builder == null)
            {
                return CreateErrorResponse($"Bad protocol. The connection to '{_outUrl.ToLowerInvariant()}' is already established.", System.Net.HttpStatusCode.BadRequest);
            }

            Log.DebugFormat("Create event-source request Synapse handler for browser Id: {0}, context Id: {1}", id, contextId);
            // The close callback runs when the stream is disposed. It disposes the session stored
            // for this context if one has been built by then; otherwise nothing is removed.
            var outHandler = new SynapseOutHandler(() => { _sessionStorage.Remove(id, contextId, session =>
                {
                    Log.Debug("Closing underlying Synapse connection");
                    session.Dispose();
                }); });
            builder.SetOutboxTransport(outHandler);
            // The out handler itself is the response body, so the event stream is read from it
            // through Read, which blocks until messages are sent.
            return CreateResponse(outHandler, System.Net.HttpStatusCode.OK, "OK", "Content-Type: text/event-stream\r\n" + "Access-Control-Allow-Origin: *\r\n" + "Cache-Control: no-cache\r\n" + "Connection: keep-alive\r\n" + "charset: UTF-8");
        }

        private CoreWebView2WebResourceResponse ProcessRequest(int id, string contextId, CoreWebView2WebResourceRequest request)
        {
            // The body is read before any lookup, so it is consumed even when the request is then
            // rejected.
            var payload = ReadRequestBody(request);
            var eventSourceSession = _sessionStorage.Get(id, contextId);
            if (eventSourceSession != null)
            {
                return PostToInbox(eventSourceSession.Transport, payload);
            }

            // No session and no builder means /request came before /response for this context,
            // which is answered with a 400.
            var builder = _builderStorage.Get(id, contextId);
            if (builder == null)
            {
                Log.ErrorFormat("Bad protocol. Browser Id: {0} sent request before establishing connection to response.", id);
                return CreateErrorResponse($"Bad protocol. The connection to '{_outUrl.ToLowerInvariant()}' is expected first.", System.Net.HttpStatusCode.BadRequest);
            }

            Log.DebugFormat("Create event-source response Synapse handler for browser Id: {0}, context Id: {1}", id, contextId);
            // The builder is taken out before Build so a context is built from it at most once. A
            // false result means another call took it between Get and Remove, and that is raised
            // as an exception.
            if (!_builderStorage.Remove(id, contextId, _ => { }))
            {
                throw new InvalidOperationException("Failed to delete event source session builder for Id: " + id);
            }

            // The same InboxTransport serves as both the inbox transport and the message inbox.
            // The first payload is posted to it only after the session is stored.
            var inboxTransport = new InboxTransport();
            builder.SetInboxTransport(inboxTransport);
            builder.SetMessageInbox(inboxTransport);
            var sessionValue = builder.Build();
            // Add fails only when a session already exists for this browser and context, which is
            // answered with a 500.
            if (_sessionStorage.Add(id, contextId, sessionValue))
            {
                Log.DebugFormat("Added event source session for browser Id: {0}, contextId: {1}", id, contextId);
                return PostToInbox(inboxTransport, payload);
            }

            Log.Error("Failed to add event source session.");
            return CreateErrorResponse("Cannot create event source session.", System.Net.HttpStatusCode.InternalServerError);
        }

        /// <summary>
        /// SynapseInHandler sets the status and reason from the payload. The response carries no
        /// body.
        /// </summary>
        private CoreWebView2WebResourceResponse PostToInbox(IMessageInbox inbox, string payload)
        {
            var transport = new SynapseInHandler(inbox);
            System.Net.HttpStatusCode statusCode;
            string reasonPhrase;
            transport.Process(payload, out statusCode, out reasonPhrase);
            return CreateResponse(Stream.Null, statusCode, reasonPhrase, "Access-Control-Allow-Origin: *");
        }

        /// <summary>
        /// Lets a page detect the transport: a 200 with reason "Enabled" and an empty body.
        /// </summary>
        private CoreWebView2WebResourceResponse CreateBeaconResponse()
        {
            return CreateResponse(Stream.Null, System.Net.HttpStatusCode.OK, "Enabled", "Access-Control-Allow-Origin: *");
        }

        /// <summary>
        /// Options are created on each request for this browser id. The current metadata XML is
        /// returned as UTF-8 with reason "Enabled".
        /// </summary>
        private CoreWebView2WebResourceResponse CreateMetadataResponse()
        {
            var options = _factory.Create(_browserId);
            var metadataService = new SynapseJsMetadataService(options.MetadataDirectory, options.DefaultActionTimeout);
            var jsRuntimeLibraryBytes = Encoding.UTF8.GetBytes(metadataService.CurrentMetadataXml);
            return CreateResponse(new MemoryStream(jsRuntimeLibraryBytes), System.Net.HttpStatusCode.OK, "Enabled", "Access-Control-Allow-Origin: *");
        }

        private CoreWebView2WebResourceResponse CreateErrorResponse(string message, System.Net.HttpStatusCode statusCode)
        {
            return CreateResponse(Stream.Null, statusCode, message, "Access-Control-Allow-Origin: *");
        }

        private CoreWebView2WebResourceResponse CreateResponse(Stream content, System.Net.HttpStatusCode statusCode, string reasonPhrase, string headers)
        {
            return _webView.Environment.CreateWebResourceResponse(content, (int)statusCode, reasonPhrase, headers);
        }

        /// <summary>
        /// Returns null when the request has no content. Otherwise it decodes the whole content as
        /// UTF-8 and disposes the reader, which also disposes the content stream.
        /// </summary>
        private static string ReadRequestBody(CoreWebView2WebResourceRequest request)
        {
            if (request.Content == null)
            {
                return null;
            }

            using (var reader = new StreamReader(request.Content, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static bool ParseUrl(Uri uri, out string method, out string contextId)
        {
            contextId = null;
            method = null;
            if (uri.Host.ToLowerInvariant() != BaseUrl)
            {
                return false;
            }

            var segments = uri.Segments;
            if (segments.Length < 2)
            {
                return false;
            }

            method = segments[1].ToLowerInvariant();
            if (method == BeaconLiteral || method == MetadataLiteral)
            {
                return true;
            }

            // Exactly three segments are required. A deeper path such as /request/a/b is rejected,
            // and so is a bare /request/ with no context id.
            if (segments.Length != 3 || segments[0] != "/" || (method != RequestLiteral + "/" && method != ResponseLiteral + "/"))
            {
                return false;
            }

            contextId = Uri.UnescapeDataString(segments[2]);
            // Drops the trailing slash that Uri.Segments keeps on every segment but the last.
            method = method.Substring(0, method.Length - 1);
            return true;
        }

        /// <summary>
        /// Map from a first key to a map from a second key to a value. Every public member locks
        /// the outer dictionary, so calls from different threads do not interleave, and callbacks
        /// and factories run while that lock is held.
        /// </summary>
        private sealed class TwoLevelStorage<TLevelOneKey, TLevelTwoKey, T>
            where T : class
        {
            private readonly Dictionary<TLevelOneKey, Dictionary<TLevelTwoKey, T>> _map;

            public TwoLevelStorage()
            {
                _map = new Dictionary<TLevelOneKey, Dictionary<TLevelTwoKey, T>>();
            }

            /// <summary>
            /// Runs the action on every value under the first key, then drops the whole inner map.
            /// Returns false when the key is absent, in which case the action never runs.
            /// </summary>
            public bool Remove(TLevelOneKey key, Action<TLevelTwoKey, T> action)
            {
                lock (_map)
                {
                    Dictionary<TLevelTwoKey, T> dictionary;
                    if (_map.TryGetValue(key, out dictionary))
                    {
                        foreach (var pair in dictionary)
                        {
                            action(pair.Key, pair.Value);
                        }

                        _map.Remove(key);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            /// <summary>
            /// The action runs before the entry is removed. An inner map left empty is dropped too,
            /// so later calls treat the first key as absent.
            /// </summary>
            public bool Remove(TLevelOneKey key, TLevelTwoKey keyTwo, Action<T> action)
            {
                lock (_map)
                {
                    Dictionary<TLevelTwoKey, T> dictionary;
                    T value;
                    if (_map.TryGetValue(key, out dictionary) && dictionary.TryGetValue(keyTwo, out value))
                    {
                        action(value);
                        var result = dictionary.Remove(keyTwo);
                        if (dictionary.Keys.Count == 0)
                        {
                            _map.Remove(key);
                        }

                        return result;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            /// <summary>
            /// Creates the inner map on first use. Returns false and leaves the stored value
            /// untouched when the pair already exists.
            /// </summary>
            public bool Add(TLevelOneKey key, TLevelTwoKey keyTwo, T value)
            {
                lock (_map)
                {
                    Dictionary<TLevelTwoKey, T> dictionary;
                    if (!_map.TryGetValue(key, out dictionary))
                    {
                        dictionary = new Dictionary<TLevelTwoKey, T>();
                        _map.Add(key, dictionary);
                    }

                    if (dictionary.ContainsKey(keyTwo))
                    {
                        return false;
                    }

                    dictionary.Add(keyTwo, value);
                    return true;
                }
            }

            /// <summary>
            /// Returns null, the default under the class constraint, when either key is missing.
            /// </summary>
            public T Get(TLevelOneKey id, TLevelTwoKey contextId)
            {
                lock (_map)
                {
                    Dictionary<TLevelTwoKey, T> dictionary;
                    T value;
                    if (_map.TryGetValue(id, out dictionary) && dictionary.TryGetValue(contextId, out value))
                    {
                        return value;
                    }

                    return default(T);
                }
            }

            public void Clear()
            {
                lock (_map)
                {
                    _map.Clear();
                }
            }

            /// <summary>
            /// Runs the action on every value under all first keys before emptying the map.
            /// </summary>
            public void Clear(Action<T> action)
            {
                lock (_map)
                {
                    foreach (var builders in _map.Values)
                    {
                        foreach (var value in builders.Values)
                        {
                            action(value);
                        }
                    }

                    _map.Clear();
                }
            }

            /// <summary>
            /// Creates new value if it does not exist
            /// </summary>
            /// <param name="expiryCheck">Predicate to check if value is obsolete</param>
            /// <param name="factory">Value factory</param>
            /// <returns>Newly created value, or null if value already exists</returns>
            public T Create(TLevelOneKey keyOne, TLevelTwoKey keyTwo, Func<T, bool> expiryCheck, Func<T> factory)
            {
                // Before the requested pair is looked up, every entry under every first key that
                // expiryCheck reports as expired is removed. With (1,"a") expired and (2,"b")
                // live, Create(2,"c") removes (1,"a"), keeps (2,"b") and adds (2,"c"), while
                // Create(2,"b") returns null.
                lock (_map)
                {
                    // Keys and expired ids are collected before anything is removed, because a
                    // Dictionary cannot be modified while it is being enumerated.
                    var keys = _map.Keys.ToArray();
                    foreach (var key in keys)
                    {
                        var forRemove = new List<TLevelTwoKey>();
                        var builders = _map[key];
                        foreach (var id in builders.Where(value => expiryCheck(value.Value)).Select(pair => pair.Key))
                        {
                            forRemove.Add(id);
                        }

                        forRemove.ForEach(id =>
                        {
                            Log.DebugFormat("Removing expired item for Id: {0}, context Id: {1}", key, id);
                            builders.Remove(id);
                        });
                    }

                    Dictionary<TLevelTwoKey, T> levelOneDictionary;
                    if (!_map.TryGetValue(keyOne, out levelOneDictionary))
                    {
                        // The factory runs only when the pair is absent, so no value is
                        // constructed for a duplicate.
                        var value = factory();
                        levelOneDictionary = new Dictionary<TLevelTwoKey, T>();
                        levelOneDictionary.Add(keyTwo, value);
                        _map.Add(keyOne, levelOneDictionary);
                        return value;
                    }

                    if (levelOneDictionary.ContainsKey(keyTwo))
                    {
                        return null;
                    }

                    var valueTwo = factory();
                    levelOneDictionary.Add(keyTwo, valueTwo);
                    return valueTwo;
                }
            }
        }
    }
}
