/*
 * Tracks the broker's live application connections and lets callers look them up, wait for them or
 * react to them. Each messaging connection gets a Record in _connections holding its application
 * connection and an authenticated flag. Each application also has a list in _instances, in the
 * order the connections were added. Add stores a connection unauthenticated. SetAuthenticated
 * flips the flag, starts heartbeat watching and publishes the connection on _subject, which
 * Subscribe and ListenToConnections observe. Remove and Dispose undo this, and every other public
 * member first locks _syncRoot and throws once the model is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Common.Logging;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Environment.Environment;
using BrariVan.Synapse.Environment.Environment.Events;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Exception;
using BrariVan.Synapse.Messaging.Server.Protocol;
using BrariVan.Synapse.Messaging.Server.Protocol.V1;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.References;
using BrariVan.Common.Threading;
using BrariVan.Synapse.Threading;
using BrariVan.Synapse.Transport;

namespace BrariVan.Synapse.Messaging.Server.Model
{
    internal sealed class ConnectivityModel : IConnectivityModel, IDisposable
    {
        private static readonly ILog Logger = LogManager.GetLogger<ConnectivityModel>();
        /// <summary>
        /// Called synchronously while _syncRoot is held, once per connection added and once per
        /// connection removed; a throwing listener is logged and the rest still run.
        /// </summary>
        private readonly IEventListener[] _eventListeners;
        private readonly IHeartbeatController _heartbeatController;
        private readonly IIdentityProvider _identityProvider;

        /// <summary>
        /// Primary index, keyed by transport-level connection. The Record value pairs the
        /// application connection with its authenticated flag, and Add rejects a second entry for
        /// the same key.
        /// </summary>
        private readonly Dictionary<IMessagingConnection, Record> _connections =
            new Dictionary<IMessagingConnection, Record>();

        /// <summary>
        /// Secondary index by application. Each list keeps insertion order, which decides which
        /// connection a default-reference lookup returns. Remove only unlinks entries, so a list
        /// can remain here empty.
        /// </summary>
        private readonly Dictionary<IApplicationReference, LinkedList<IApplicationConnection>> _instances =
            new Dictionary<IApplicationReference, LinkedList<IApplicationConnection>>();

        /// <summary>
        /// Only SetAuthenticated pushes into this subject, so live observers see a connection at
        /// the moment it becomes authenticated, not when it is added.
        /// </summary>
        private readonly Subject<IApplicationConnection> _subject = new Subject<IApplicationConnection>();
        private readonly object _syncRoot = new object();
        private bool _disposed;
        /// <summary>
        /// Shared counter for every application. It is only changed through Interlocked.Increment,
        /// so the first generated instance number is 1.
        /// </summary>
        private int _lastInstance;

        public ConnectivityModel(IIdentityProvider identityProvider, IHeartbeatController heartbeatController,
            params IEventListener[] eventListeners)
        {
            _identityProvider = identityProvider;
            _heartbeatController = heartbeatController;
            _eventListeners = eventListeners;
        }


        public int Count
        {
            get
            {
                // Add and Remove read Count while they already hold _syncRoot; a C# lock is
                // re-entrant for the same thread, so those calls do not deadlock.
                lock (_syncRoot)
                {
                    GuardDisposed();
                    return _connections.Count;
                }
            }
        }

        /// <summary>
        /// Completes the observer with one matching connection, either at once from _instances or
        /// later from the first matching authenticated connection published on _subject. In the
        /// immediate case nothing is left to unsubscribe, so Disposable.Empty is returned.
        /// </summary>
        public IDisposable Subscribe(RunningApplicationReference reference, IObserver<IApplicationConnection> observer)
        {
            Logger.InfoFormat("Waiting for connection {0}", reference);

            lock (_syncRoot)
            {
                GuardDisposed();

                LinkedList<IApplicationConnection> applicationConnections;
                if (_instances.TryGetValue(reference.ApplicationReference, out applicationConnections))
                {
                    // A connection matches when its application equals the requested one, its
                    // instance id is empty or equal to the requested id, and its broker is this
                    // broker. For example, a stored id of "" matches a request for any id, while
                    // "a" matches only "a".
                    IApplicationConnection[] connection =
                        applicationConnections
                            .Where(
                                x =>
                                    Equals(x.ApplicationInstance.Application, reference.ApplicationReference) &&
                                    (string.IsNullOrEmpty(x.ApplicationInstanceId) ||
                                     Equals(x.ApplicationInstanceId, reference.InstanceId)) &&
                                    IsLocal(x.ApplicationInstance)).ToArray();
                    // This path takes the first stored match whether or not its Record is
                    // authenticated yet, and emits and completes while _syncRoot is still held.
                    if (connection.Length != 0)
                    {
                        IApplicationConnection applicationConnection = connection.First();
                        Logger.InfoFormat("{0} is already connected: {1}", reference, applicationConnection);
                        observer.OnNext(applicationConnection);
                        observer.OnCompleted();
                        return Disposable.Empty;
                    }
                }

                Logger.DebugFormat("{0} is not connected yet. Waiting...", reference);
                // The wrapper applies the application and instance-id test itself to each value
                // published on the subject, and it finishes the caller's observer after the first
                // hit.
                InstanceObserver instanceObserver = new InstanceObserver(reference, observer);
                return _subject.Subscribe(instanceObserver);
            }
        }

        /// <summary>
        /// Yields every connection already in the application's list, authenticated or not,
        /// followed by live authenticated connections of that application. If no list exists yet,
        /// only the live stream is returned.
        /// </summary>
        public IObservable<IApplicationConnection> ListenToConnections(IApplicationReference reference)
        {
            lock (_syncRoot)
            {
                GuardDisposed();

                IObservable<IApplicationConnection> applicationConnectionObservable =
                    _subject.Where(x => x.ApplicationInstance.Application.Equals(reference));

                LinkedList<IApplicationConnection> applicationConnections;
                if (!_instances.TryGetValue(reference, out applicationConnections))
                {
                    return applicationConnectionObservable;
                }

                // The replay uses a snapshot of the LinkedList taken under the lock.
                return applicationConnections.ToArray().ToObservable().Concat(applicationConnectionObservable);
            }
        }

        /// <summary>
        /// Record derives from Tuple and cannot change, so the flag is set by storing a new Record
        /// for the same key. An unknown connection is only logged.
        /// </summary>
        public void SetAuthenticated(IMessagingConnection connection)
        {
            Record record;
            lock (_syncRoot)
            {
                GuardDisposed();

                if (_connections.TryGetValue(connection, out record))
                {
                    record = new Record(record.Item1, true);
                    _connections[connection] = record;
                }
                else
                {
                    Logger.ErrorFormat("Cannot change status to authenticated for {0}", connection);
                    return;
                }
            }

            // Heartbeat watching starts and the subject is signalled after the lock is released,
            // so subscriber callbacks run without _syncRoot held. The watch starts before
            // subscribers are told.
            _heartbeatController.StartWatch(connection);

            IApplicationConnection applicationConnection = record.Item1;
            Logger.DebugFormat("Status authenticated for {0}", applicationConnection);
            _subject.OnNext(applicationConnection);
        }

        public void Add(IMessagingConnection connection, IApplicationReference reference,
            string applicationInstanceId, IClientSettings settings)
        {
            // The number is unique across the whole model. For example, after two earlier Adds the
            // third connection, of any application, gets instance 3 and a reference carrying this
            // broker's id and machine name.
            int instance = Interlocked.Increment(ref _lastInstance);
            ApplicationInstanceReference applicationReference =
                new ApplicationInstanceReference(reference, instance,
                    new BrokerReference(_identityProvider.Id, _identityProvider.MachineName));
            Add(connection, applicationReference, applicationInstanceId, settings);
        }

        public void Add(IMessagingConnection connection, IApplicationInstanceReference applicationInstance,
            string applicationInstanceId, IClientSettings settings)
        {
            lock (_syncRoot)
            {
                GuardDisposed();

                ApplicationConnection applicationConnection =
                    new ApplicationConnection(connection, applicationInstance, applicationInstanceId, settings);
                // A duplicate messaging connection throws before _instances is touched, so a
                // failed Add leaves both indexes unchanged.
                if (!_connections.ContainsKey(connection))
                {
                    Record record = new Record(applicationConnection);
                    _connections.Add(connection, record);

                    Logger.DebugFormat("Added connection {0}, local={1}", applicationInstance,
                        IsLocal(applicationInstance));

                    // Listeners are told about the new connection before it is linked into
                    // _instances.
                    foreach (IEventListener eventListener in _eventListeners)
                    {
                        try
                        {
                            eventListener.AppConnected(new AppConnectedEventArgs(applicationConnection.ApplicationInstance,
                                applicationConnection.ApplicationInstanceId));
                        }
                        catch (System.Exception e)
                        {
                            Logger.ErrorFormat("Exception while notifying event listener", e);
                        }
                    }
                }
                else
                {
                    throw new ServerModelException(string.Format("{0} is not unique", connection));
                }

                LinkedList<IApplicationConnection> collection;
                if (!_instances.TryGetValue(applicationInstance.Application, out collection))
                {
                    collection = new LinkedList<IApplicationConnection>();
                    _instances.Add(applicationInstance.Application, collection);
                }

                // Appending keeps arrival order, which GetAuthenticatedApplicationConnection
                // relies on when a default reference matches several instances.
                collection.AddLast(applicationConnection);

                Logger.InfoFormat(
                    "Application connected: {0}, appInstanceId={1}, connection={2}. Total connection count={3}.",
                    applicationInstance, applicationInstanceId, connection, Count);
            }
        }

        public IApplicationConnection Resolve(IMessagingConnection connection)
        {
            lock (_syncRoot)
            {
                GuardDisposed();

                Record record;
                // An unknown connection yields null and a warning rather than an exception.
                if (!_connections.TryGetValue(connection, out record))
                {
                    Logger.WarnFormat("Cannot resolve {0} connection. Not found.", connection);
                    return null;
                }

                return record.Item1;
            }
        }

        public void Remove(IApplicationConnection connection)
        {
            lock (_syncRoot)
            {
                GuardDisposed();

                Record records;
                IMessagingConnection messagingConnection = connection.Connection;
                // Heartbeat watching is stopped first, even when the connection turns out not to
                // be stored.
                _heartbeatController.StopWatch(messagingConnection);

                // The key alone is not enough: the stored application connection must also equal
                // the one passed in, otherwise nothing is removed and no listener is told.
                if (_connections.TryGetValue(messagingConnection, out records) &&
                    records.Item1.Equals(connection))
                {
                    _connections.Remove(messagingConnection);

                    LinkedList<IApplicationConnection> applicationConnections;
                    if (_instances.TryGetValue(connection.ApplicationInstance.Application,
                        out applicationConnections))
                    {
                        // The application's list stays in _instances even when this empties it.
                        applicationConnections.Remove(connection);
                    }

                    Logger.DebugFormat("Removed connection {0}. Total connections count: {1}.",
                        connection.ApplicationInstance, Count);


                    foreach (IEventListener eventListener in _eventListeners)
                    {
                        try
                        {
                            eventListener.AppDisconnected(new AppDisconnectedEventArgs(connection.ApplicationInstance,
                                connection.ApplicationInstanceId));
                        }
                        catch (System.Exception e)
                        {
                            Logger.ErrorFormat("Exception while notifying event listener", e);
                        }
                    }
                }
                else
                {
                    Logger.DebugFormat("Did not remove {0} connection, as it wasn't found", connection);
                }
            }
        }

        /// <summary>
        /// Yields the connections whose application no longer has a service in the given metadata.
        /// The query is evaluated under the lock and the result is a snapshot.
        /// </summary>
        public IEnumerable<IApplicationConnection> Invalidate(IMetadataDictionary dictionary)
        {
            lock (_syncRoot)
            {
                GuardDisposed();

                Logger.Debug("Invalidating connections...");
                // Checks every stored connection, authenticated or not, and returns those whose
                // application has no service in the dictionary, without removing them from the
                // model.
                return _connections.Values
                    .Select(applicationConnection => new {applicationConnection, connection = applicationConnection.Item1})
                    .Select(e => new {e, service = dictionary.GetService(e.connection.ApplicationInstance.Application)})
                    .Where(e => e.service == null)
                    .Select(e => e.e.connection)
                    .ToList();
            }
        }

        /// <summary>
        /// The result is a snapshot of the list taken under the lock. It is empty
        /// for an unknown application.
        /// </summary>
        public IEnumerable<IApplicationInstanceReference> GetInstances(IApplicationReference reference)
        {
            lock (_syncRoot)
            {
                GuardDisposed();

                LinkedList<IApplicationConnection> applicationConnections;
                if (_instances.TryGetValue(reference, out applicationConnections))
                {
                    // Includes instances that are not yet authenticated, in connection order.
                    return applicationConnections.Select(connection => connection.ApplicationInstance).ToList();
                }

                return Enumerable.Empty<IApplicationInstanceReference>();
            }
        }

        /// <summary>
        /// Finds the single connection matching the reference through IsMatch and returns it only
        /// if its Record is authenticated; an unauthenticated match returns null without a warning.
        /// </summary>
        public IApplicationConnection GetAuthenticatedApplicationConnection(
            IApplicationInstanceReference reference)
        {
            lock (_syncRoot)
            {
                GuardDisposed();

                Logger.DebugFormat("Trying to find authenticated connection {0}", reference);

                LinkedList<IApplicationConnection> applicationConnections;
                if (!_instances.TryGetValue(reference.Application, out applicationConnections))
                {
                    return null;
                }

                IApplicationConnection[] matchingConnection = applicationConnections.Where(
                    x => IsMatch(reference, x.ApplicationInstance)).ToArray();
                // Several matches are accepted only for a default reference. There IsMatch ignores
                // the instance number, and the first-added match wins.
                if (matchingConnection.Length > 1 && !reference.IsDefault)
                {
                    throw new System.InvalidOperationException(
                        $"Found more than one connections matching the requested reference {reference}");
                }

                IApplicationConnection connection = matchingConnection.FirstOrDefault();
                Record record;
                // Null when nothing matched or when the match has no Record under its messaging
                // connection.
                if (connection == null || !_connections.TryGetValue(connection.Connection, out record))
                {
                    Logger.WarnFormat("Failed to find an online application for the instance reference {0}", reference);
                    return null;
                }

                if (record.Item2)
                {
                    Logger.DebugFormat("Found authenticated connection {0}", reference);
                    return record.Item1;
                }
            }

            return null;
        }

        /// <summary>
        /// Picks the application's connection whose messaging connection has the same Id as the
        /// transport connection. Unlike the overload above, it does not look at the authenticated
        /// flag.
        /// </summary>
        public IApplicationConnection GetAuthenticatedApplicationConnection(IApplicationInstanceReference reference,
            IConnection transportConnection)
        {
            lock (_syncRoot)
            {
                GuardDisposed();

                LinkedList<IApplicationConnection> applicationConnections;
                if (!_instances.TryGetValue(reference.Application, out applicationConnections))
                {
                    return null;
                }

                return
                    applicationConnections.FirstOrDefault(x => x.Connection.Id == transportConnection.Id);
            }
        }

        /// <summary>
        /// Only the first call does work. It disposes every stored messaging connection and the
        /// heartbeat controller, empties both indexes and disposes the subject. After that, every
        /// other public member throws through GuardDisposed.
        /// </summary>
        public void Dispose()
        {
            lock (_syncRoot)
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
                foreach (Record pair in _connections.Values)
                {
                    pair.Item1.Connection.Dispose();
                }

                _heartbeatController.Dispose();

                _connections.Clear();
                _instances.Clear();
                _subject.Dispose();
            }
        }

        private bool IsLocal(IApplicationInstanceReference reference)
        {
            // A reference without a broker counts as local. Otherwise the broker id must equal
            // this broker's id.
            return reference.Broker == null || Equals(reference.Broker.Id, _identityProvider.Id);
        }

        /// <summary>
        /// Matches on application and then on instance number, which a default request skips. A
        /// local request accepts only local candidates, and a remote one needs an equal broker. For
        /// example, a non-default request for instance 4 on this broker matches only local instance
        /// 4 of the same application.
        /// </summary>
        private bool IsMatch(IApplicationInstanceReference requestedReference,
            IApplicationInstanceReference reference)
        {
            if (!requestedReference.Application.Equals(reference.Application))
            {
                return false;
            }

            if (!requestedReference.IsDefault && requestedReference.Instance != reference.Instance)
            {
                return false;
            }

            if (IsLocal(requestedReference))
            {
                return IsLocal(reference);
            }

            return requestedReference.Broker.Equals(reference.Broker);
        }

        private void GuardDisposed()
        {
            if (_disposed)
            {
                throw new ServerModelException(string.Format("{0} is already disposed, cannot serve the request",
                    typeof(ConnectivityModel)));
            }
        }

        /// <summary>
        /// Adapts a caller's observer to the shared subject. It forwards only matching connections,
        /// and each forward is gated by _latch.TryEnter(), shared by all three callbacks.
        /// </summary>
        internal sealed class InstanceObserver : IObserver<IApplicationConnection>
        {
            private readonly IObserver<IApplicationConnection> _connection;
            private readonly Latch _latch;
            private readonly RunningApplicationReference _reference;

            public InstanceObserver(RunningApplicationReference reference,
                IObserver<IApplicationConnection> connection)
            {
                _latch = new Latch();
                _reference = reference;
                _connection = connection;
            }

            public void OnNext(IApplicationConnection value)
            {
                Logger.DebugFormat("New connection observed: {0}", value);
                // The same application and instance-id test as the immediate path in Subscribe,
                // without the broker check.
                if (Equals(value.ApplicationInstance.Application, _reference.ApplicationReference) &&
                    (string.IsNullOrEmpty(value.ApplicationInstanceId) ||
                     Equals(value.ApplicationInstanceId, _reference.InstanceId)))
                {
                    if (_latch.TryEnter())
                    {
                        // A match is delivered and followed at once by completion, so the caller
                        // receives at most this one value through this path.
                        _connection.OnNext(value);
                        _connection.OnCompleted();
                    }
                }
            }

            public void OnError(System.Exception error)
            {
                if (_latch.TryEnter())
                {
                    _connection.OnError(error);
                }
            }

            public void OnCompleted()
            {
                if (_latch.TryEnter())
                {
                    _connection.OnCompleted();
                }
            }
        }

        /// <summary>
        /// Item1 is the application connection and Item2 the authenticated flag. The one-argument
        /// constructor starts the flag at false.
        /// </summary>
        private class Record : Tuple<IApplicationConnection, bool>
        {
            public Record(IApplicationConnection connection) : base(connection, false)
            {
                // Nothing to do
            }

            public Record(IApplicationConnection connection, bool authenticated) : base(connection, authenticated)
            {
                // Nothing to do
            }
        }
    }
}
