using System;
using System.Collections.Concurrent;
using System.Linq;

using Common.Logging;

using BrariVan.Synapse.Exceptions;
using BrariVan.Synapse.Messaging.Server.Exception;
using BrariVan.Synapse.Messaging.Server.Model;
using BrariVan.Synapse.Messaging.Server.Utility;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using BrariVan.Synapse.Transport;

namespace BrariVan.Synapse.Messaging.Server.Connection
{
    /// <summary>
    /// Owns every live messaging connection. Each connection gets Disconnect as its dispose
    /// handler, so disposing a connection removes it from here and raises the drop notification.
    /// </summary>
    internal class ConnectionManager : DisposableObject, IConnectionManager
    {
        #region Fields

        private static readonly ILog Logger = LogManager.GetLogger<ConnectionManager>();
        private readonly Subject<IMessagingConnection> _connectionDroppedSubject;
        private readonly ConcurrentDictionary<IMessagingConnection, bool> _connections;

        #endregion

        #region Ctor

        /// <summary>
        ///     Initialises an instance of <see cref="ConnectionManager" />
        /// </summary>
        public ConnectionManager()
        {
            _connectionDroppedSubject = new Subject<IMessagingConnection>();
            _connections = new ConcurrentDictionary<IMessagingConnection, bool>();

            Anchors.Add(_connectionDroppedSubject);
        }

        #endregion

        #region IConnectionManager Members

        /// <summary>
        ///     Create a new messaging connection
        /// </summary>
        /// <param name="transportConnection">
        ///     transport connection instance
        /// </param>
        /// <returns>
        ///     Messaging connection.
        /// </returns>
        public IMessagingConnection Create(IConnection transportConnection)
        {
            using (AccureDisposableLock())
            {
                IMessagingConnection connection = new MessagingConnection(transportConnection, Disconnect);
                // Uniqueness follows the transport connection, because MessagingConnection.Equals
                // and GetHashCode defer to it. A duplicate is not disposed: that would run Disconnect
                // on the equal registered entry and dispose the transport connection both share.
                if (!_connections.TryAdd(connection, true))
                {
                    throw new MessagingServerException(string.Format("{0} is not unique", connection));
                }

                return connection;
            }
        }

        /// <summary>
        ///     Subscribe to connection drop notifications
        /// </summary>
        /// <param name="observer">
        ///     drop notification observer.
        /// </param>
        /// <returns>
        ///     Subscription disposable
        /// </returns>
        public IDisposable SubscribeConnectionDrop(IObserver<IMessagingConnection> observer)
        {
            return _connectionDroppedSubject.Subscribe(observer);
        }

        #endregion

        /// <summary>
        ///     Implements dispose pattern
        /// </summary>
        protected override void DisposeCore()
        {
            if (_connections.Count > 0)
            {
                Logger.WarnFormat("ConnectionManager gives up {0} live connections", _connections.Count);
            }

            // Observers are completed before the connections below are disposed. Disposing those
            // connections calls back into Disconnect.
            _connectionDroppedSubject.OnCompleted();

            // _connections.Keys.ToArray() is not static, each invocation produces a different array
            Array.ForEach(_connections.Keys.ToArray(), x => x.Dispose());
            _connections.Clear();
        }

        /// <summary>
        /// Dispose handler for each connection. It throws if the connection was already removed, so
        /// it must run at most once per connection.
        /// </summary>
        private void Disconnect(IMessagingConnection connection)
        {
            Logger.InfoFormat("Disconnected connection {0}", connection);
            bool dummy;
            if (!_connections.TryRemove(connection, out dummy))
            {
                throw new MessagingServerException(string.Format("{0} is not found", connection));
            }

            _connectionDroppedSubject.OnNext(connection);
        }
    }
}
