/*
 * Wraps a transport connection as a messaging connection that queues outgoing byte messages and
 * passes incoming ones to a handler that can be switched. Sending, switching the handler and
 * handling incoming messages are refused with an exception unless the _listening latch reports
 * closed. Connect enters that latch and throws if it cannot. StartMessageProcessing subscribes to
 * the transport's message stream, and handler failures, channel errors and channel completion all
 * end in Dispose. Dispose runs the owner's callback and disposes the transport connection.
 * Identity, hash and equality come from the transport connection, so two wrappers of the same
 * transport are equal.
 */
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Disposables;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using Common.Logging;

using BrariVan.Synapse.Messaging.Server.Exception;
using BrariVan.Synapse.Messaging.Server.Utility;
using BrariVan.Common.Threading;
using BrariVan.Synapse.Threading;
using BrariVan.Synapse.Transport;

namespace BrariVan.Synapse.Messaging.Server.Connection
{
    internal sealed class MessagingConnection : DisposableObject, IMessagingConnection, IEquatable<IMessagingConnection>
    {
        #region Fields

        private static readonly ILog Logger = LogManager.GetLogger<MessagingConnection>();
        /// <summary>
        /// Guards _lastSentMessageTime, since a DateTimeOffset is too large to be read or written
        /// atomically across threads.
        /// </summary>
        private readonly object _lastSentMessageTimeSync = new object();
        private readonly IConnection _transportConnection;
        /// <summary>
        /// Entered by Connect. ThrowIfNotListening lets work through only while this latch reports
        /// IsClosed.
        /// </summary>
        private readonly Latch _listening;
        private DateTimeOffset _lastSentMessageTime;
        private IMessageHandler _handler;

        #endregion

        #region Ctor

        /// <summary>
        /// disposeHandler is called with this instance when the connection is disposed.
        /// ConnectionManager passes its Disconnect, which removes the entry and raises the drop
        /// notification.
        /// </summary>
        public MessagingConnection(IConnection transportConnection, Action<MessagingConnection> disposeHandler)
        {
            _transportConnection = transportConnection;
            _listening = new Latch();
            // Set at creation so a connection that has sent nothing still has a recent value
            // rather than the default.
            LastMessageSentTime = DateTimeOffset.UtcNow;

            // Both registrations are released through Anchors on disposal, so disposing this
            // object notifies the owner and also disposes the transport connection.
            Anchors.Add(Disposable.Create(() => disposeHandler(this)));
            Anchors.Add(_transportConnection);
        }

        #endregion

        #region IMessagingConnection Members

        /// <summary>
        ///     Connection id.
        /// </summary>
        public long Id
        {
            get
            {
                return _transportConnection.Id;
            }
        }

        /// <summary>
        ///     Is connection alive.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // A disposed wrapper reports false even if the transport still reports connected.
                return !IsDisposed && _transportConnection.IsConnected;
            }
        }

        public bool HeartbeatRequired
        {
            get
            {
                return _transportConnection.IsHeartbeatRequired;
            }
        }

        public int QueuedMessagesCount
        {
            get
            {
                return _transportConnection.QueuedMessagesCount;
            }
        }

        /// <summary>
        ///     Must only be set internally
        /// </summary>
        public DateTimeOffset LastMessageSentTime
        {
            get
            {
                lock (_lastSentMessageTimeSync)
                {
                    return _lastSentMessageTime;
                }
            }

            private set
            {
                lock (_lastSentMessageTimeSync)
                {
                    _lastSentMessageTime = value;
                }
            }
        }

        /// <summary>
        ///     Send message
        /// </summary>
        /// <param name="message">
        ///     message bytes.
        /// </param>
        /// <remarks>
        ///     <see cref="IMessagingConnection.SendMessage" />
        /// </remarks>
        public void SendMessage(byte[] message)
        {
            ThrowIfNotListening();

            using (AccureDisposableLock())
            {
                // The message is only queued on the transport here, so LastMessageSentTime records
                // the time of queueing, not of delivery.
                _transportConnection.QueueWriteMessage(message);
                LastMessageSentTime = DateTimeOffset.UtcNow;
            }
        }

        /// <summary>
        ///     Connect.
        /// </summary>
        public void Connect()
        {
            // The connection counts as connected by entering the latch. When TryEnter fails, the
            // call throws instead of connecting again.
            if (!_listening.TryEnter())
            {
                throw new MessagingServerException(string.Format("Failed to connect {0} as it's already connected", this));
            }
        }

        /// <summary>
        ///     Switch message processing on.
        /// </summary>
        public void StartMessageProcessing()
        {
            // Each message from the transport goes to OnNextMessage, an error to
            // OnMessageChannelError and completion to OnMessageChannelCompleted. The last two both
            // dispose this connection.
            _transportConnection.Start(Observer.Create<byte[]>(OnNextMessage, OnMessageChannelError, OnMessageChannelCompleted));
        }

        /// <summary>
        ///     Switch data handler.
        /// </summary>
        /// <param name="handler">
        ///     data handler instance
        /// </param>
        public void SwitchDataHandler(IMessageHandler handler)
        {
            ThrowIfNotListening();

            using (AccureDisposableLock())
            {
                // Messages that arrive later are passed to the new handler. A message already
                // handed off keeps the task it got from the previous handler.
                _handler = handler;
            }
        }

        #endregion
        
        public override string ToString()
        {
            return string.Format("Messaging.{0}", _transportConnection);
        }
        
        /// <summary>
        /// Hashes the transport connection so the value agrees with Equals, which
        /// ConnectionManager's dictionary relies on to detect duplicates.
        /// </summary>
        public override int GetHashCode()
        {
            return _transportConnection.GetHashCode();
        }

        public bool Equals(IMessagingConnection other)
        {
            // Only another MessagingConnection can be equal. Any other IMessagingConnection
            // implementation, or null, gives false.
            var connection = other as MessagingConnection;
            if (connection == null)
            {
                return false;
            }

            return _transportConnection.Equals(connection._transportConnection);
        }

        public override bool Equals(object obj)
        {
            // Objects that are not a MessagingConnection become null in the cast and compare
            // unequal.
            return Equals(obj as MessagingConnection);
        }

        /// <summary>
        /// Runs as the OnNext callback of the transport observer. Because it is async void, nothing
        /// awaits it, and exceptions from the handler are caught below rather than returned to a
        /// caller.
        /// </summary>
        private async void OnNextMessage(byte[] message)
        {
            ThrowIfNotListening();

            Logger.TraceFormat("{0} received {1} bytes", this, message.Length);
            try
            {
                Task task;
                // The handler is read and invoked under the lock, but its task is awaited after
                // the lock is released, so the lock is not held while the message is processed.
                using (AccureDisposableLock())
                {
                    task = _handler.HandleDataAsync(this, message);
                }

                await task;
            }
            catch (System.Exception exception)
            {
                // Any failure here is logged and the connection is disposed. This includes a null
                // handler when SwitchDataHandler was never called.
                Logger.ErrorFormat("Exception while handling new message in connection {0}", exception, this);
                HandleError();
            }
        }

        private void OnMessageChannelError(System.Exception error)
        {
            // Both branches dispose the connection. The HRESULT check only chooses Info logging
            // instead of Error logging for a broken pipe.
            if (error is IOException && Marshal.GetHRForException(error) == -2147024664)
            {
                // Broken pipe, this likely means the client performed an abortive close
                Logger.InfoFormat("Pipe is broken for {0}, write operation was aborted", ToString());
            }
            else
            {
                Logger.ErrorFormat("Channel exception in connection {0}", error, this);
            }

            HandleError();
        }

        private void OnMessageChannelCompleted()
        {
            Dispose();
        }

        private void HandleError()
        {
            Dispose();
        }

        /// <summary>
        /// Called first by SendMessage, SwitchDataHandler and OnNextMessage. It returns only when
        /// the latch reports IsClosed and otherwise throws MessagingServerException naming this
        /// connection.
        /// </summary>
        private void ThrowIfNotListening()
        {
            if (_listening.IsClosed)
            {
                return;
            }

            throw new MessagingServerException(ToString() + " is not listening");
        }
    }
}
