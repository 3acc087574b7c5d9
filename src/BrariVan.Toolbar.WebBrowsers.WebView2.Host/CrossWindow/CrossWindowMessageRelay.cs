using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Common.Logging;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.CrossWindow
{
    /// <summary>
    /// Host-side relay for browser-to-browser postMessage between an opener tab and the
    /// popups it creates through window.open. Each opener/popup route is identified by a cid;
    /// only the opener that registered a cid may post to or close it. Messages for a popup
    /// that is not bound yet, or for a browser that is not ready yet, are queued and flushed later.
    /// </summary>
    internal sealed class CrossWindowMessageRelay
    {
        /// <summary>
        /// Single process-wide relay, so every browser registered here shares one set of routes
        /// keyed by browser id.
        /// </summary>
        public static readonly CrossWindowMessageRelay Instance = new CrossWindowMessageRelay();

        private static readonly ILog Log = LogManager.GetLogger<CrossWindowMessageRelay>();

        /// <summary>
        /// A pending route older than this is discarded the next time the opener registers or a
        /// child tries to bind.
        /// </summary>
        internal static readonly TimeSpan PendingChildTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Guards every dictionary below and the cid counter; the browser map is concurrent and is
        /// read outside this lock.
        /// </summary>
        private readonly object _gate = new object();
        private readonly ConcurrentDictionary<int, WebView2Browser> _browsers =
            new ConcurrentDictionary<int, WebView2Browser>();
        /// <summary>
        /// These two maps are kept as exact inverses: a cid has at most one child and a child at
        /// most one cid.
        /// </summary>
        private readonly Dictionary<string, int> _cidToChild = new Dictionary<string, int>();
        private readonly Dictionary<int, string> _childToCid = new Dictionary<int, string>();
        private readonly Dictionary<string, int> _cidToOpener = new Dictionary<string, int>();
        /// <summary>
        /// Oldest registration first, so pruning can stop at the first entry that is still fresh.
        /// </summary>
        private readonly Dictionary<int, LinkedList<PendingChild>> _pendingByOpener =
            new Dictionary<int, LinkedList<PendingChild>>();
        private readonly Dictionary<string, Queue<PendingMessage>> _pendingByCid =
            new Dictionary<string, Queue<PendingMessage>>();
        /// <summary>
        /// Once a browser has a list here, new deliveries to it are appended rather than sent,
        /// which keeps them in order behind older deferred ones.
        /// </summary>
        private readonly Dictionary<int, List<Action>> _deferredByBrowser =
            new Dictionary<int, List<Action>>();
        /// <summary>
        /// When the list is full the oldest action is dropped, so a browser that never becomes
        /// ready holds at most this many.
        /// </summary>
        private const int MaxDeferredPerBrowser = 1000;
        private Func<int, WebView2Browser> _lookup;
        private int _cidCounter;

        private CrossWindowMessageRelay() { }

        /// <summary>
        /// How the relay resolves an id to a WebView2Browser (delivery target or close target)
        /// when the browser was not registered explicitly.
        /// </summary>
        public void Configure(Func<int, WebView2Browser> lookup)
        {
            _lookup = lookup;
        }

        /// <summary>
        /// Explicit registration; takes precedence over the lookup passed to <see cref="Configure"/>.
        /// </summary>
        public void RegisterBrowser(int id, WebView2Browser browser)
        {
            _browsers[id] = browser;
        }

        private WebView2Browser Resolve(int id)
        {
            // A null entry in the map falls through to the lookup instead of hiding it.
            if (_browsers.TryGetValue(id, out var registered) && registered != null)
                return registered;
            return _lookup?.Invoke(id);
        }

        /// <summary>
        /// window.open flow: the opener made a CrossWindow window.open; the popup child
        /// has not loaded yet. Records a cid-tagged route keyed by the requested URL and
        /// window name and returns the cid.
        /// </summary>
        public string RegisterPendingChild(int openerId, string url, string name)
        {
            lock (_gate)
            {
                // The counter keeps cids from one opener in a readable order, and the GUID keeps
                // them unguessable and unique across instances.
                var cid = "tbngxw-" + openerId + "-" + (++_cidCounter) + "-" + Guid.NewGuid().ToString("N");
                _cidToOpener[cid] = openerId;
                if (!_pendingByOpener.TryGetValue(openerId, out var list))
                {
                    list = new LinkedList<PendingChild>();
                    _pendingByOpener[openerId] = list;
                }
                // Pruning only the opener's own list; lists of other openers are pruned when they
                // next register or bind.
                PruneStalePending(list, DateTime.UtcNow);
                // Normalized at registration so the comparison in BindPendingChild is a plain
                // ordinal match.
                list.AddLast(new PendingChild(cid, NormalizeUrl(url), NormalizeName(name), DateTime.UtcNow));
                Log.Info($"RegisterPendingChild opener={openerId} url='{url}' name='{name}' cid={cid}");
                return cid;
            }
        }

        /// <summary>
        /// Called when the child popup browser is created. Binds the child to the pending
        /// route whose recorded URL and window name both match the child's request URL and
        /// request window name. On a successful bind, messages the opener posted before the
        /// child existed are flushed.
        /// Returns the cid, or null when no pending route matched.
        /// </summary>
        public string BindPendingChild(int? openerId, int childId, string requestUrl, string requestName)
        {
            // A popup without a known opener cannot belong to any route.
            if (openerId == null)
                return null;
            var normalizedRequestUrl = NormalizeUrl(requestUrl);
            var normalizedRequestName = NormalizeName(requestName);
            string cid = null;
            Queue<PendingMessage> flush = null;
            lock (_gate)
            {
                LinkedList<PendingChild> list = null;
                if (_pendingByOpener.TryGetValue(openerId.Value, out var pendingList))
                {
                    PruneStalePending(pendingList, DateTime.UtcNow);
                    list = pendingList;
                }
                LinkedListNode<PendingChild> matched = null;
                if (list != null)
                {
                    // The first match wins, so two pending opens with the same URL and name bind
                    // in registration order.
                    for (var node = list.First; node != null; node = node.Next)
                    {
                        if (string.Equals(node.Value.Url, normalizedRequestUrl, StringComparison.Ordinal)
                            && string.Equals(node.Value.Name, normalizedRequestName, StringComparison.Ordinal))
                        {
                            matched = node;
                            break;
                        }
                    }

                    if (matched == null && list.Count > 0)
                        Log.Warn($"BindPendingChild opener={openerId}: no URL/name match for '{requestUrl}' (name='{requestName}') among {list.Count} pending registration(s); popup left unbound");
                    else if (matched == null)
                        Log.Info($"BindPendingChild opener={openerId}: no pending registrations for '{requestUrl}' (name='{requestName}'); popup left unbound");
                    else
                        Log.Debug($"BindPendingChild opener={openerId}: matched '{requestUrl}' (name='{requestName}') to cid={matched.Value.Cid} among {list.Count} pending registration(s)");
                }

                if (matched != null)
                {
                    cid = matched.Value.Cid;
                    // Removed so a second popup with the same URL and name binds to the next
                    // registration.
                    list.Remove(matched);
                    _cidToChild[cid] = childId;
                    _childToCid[childId] = cid;
                    if (_pendingByCid.TryGetValue(cid, out var queued))
                    {
                        _pendingByCid.Remove(cid);
                        flush = queued;
                    }
                }
            }
            // Flushing happens outside the lock because Deliver takes the lock itself and may call
            // into the browser.
            if (cid != null)
            {
                Log.Info($"BindPendingChild opener={openerId} child={childId} cid={cid}");
                if (flush != null)
                {
                    foreach (var msg in flush)
                        Deliver(childId, "fromOpener", cid, msg.DataJson, msg.Origin, msg.TargetOrigin);
                }
            }
            return cid;
        }

        public string GetChildCidForBrowser(int childId)
        {
            lock (_gate)
            {
                return _childToCid.TryGetValue(childId, out var cid) ? cid : null;
            }
        }

        /// <summary>
        /// Drops a pending route that was never bound to a child.
        /// Only removes the cid when it belongs to the given opener and is still unbound;
        /// a cid already bound to a child is left alone.
        /// </summary>
        public void CancelPendingChild(int openerId, string cid)
        {
            if (string.IsNullOrEmpty(cid))
                return;
            lock (_gate)
            {
                if (!_cidToOpener.TryGetValue(cid, out var owner) || owner != openerId)
                    return;
                // A bound cid is closed through CloseChild or RemoveBrowser, never cancelled here.
                if (_cidToChild.ContainsKey(cid))
                    return;

                if (_pendingByOpener.TryGetValue(openerId, out var list))
                {
                    for (var node = list.First; node != null; node = node.Next)
                    {
                        if (node.Value.Cid == cid)
                        {
                            list.Remove(node);
                            break;
                        }
                    }
                }
                _cidToOpener.Remove(cid);
                // Messages queued for the never-bound popup are discarded with the route.
                _pendingByCid.Remove(cid);
            }
            Log.Info($"CancelPendingChild opener={openerId} cid={cid}");
        }

        /// <summary>
        /// window.close() from the opener script: closes the popup child bound to the cid;
        /// a cid that is not bound yet only has its pending route dropped.
        /// Ownership is enforced: only the opener that registered the cid may close it.
        /// </summary>
        public void CloseChild(int openerId, string cid)
        {
            int childId;
            lock (_gate)
            {
                if (string.IsNullOrEmpty(cid) || !_cidToOpener.TryGetValue(cid, out var owner) || owner != openerId)
                {
                    Log.Warn($"CloseChild: opener {openerId} does not own cid={cid}");
                    return;
                }
                // -1 marks an unbound cid; real browser ids are assumed to be non-negative.
                if (!_cidToChild.TryGetValue(cid, out childId))
                    childId = -1;
            }
            if (childId < 0)
            {
                // popup not bound yet; drop the pending route
                CancelPendingChild(openerId, cid);
                return;
            }
            Log.Info($"CloseChild opener={openerId} child={childId} cid={cid}");
            var target = Resolve(childId);
            target?.CloseApp();
        }

        /// <summary>Opener-side proxy postMessage: routed to the named popup child.</summary>
        public void PostToChild(int openerId, string cid, string dataJson, string origin, string targetOrigin)
        {
            int childId;
            lock (_gate)
            {
                // Ownership check: only the opener that registered this cid may post to it.
                if (string.IsNullOrEmpty(cid) || !_cidToOpener.TryGetValue(cid, out var owner) || owner != openerId)
                {
                    Log.Warn($"PostToChild: opener {openerId} does not own cid={cid}; dropped");
                    return;
                }
                // Queued messages for an unbound cid have no size limit and no timeout of their
                // own; they go away on cancel, on opener removal or when bound.
                if (!_cidToChild.TryGetValue(cid, out childId))
                {
                    // child not loaded yet - flush on bind
                    if (!_pendingByCid.TryGetValue(cid, out var queued))
                    {
                        queued = new Queue<PendingMessage>();
                        _pendingByCid[cid] = queued;
                    }
                    queued.Enqueue(new PendingMessage(dataJson, origin, targetOrigin));
                    Log.Info($"PostToChild cid={cid} queued (child not bound yet)");
                    return;
                }
            }
            Deliver(childId, "fromOpener", cid, dataJson, origin, targetOrigin);
        }

        /// <summary>Child-side proxy postMessage: routed to the holding opener.</summary>
        public void PostToOpener(int childId, string dataJson, string origin, string targetOrigin)
        {
            int openerId;
            string cid;
            lock (_gate)
            {
                if (!_childToCid.TryGetValue(childId, out cid)
                    || !_cidToOpener.TryGetValue(cid, out openerId))
                {
                    Log.Warn($"PostToOpener: no opener mapping for child {childId}");
                    return;
                }
            }
            Deliver(openerId, "fromChild", cid, dataJson, origin, targetOrigin);
        }

        /// <summary>
        /// Called when the browser's cross-window bridge is ready: flushes everything
        /// deferred for it.
        /// </summary>
        public void NotifyReady(int browserId)
        {
            // Each pass swaps in an empty list under the lock and runs the old one outside it, so
            // actions are never run while the lock is held.
            while (true)
            {
                List<Action> deferred;
                lock (_gate)
                {
                    if (!_deferredByBrowser.TryGetValue(browserId, out deferred) || deferred.Count == 0)
                    {
                        // Removing the entry ends deferral, so later Deliver calls for this
                        // browser go straight through.
                        _deferredByBrowser.Remove(browserId);
                        break;
                    }
                    // An empty list is left in place instead of removing the entry, so deliveries
                    // arriving mid-flush still queue behind the batch being run.
                    _deferredByBrowser[browserId] = new List<Action>();
                }
                foreach (var action in deferred)
                {
                    try { action(); }
                    catch (Exception ex) { Log.Error($"CrossWindow deferred delivery to {browserId} failed", ex); }
                }
                // Keep draining until the queue is observed empty under the lock, in case
                // more messages were deferred while flushing.
            }
        }

        /// <summary>
        /// Drops every route in which the browser is the child or the opener, then tells the
        /// surviving peers that the channel has closed.
        /// </summary>
        public void RemoveBrowser(int browserId)
        {
            var openerPeersToClose = new List<KeyValuePair<int, string>>(); // openers to notify
            var childPeersToClose = new List<KeyValuePair<int, string>>();  // children to notify
            lock (_gate)
            {
                // A browser can be both a child of one opener and an opener of its own popups, so
                // both branches run.
                if (_childToCid.TryGetValue(browserId, out var cid))
                {
                    // browser is a child popup -> tell its opener it closed
                    if (_cidToOpener.TryGetValue(cid, out var openerId))
                        openerPeersToClose.Add(new KeyValuePair<int, string>(openerId, cid));
                    _childToCid.Remove(browserId);
                    _cidToChild.Remove(cid);
                    _cidToOpener.Remove(cid);
                    _pendingByCid.Remove(cid);
                }

                // browser is an opener -> drop every route it owns and tell its bound
                // children it closed.
                var ownedCids = new List<string>();
                // Collected first because entries cannot be removed from a Dictionary while it is
                // being enumerated.
                foreach (var pair in _cidToOpener)
                {
                    if (pair.Value == browserId) ownedCids.Add(pair.Key);
                }
                foreach (var ownedCid in ownedCids)
                {
                    if (_cidToChild.TryGetValue(ownedCid, out var childId))
                    {
                        childPeersToClose.Add(new KeyValuePair<int, string>(childId, ownedCid));
                        _cidToChild.Remove(ownedCid);
                        _childToCid.Remove(childId);
                    }
                    _cidToOpener.Remove(ownedCid);
                    _pendingByCid.Remove(ownedCid);
                }
                // Unbound registrations of this opener go away without any notification, since no
                // child exists yet.
                _pendingByOpener.Remove(browserId);
                _deferredByBrowser.Remove(browserId);
            }
            // Removed after the route cleanup so that peer notification below can no longer
            // resolve this browser.
            _browsers.TryRemove(browserId, out _);

            // notify outside the lock
            foreach (var pair in openerPeersToClose)
                NotifyPeerClosed(pair.Key, "fromChild", pair.Value);
            foreach (var pair in childPeersToClose)
                NotifyPeerClosed(pair.Key, "fromOpener", pair.Value);
        }

        /// <summary>
        /// Tells a peer that the other side of a CrossWindow communication channel is gone.
        /// Delivered directly rather than via Deliver: a peer that is not ready is not notified.
        /// </summary>
        private void NotifyPeerClosed(int targetBrowserId, string from, string cid)
        {
            try
            {
                var target = Resolve(targetBrowserId);
                if (target != null && target.IsCrossWindowReady)
                    target.NotifyCrossWindowPeerClosed(from, cid);
            }
            catch (Exception ex)
            {
                Log.Error($"CrossWindow peer-closed notification to {targetBrowserId} failed", ex);
            }
        }

        /// <summary>
        /// Assumes the list is ordered by registration time; an entry that is still fresh stops the
        /// scan even if a later one is stale.
        /// </summary>
        private static void PruneStalePending(LinkedList<PendingChild> list, DateTime nowUtc)
        {
            while (list.First != null
                   && (nowUtc - list.First.Value.RegisteredUtc) > PendingChildTimeout)
            {
                Log.Info($"Discarding stale pending child cid={list.First.Value.Cid}");
                list.RemoveFirst();
            }
        }

        private void Deliver(int targetBrowserId, string from, string cid, string dataJson, string origin, string targetOrigin)
        {
            // Resolved before taking the lock so the lookup delegate never runs under the relay
            // lock.
            var target = Resolve(targetBrowserId);
            bool deliverNow = false;
            lock (_gate)
            {
                var isReady = target != null && target.IsCrossWindowReady;
                _deferredByBrowser.TryGetValue(targetBrowserId, out var deferredForTarget);
                // Queued even when the target is ready if older deferred messages exist, so a
                // direct send cannot overtake them.
                var mustQueue = !isReady || deferredForTarget != null;
                if (!mustQueue)
                {
                    deliverNow = true;
                }
                else
                {
                    if (deferredForTarget == null)
                    {
                        deferredForTarget = new List<Action>();
                        _deferredByBrowser[targetBrowserId] = deferredForTarget;
                    }
                    if (deferredForTarget.Count >= MaxDeferredPerBrowser)
                    {
                        Log.Warn($"Deliver to {targetBrowserId}: deferred queue full ({MaxDeferredPerBrowser}), dropping oldest");
                        // RemoveAt(0) shifts the whole list, costing up to 1000 moves for each
                        // message dropped.
                        deferredForTarget.RemoveAt(0);
                    }
                    // Deferred delivery re-resolves the target when it runs.
                    deferredForTarget.Add(() =>
                    {
                        var fresh = Resolve(targetBrowserId);
                        fresh?.DeliverCrossWindowMessage(from, cid, dataJson, origin, targetOrigin);
                    });
                }
            }
            if (deliverNow)
            {
                // Sent outside the lock; the target was checked as ready under the lock but is
                // called after it is released.
                target.DeliverCrossWindowMessage(from, cid, dataJson, origin, targetOrigin);
                return;
            }
            Log.Info($"Deliver to {targetBrowserId} ({from}) deferred until browser ready (browserNull={target == null}, ready={target?.IsCrossWindowReady})");
        }

        /// <summary>Normalizes a URL so registration and the popup's actual navigation URL match.</summary>
        private static string NormalizeUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return string.Empty;
            return Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.AbsoluteUri : url;
        }

        /// <summary>`_blank` and unnamed windows both normalize to an empty name.</summary>
        private static string NormalizeName(string name)
        {
            // The comparison is case-insensitive, so "_BLANK" is also treated as unnamed.
            if (string.IsNullOrEmpty(name)
                || string.Equals(name, "_blank", StringComparison.OrdinalIgnoreCase))
                return string.Empty;
            return name;
        }

        private readonly struct PendingMessage
        {
            public PendingMessage(string dataJson, string origin, string targetOrigin)
            {
                DataJson = dataJson;
                Origin = origin;
                TargetOrigin = targetOrigin;
            }

            public string DataJson { get; }
            public string Origin { get; }
            public string TargetOrigin { get; }
        }

        private readonly struct PendingChild
        {
            public PendingChild(string cid, string url, string name, DateTime registeredUtc)
            {
                Cid = cid;
                Url = url;
                Name = name;
                RegisteredUtc = registeredUtc;
            }

            public string Cid { get; }
            public string Url { get; }
            public string Name { get; }
            public DateTime RegisteredUtc { get; }
        }
    }
}
