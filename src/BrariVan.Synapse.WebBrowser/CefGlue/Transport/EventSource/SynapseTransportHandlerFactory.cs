/*
 * Serves requests for the synapse.transport host as CEF resource handlers and pairs them into
 * event-source sessions keyed by browser and context. Beacon and metadata URLs get standalone
 * handlers. Response and request URLs carry a context id and must arrive in that order. A response
 * creates a pending builder for the browser and gives it the outbound handler. The next request
 * for that context consumes the builder, builds and stores the session, and returns an inbound
 * handler, while later requests reuse the stored session's transport. Sessions are disposed
 * through the outbound handler's callback, on browser removal, or when the factory is disposed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Common.Logging;
using BrariVan.Toolbar.WebBrowsers.Chromium.Host.Synapse.Handler;
using BrariVan.Synapse.WebBrowser.Transport;
using BrariVan.Synapse.WebBrowser.Transport.EventSource;
using Xilium.CefGlue;

namespace BrariVan.Synapse.WebBrowser.CefGlue.Transport.EventSource
{
    public sealed class SynapseTransportHandlerFactory : CefSchemeHandlerFactory, IEventSourceSessionHolder
    {
        /// <summary>
        /// Entries from this factory are logged under SynapseOutHandler's logger name.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger<SynapseOutHandler>();

        /// <summary>
        /// Built sessions, keyed by browser id and then by context id.
        /// </summary>
        private readonly TwoLevelStorage<int, string, Synapse.WebBrowser.Transport.EventSource.EventSourceSession> _sessionStorage;
        /// <summary>
        /// Builders waiting between a response and its request, with the same keys. Create allows
        /// only one pending builder per browser at a time.
        /// </summary>
        private readonly TwoLevelStorage<int, string, SynapseMessageBridgeBuilder> _builderStorage;
        private readonly ISynapseJsOptionsFactory _factory;
        private readonly string _outUrl;

        private const string BeaconLiteral = "beacon";
        private const string MetadataLiteral = "metadata";
        private const string RequestLiteral = "request";
        private const string ResponseLiteral = "response";

        public const string BaseUrl = "synapse.transport";

        public SynapseTransportHandlerFactory(ISynapseJsOptionsFactory factory)
        {
            _factory = factory;
            _sessionStorage = new TwoLevelStorage<int, string, Synapse.WebBrowser.Transport.EventSource.EventSourceSession>();
            _builderStorage = new TwoLevelStorage<int, string, SynapseMessageBridgeBuilder>();
            _outUrl = $"https://{BaseUrl}/{ResponseLiteral}".ToUpperInvariant();
        }

        /// <summary>
        /// Disposes every session of the browser and logs at info level when it had none. Its
        /// builders are then dropped without being disposed.
        /// </summary>
        public void OnRemoveBrowser(int browserId)
        {
            if (!_sessionStorage.Remove(browserId, (contextId, session) =>
            {
                Log.Debug($"Removed event source session for browser Id: {browserId}, context Id: {contextId}.");
                session.Dispose();
            }))
            {
                Log.Info($"Cannot remove event source session for browser Id: {browserId}.");
            }

            _builderStorage.Remove(browserId, (contextId, session) =>
            {
                Log.Debug($"Removed event source session builder for browser Id: {browserId}, context Id: {contextId}.");
            });
        }

        protected override CefResourceHandler Create(CefBrowser browser, CefFrame frame, string schemeName, CefRequest request)
        {
            var uri = new Uri(request.Url);
            var id = browser.Identifier;

            // Any URL outside the four accepted shapes gets a 400 error handler.
            if (!ParseUrl(uri, out string method, out string contextId))
            {
                return new ErrorHandler($"Requested resource {request.Url} is not supported.", HttpStatusCode.BadRequest);
            }

            switch (method)
            {
                case BeaconLiteral:
                    Log.Debug($"Browser Id: {browser.Identifier} requested event-source beacon.");
                    return new BeaconHandler();
                case MetadataLiteral:
                    Log.Debug($"Browser Id: {browser.Identifier} requested event-source metadata.");
                    return new MetadataHandler(_factory.Create(browser.Identifier));
                case ResponseLiteral:
                    return ProcesResponse(id, contextId);
                case RequestLiteral:
                    return ProcessRequest(id, contextId);
                // ParseUrl returns true only for the four literals, so this branch is reached only
                // if those two places disagree.
                default:
                    return new ErrorHandler("Internal error, uknown method.", HttpStatusCode.InternalServerError);
            }
        }

        private CefResourceHandler ProcesResponse(int id, string contextId)
        {
            // Create first removes builders whose Expired is true across all browsers. It then
            // returns null if this browser still has any pending builder, even one for another
            // context, so a second response before the matching request is rejected with 400.
            var builder = _builderStorage.Create(id, contextId, build => build.Expired, () => new SynapseMessageBridgeBuilder(id, _factory));

            if (builder == null)
            {
                return new ErrorHandler($"Bad protocol. The connection to '{_outUrl.ToLowerInvariant()}' is already established.", HttpStatusCode.BadRequest);
            }

            Log.Debug($"Create event-source request Synapse hanlder for browser Id: {id}, context Id: {contextId}");
            // When the handler invokes this callback, it removes and disposes the session stored
            // for this browser and context. It does nothing if no session was stored.
            var outboxTransport = new SynapseOutHandler(() =>
            {
                _sessionStorage.Remove(id, contextId, session =>
                {
                    Log.Debug("Closing underlying Synapse connection");
                    session.Dispose();
                });
            });

            builder.SetOutboxTransport(outboxTransport);

            return outboxTransport;
        }

        private CefResourceHandler ProcessRequest(int id, string contextId)
        {
            // A repeat request for an existing session reuses that session's transport and leaves
            // builders untouched.
            var session = _sessionStorage.Get(id, contextId);

            if (session != null)
            {
                return new SynapseInHandler(session.Transport);
            }

            var builder = _builderStorage.Get(id, contextId);

            if (builder == null)
            {
                Log.Error($"Bad protocol. Browser Id: {id} send request before establishing connection to response.");
                return new ErrorHandler($"Bad protocol. The connection to '{_outUrl.ToLowerInvariant()}' is expected first.", HttpStatusCode.BadRequest);
            }

            Log.Debug($"Create event-source response Synapse hanlder for browser Id: {id}, context Id: {contextId}");

            // The builder is removed before Build so it cannot be consumed twice. Removal also
            // drops the browser's emptied inner map, which lets Create accept the next response. A
            // failed removal throws out of Create.
            if (!_builderStorage.Remove(id, contextId, _ => { }))
            {
                throw new InvalidOperationException($"Failed to delete event source session builder for Id: {id}");
            }

            var inboxTransport = new InboxTransport();

            // One InboxTransport acts as both the inbox transport and the message inbox, and the
            // handler returned below wraps it too.
            builder.SetInboxTransport(inboxTransport);
            builder.SetMessageInbox(inboxTransport);

            var esSession = builder.Build();

            // Add returns false when a session already exists for this browser and context, for
            // example one stored by a concurrent request after the Get check. In that case a 500
            // handler is returned.
            if (_sessionStorage.Add(id, contextId, esSession))
            {
                Log.Debug($"Added event source session for browser Id: {id}, contextId: {contextId}");
                return new SynapseInHandler(inboxTransport);
            }

            Log.Error($"Failed to add event source session.");
            return new ErrorHandler("Cannot create event source session.", HttpStatusCode.InternalServerError);
        }

        private static bool ParseUrl(Uri uri, out string method, out string contextId)
        {
            contextId = null;
            method = null;

            if (uri.Host.ToLowerInvariant() != BaseUrl)
            {
                return false;
            }

            var urlSegments = uri.Segments;

            if (urlSegments.Length < 2)
            {
                return false;
            }

            method = urlSegments[1].ToLowerInvariant();

            if (method == BeaconLiteral || method == MetadataLiteral)
            {
                contextId = null;
                return true;
            }

            // Exactly three segments are required. "/request/" has two segments and "/request/a/b"
            // has four, so both are rejected.
            if (urlSegments.Length != 3 || urlSegments[0] != "/" || (method != $"{RequestLiteral}/" && method != $"{ResponseLiteral}/"))
            {
                return false;
            }

            contextId = Uri.UnescapeDataString(urlSegments[2]);
            method = method.Substring(0, method.Length - 1);

            return true;
        }

        /// <summary>
        /// The disposing flag is ignored. Builders are dropped without disposal, and every stored
        /// session is disposed while the storage lock is held.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _builderStorage.Clear();
            _sessionStorage.Clear(session => session.Dispose());
        }

        /// <summary>
        /// A dictionary of dictionaries guarded by locking the outer map. Each member takes that
        /// lock, so any action passed in runs while the lock is held.
        /// </summary>
        private sealed class TwoLevelStorage<TLevelOneKey, TLevelTwoKey, T> where T : class
        {
            private readonly Dictionary<TLevelOneKey, Dictionary<TLevelTwoKey, T>> _map;

            public TwoLevelStorage()
            {
                _map = new Dictionary<TLevelOneKey, Dictionary<TLevelTwoKey, T>>();
            }

            /// <summary>
            /// Runs the action on every inner entry, then removes the outer key. Returns false when
            /// the key is absent.
            /// </summary>
            public bool Remove(TLevelOneKey key, Action<TLevelTwoKey, T> action)
            {
                lock (_map)
                {
                    if (_map.TryGetValue(key, out var innerMap))
                    {
                        foreach (var pair in innerMap)
                        {
                            action(pair.Key, pair.Value);
                        }

                        _map.Remove(key);

                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// An emptied inner map is removed so that Create treats the outer key as absent.
            /// </summary>
            public bool Remove(TLevelOneKey key, TLevelTwoKey keyTwo, Action<T> action)
            {
                lock (_map)
                {
                    if (_map.TryGetValue(key, out var innerMap) && innerMap.TryGetValue(keyTwo, out var value))
                    {
                        action(value);

                        var success = innerMap.Remove(keyTwo);

                        if (innerMap.Keys.Count == 0)
                        {
                            _map.Remove(key);
                        }

                        return success;
                    }

                    return false;
                }
            }

            public bool Add(TLevelOneKey key, TLevelTwoKey keyTwo, T value)
            {
                lock (_map)
                {
                    if (!_map.TryGetValue(key, out var innerMap))
                    {
                        innerMap = new Dictionary<TLevelTwoKey, T>();
                        _map.Add(key, innerMap);
                    }

                    // An existing entry is kept. The method returns false instead of replacing it.
                    if (innerMap.ContainsKey(keyTwo))
                    {
                        return false;
                    }

                    innerMap.Add(keyTwo, value);

                    return true;
                }
            }

            /// <summary>
            /// Returns null, the default for the class-constrained T, when either key is missing.
            /// </summary>
            public T Get(TLevelOneKey id, TLevelTwoKey contextId)
            {
                lock (_map)
                {
                    if (_map.TryGetValue(id, out var innerMap) && innerMap.TryGetValue(contextId, out var value))
                    {
                        return value;
                    }
                    else
                    {
                        return default(T);
                    }
                }
            }

            /// <summary>
            /// Drops all entries without running anything on them.
            /// </summary>
            public void Clear()
            {
                lock (_map)
                {
                    _map.Clear();
                }
            }

            public void Clear(Action<T> action)
            {
                lock (_map)
                {
                    foreach (var innerMap in _map.Values)
                    {
                        foreach (var value in innerMap.Values)
                        {
                            action(value);
                        }
                    }

                    _map.Clear();
                }
            }

            /// <summary>
            /// Drops expired items under every outer key, then creates a value only when keyOne has
            /// no entry at all. If keyOne is present for any inner key, including keyTwo, it
            /// returns null. Inner maps emptied by expiry are removed and no longer count as present.
            /// </summary>
            public T Create(TLevelOneKey keyOne, TLevelTwoKey keyTwo, Func<T, bool> expiryCheck, Func<T> factory)
            {
                lock (_map)
                {
                    // The keys are copied with ToList because outer entries are removed inside the
                    // loop. Expired inner keys are collected before removal because a dictionary
                    // cannot be changed while it is being enumerated.
                    foreach (var key in _map.Keys.ToList())
                    {
                        var expiredItems = new List<TLevelTwoKey>();

                        var builders = _map[key];

                        foreach (var id in builders.Where(value => expiryCheck(value.Value)).Select(pair => pair.Key))
                        {
                            expiredItems.Add(id);
                        }

                        expiredItems.ForEach(id =>
                        {
                            Log.DebugFormat("Removing expired item for Id: {0}, context Id: {1}", key, id);
                            builders.Remove(id);
                        });

                        if (builders.Count == 0)
                        {
                            _map.Remove(key);
                        }
                    }

                    if (!_map.TryGetValue(keyOne, out var value))
                    {
                        // The factory runs under the lock, so it never runs at the same time as
                        // another storage operation.
                        var builder = factory();

                        value = new Dictionary<TLevelTwoKey, T>
                        {
                            [keyTwo] = builder
                        };

                        _map.Add(keyOne, value);

                        return builder;
                    }

                    return default(T);
                }
            }
        }
    }
}
