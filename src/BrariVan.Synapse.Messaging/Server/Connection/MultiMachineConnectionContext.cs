/*
 * Presents an inter-host link between a local and a remote application instance as a transport
 * connection. Outgoing messages are queued on a producer-consumer whose callback sends them
 * through the multi-machine transport facade, tagged with this context's own Guid. Incoming bytes
 * arrive from the supplied observable and are relayed through a subject to the reader given to
 * Start. Writes are accepted only while the base communication object is Opened, which Start
 * reaches by calling Open after subscribing. A failed write that has no observer of its own errors
 * the read stream and faults the object, and closing or disposing completes the read stream and
 * stops the write path.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

using Common.Logging;

using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Transport;
using BrariVan.Synapse.Messaging.Server.Exception;
using BrariVan.Synapse.Messaging.Server.MultiMachine;
using BrariVan.Synapse.Messaging.Server.Utility;

namespace BrariVan.Synapse.Messaging.Server.Connection
{
    internal class MultiMachineConnectionContext : BaseCommunicationObject, IConnection, IEquatable<MultiMachineConnectionContext>
    {
        #region Fields

        private static readonly ILog Logger = LogManager.GetLogger<MultiMachineConnectionContext>();

        private readonly IMultiMachineTransportFacade _transportFacade;

        private readonly IObservable<byte[]> _incomingConnections;

        private readonly IApplicationInstanceReference _localSource;

        private readonly IApplicationInstanceReference _remoteTarget;

        /// <summary>
        /// New for each instance and sent with every invocation. Equality and hashing ignore it.
        /// </summary>
        private readonly Guid _id;

        /// <summary>
        /// Holds the subscriptions made by Start. Assigning a new value disposes the previous one,
        /// so calling Start again replaces the subscriptions rather than adding to them.
        /// </summary>
        private readonly SerialDisposable _subscription = new SerialDisposable();

        private readonly ProducerConsumer<Tuple<byte[], IObserver<byte[]>>> _writePath;

        /// <summary>
        /// Sits between the incoming observable and the reader, so that completion from Dispose and
        /// errors from failed writes reach both the reader and the Disconnected stream.
        /// </summary>
        private readonly Subject<byte[]> _readSubject = new Subject<byte[]>();

        private IObserver<byte[]> _readObserver;

        /// <summary>
        /// Set once by Dispose and also reported, negated, by IsConnected.
        /// </summary>
        private bool _disposed;

        #endregion

        #region Ctor

        public MultiMachineConnectionContext(IMultiMachineTransportFacade transportFacade, IObservable<byte[]> incomingConnections,
                                             IApplicationInstanceReference localSource, IApplicationInstanceReference remoteTarget)
            :
            base(null, Logger)
        {
            _id = Guid.NewGuid();
            _transportFacade = transportFacade;
            _incomingConnections = incomingConnections;
            _localSource = localSource;
            _remoteTarget = remoteTarget;
            // Each queued pair of message and observer is handed to WriteRequestHandler.
            _writePath = new ProducerConsumer<Tuple<byte[], IObserver<byte[]>>>(WriteRequestHandler);
        }

        #endregion

        #region IConnection Members

        public bool IsConnected
        {
            get
            {
                return !_disposed;
            }
        }

        public bool IsHeartbeatRequired
        {
            get
            {
                return false;
            }
        }

        public int QueuedMessagesCount
        {
            get
            {
                return _writePath.ItemsCount;
            }
        }

        public IObservable<Unit> Disconnected
        {
            get
            {
                // IgnoreElements drops every message, so this stream only ends. It completes when
                // Dispose completes the subject and errors when a write fails without an observer.
                // Select never runs and only fixes the element type.
                return _readSubject.IgnoreElements().Select(x => Unit.Default);
            }
        }

        /// <summary>
        /// With an observer, a closed channel or a failed send is reported to that observer instead
        /// of being thrown or faulting the connection.
        /// </summary>
        public void QueueWriteMessage(byte[] message, IObserver<byte[]> observer)
        {
            InternalQueueWriteMessage(message, observer);
        }

        public void QueueWriteMessage(byte[] message)
        {
            InternalQueueWriteMessage(message, null);
        }

        public void Start(IObserver<byte[]> observer)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("Cannot Start a disposed connection");
            }

            Logger.InfoFormat("Starting");
            _readObserver = observer;
            // The reader subscribes to the subject before the subject subscribes to the incoming
            // stream, so no message arriving during Start is emitted before a reader is attached.
            _subscription.Disposable = new CompositeDisposable(
                _readSubject.Subscribe(_readObserver),
                _incomingConnections.Subscribe(_readSubject));
            // Writes are only accepted once State is Opened, so messages queued before Start are
            // refused.
            Open();
        }

        #endregion

        public bool Equals(MultiMachineConnectionContext other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Two contexts are equal when both the remote target and the local source are equal.
            // The Guid is not compared.
            return Equals(_remoteTarget, other._remoteTarget) && Equals(_localSource, other._localSource);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((MultiMachineConnectionContext)obj);
        }

        public override int GetHashCode()
        {
            // Hashes only the remote target, which still agrees with Equals because equal contexts
            // always share it.
            return _remoteTarget.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("Connection({0}->{1})", _localSource, _remoteTarget);
        }

        protected override void OnOpen()
        {
            Logger.InfoFormat("On Open");
        }

        protected override void OnClose()
        {
            Logger.InfoFormat("On Close");
            // Closing disposes the context, which completes the read stream and stops the write
            // path.
            Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated calls return here, so the subject is completed and the subscriptions
            // released only once.
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            if (disposing)
            {
                // Set all disposables to null after disposing to prevent OnNext exceptions on disposed Subjects
                var msg = String.Format("Disposing {0}", this);
                Logger.Debug(x => x(msg));
                // Completing first ends the reader's stream and Disconnected before the
                // subscriptions that feed the subject are dropped.
                _readSubject.OnCompleted();
                _readObserver = null;

                _subscription.Dispose();
                _writePath.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InternalQueueWriteMessage(byte[] message, IObserver<byte[]> observer)
        {
            // Before Start or after close, the channel refuses writes. An observer gets OnError;
            // otherwise the error is logged and thrown to the caller.
            if (State != CommunicationState.Opened)
            {
                var exception = new InvalidOperationException("Cannot use a closed communication channel.");
                if (observer != null)
                {
                    observer.OnError(exception);
                    return;
                }
                else
                {
                    Logger.Error(exception.Message, exception);
                    throw exception;
                }
            }

            _writePath.AddItem(new Tuple<byte[], IObserver<byte[]>>(message, observer));
        }

        /// <summary>
        /// Consumer callback of the write path. Since it is async void, outcomes are reported only
        /// through the request's observer or through the read stream.
        /// </summary>
        private async void WriteRequestHandler(Tuple<byte[], IObserver<byte[]>> request)
        {
            try
            {
                bool sent = await _transportFacade.SendInvocation(_localSource, _remoteTarget, _id, request.Item1);

                if (sent)
                {
                    if (request.Item2 != null)
                    {
                        // Do not invoke observer on the current (DataAvailable-subscribing ) thread as it will inherit the thread for a long time.
                        TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(request.Item2.OnCompleted));
                    }
                }
                else
                {
                    // A false result from the facade is turned into an exception so it follows the
                    // same failure path below.
                    throw new InvalidOperationException("Something went wrong");
                }
            }
            catch (System.Exception exception)
            {
                if (request.Item2 != null)
                {
                    // Do not invoke observer on the current (DataAvailable-subscribing ) thread as it will inherit the thread for a long time.
                    TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(() => request.Item2.OnError(exception)));
                }
                else
                {
                    // With no observer to tell, the failure is pushed to the reader as an error
                    // and the connection is faulted.
                    NotifyOnReadWriteError(exception);
                    Fault();
                }
            }
        }

        private void NotifyOnReadWriteError(System.Exception exception)
        {
            try
            {
                // Logs only when no reader is attached. With a reader, the error reaches it
                // through the subject instead.
                if (_readObserver == null)
                {
                    Logger.ErrorFormat("{0} exception: {1}", ToString(), exception.Message);
                }

                _readSubject.OnError(exception);
            }
            finally
            {
                // Cleared even if OnError throws, so the reader is not used again.
                _readObserver = null;
            }
        }
    }
}
