/*
 * Replaces the server's transport and environment so that a MessagingServer runs in memory.
 * ServerTestHost keeps the handler the server registers and calls it with a new
 * ServerTestConnection on each Connect. The connection queues everything the server writes for the
 * test to take. What the test sends goes straight to the observer the server passed to Start, so
 * the test plays the client's end. ServerTestEnvironment writes the two metadata files to a
 * temporary folder, builds the metadata provider over them, and records connect and disconnect
 * events in blocking collections that tests wait on.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Environment.Environment;
using BrariVan.Synapse.Environment.Environment.Events;
using BrariVan.Synapse.Environment.Metadata;
using BrariVan.Synapse.Environment.Sandbox;
using BrariVan.Synapse.Messaging.Server.Protocol;
using BrariVan.Synapse.Messaging.Server.Protocol.V1;
using BrariVan.Synapse.Transport;
using DB.ProtoBuf;
using Handshake = BrariVan.Synapse.Messaging.Handshake;
using V1 = BrariVan.Synapse.Messaging.ProtocolV1;

namespace BrariVan.Tests.Synapse
{
    /// <summary>
    /// An in-memory server host: each Connect hands the server one end of a connection whose
    /// other end the test drives as the client.
    /// </summary>
    internal sealed class ServerTestHost : IServerHost
    {
        /// <summary>
        /// Set by the server through SetClientConnectionHandler. Connect throws
        /// NullReferenceException if it is still null.
        /// </summary>
        private Action<IConnection> _handler;

        public long Id => 1;
        public string EndPoint => "test-endpoint";
        public CommunicationState State { get; private set; } = CommunicationState.Created;

        public void SetClientConnectionHandler(Action<IConnection> clientConnectionHandler) => _handler = clientConnectionHandler;
        public void Open() => State = CommunicationState.Opened;
        public void Close() => State = CommunicationState.Closed;
        public void Dispose() => State = CommunicationState.Closed;

        public ServerTestConnection Connect(bool heartbeatRequired = false)
        {
            var connection = new ServerTestConnection(heartbeatRequired);
            // The server's handler runs on this thread before Connect returns, so the server has
            // the connection before the test reads from it.
            _handler(connection);
            return connection;
        }
    }

    /// <summary>
    /// What the server writes is queued for the test to read; what the test sends is pushed to the
    /// server's read observer, as a pipe connection does.
    /// </summary>
    internal sealed class ServerTestConnection : IConnection
    {
        /// <summary>
        /// Shared by all connections; Interlocked.Increment gives each one a distinct Id even when
        /// tests run in parallel.
        /// </summary>
        private static long _lastId;
        private readonly BlockingCollection<byte[]> _written = new BlockingCollection<byte[]>();
        /// <summary>
        /// Set by Start. SendHandshake waits on it so that the first message goes to the read
        /// observer the server supplied.
        /// </summary>
        private readonly ManualResetEventSlim _started = new ManualResetEventSlim();
        /// <summary>
        /// Set by Dispose, which the server calls to close the connection; IsConnected and
        /// IsDisposed both read it.
        /// </summary>
        private readonly ManualResetEventSlim _disposed = new ManualResetEventSlim();
        private IObserver<byte[]> _reader;

        public ServerTestConnection(bool heartbeatRequired)
        {
            IsHeartbeatRequired = heartbeatRequired;
        }

        public long Id { get; } = Interlocked.Increment(ref _lastId);
        public bool IsConnected => !_disposed.IsSet;
        public bool IsHeartbeatRequired { get; }
        public int QueuedMessagesCount => 0;
        /// <summary>
        /// Blocks up to ten seconds for Dispose and returns false if it does not come. A check made
        /// right after a reply therefore still passes when the server closes a moment later.
        /// </summary>
        public bool IsDisposed => _disposed.Wait(TimeSpan.FromSeconds(10));

        public void Start(IObserver<byte[]> readObserver)
        {
            _reader = readObserver;
            _started.Set();
        }

        public void QueueWriteMessage(byte[] message) => _written.Add(message);

        public void QueueWriteMessage(byte[] message, IObserver<byte[]> observer)
        {
            _written.Add(message);
            // The observer is completed at once, right after the message is queued.
            observer.OnCompleted();
        }

        public void Dispose() => _disposed.Set();

        /// <summary>The client closes its end.</summary>
        public void Disconnect() => _reader.OnCompleted();

        public void SendHandshake(Handshake.HandshakePayloadType type, IExtensible payload)
        {
            _started.Wait(TimeSpan.FromSeconds(10));
            // A handshake message is a handshake envelope whose payload is the serialized message,
            // both produced by ProtoHelper.
            _reader.OnNext(ProtoHelper.Serialize(new Handshake.EnvelopeMessage(type, ProtoHelper.Serialize(payload))));
        }

        public Handshake.EnvelopeMessage ReceiveHandshake() => Handshake.EnvelopeMessage.Deserialize(Take());

        /// <summary>
        /// Convert wraps the message in its protocol envelope with the request id, producing the
        /// bytes the server reads.
        /// </summary>
        public void Send(IProtocolMessage message, Guid requestId) => _reader.OnNext(message.Convert(requestId));

        public V1.EnvelopeMessage ReceiveAny() => V1.EnvelopeMessage.Deserialize(Take());

        /// <summary>The next protocol message other than a heartbeat.</summary>
        public V1.EnvelopeMessage Receive()
        {
            // Heartbeats can arrive at any time on a connection that asked for them, so they are
            // skipped. Each read still times out after ten seconds.
            while (true)
            {
                var envelope = ReceiveAny();
                if (envelope.PayloadType != V1.PayloadMessageType.HeartbeatMessageType)
                {
                    return envelope;
                }
            }
        }

        private byte[] Take()
        {
            // After ten seconds a missing reply fails the test with a TimeoutException instead of
            // hanging it.
            if (!_written.TryTake(out var message, TimeSpan.FromSeconds(10)))
            {
                throw new TimeoutException("The server sent nothing");
            }

            return message;
        }
    }

    /// <summary>
    /// The sandbox environment's parts over metadata files written to a temporary folder, with a
    /// listener that records what the server reports.
    /// </summary>
    internal sealed class ServerTestEnvironment : IEnvironment, IEventListener
    {
        /// <summary>
        /// A new GUID in N format for each instance keeps the folders of parallel tests apart.
        /// </summary>
        private readonly string _directory = Path.Combine(Path.GetTempPath(), "synapse-server-" + Guid.NewGuid().ToString("N"));

        public ServerTestEnvironment(string metadataRepositoryXml, string serviceMapXml)
        {
            Directory.CreateDirectory(_directory);
            File.WriteAllText(Path.Combine(_directory, "MetadataRepository.xml"), metadataRepositoryXml);
            File.WriteAllText(Path.Combine(_directory, "ServiceMap.xml"), serviceMapXml);
            // The provider is built from the files just written, so both must exist before this
            // line.
            MetadataSetProvider = new MetadataSetProvider(Path.Combine(_directory, "MetadataRepository.xml"), Path.Combine(_directory, "ServiceMap.xml"));
        }

        /// <summary>The folder holding MetadataRepository.xml and ServiceMap.xml.</summary>
        public string MetadataDirectory => _directory;

        public IApplicationControl ApplicationControl { get; } = new ApplicationControl();
        public IMetadataSetProvider MetadataSetProvider { get; }
        public IEventListener EventListener => this;
        public IMultiMachineTransport MultiMachineTransport { get; } = new SilentMultiMachineTransport();
        public IIdentityProvider IdentityProvider { get; } = new DefaultIdentityProvider();

        public BlockingCollection<AppConnectedEventArgs> Connected { get; } = new BlockingCollection<AppConnectedEventArgs>();
        public BlockingCollection<AppDisconnectedEventArgs> Disconnected { get; } = new BlockingCollection<AppDisconnectedEventArgs>();

        public void AppConnected(AppConnectedEventArgs args) => Connected.Add(args);
        public void AppDisconnected(AppDisconnectedEventArgs args) => Disconnected.Add(args);
        public void RequestStarted(RequestStartedEventArgs args) { }
        public void RequestEnded(RequestEndedEventArgs args) { }

        /// <summary>
        /// No environment events are ever pushed; only AppConnected and AppDisconnected record
        /// anything.
        /// </summary>
        public IDisposable Subscribe(IObserver<IEnvironmentEvent> observer) => System.Reactive.Disposables.Disposable.Empty;

        public void Dispose()
        {
            // The provider is disposed before its files and folder are deleted recursively.
            MetadataSetProvider.Dispose();
            Directory.Delete(_directory, true);
        }
    }
}
