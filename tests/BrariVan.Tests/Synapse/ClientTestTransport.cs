using System;
using System.Collections.Concurrent;
using System.Reactive.Subjects;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Synapse.Client;
using BrariVan.Synapse.Client.Internal;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.Client.Protocol.Internal;
using BrariVan.Synapse.Client.Serialization;
using BrariVan.Synapse.Transport;

namespace BrariVan.Tests.Synapse
{
    internal static class ClientTestClients
    {
        /// <summary>What ConnectionFactory.Connect assembles, over the in-memory transport.</summary>
        public static async Task<ISynapseClient> Connect(ClientTestServerHost host, string application, object actionHost)
        {
            var serializer = new MessageSerializer();
            var messageTypeMapper = new MessageTypeMapper();
            var client = new SynapseClient(
                new ClientIdentity(new ApplicationReference(application), "instance-1"),
                new ActionHost(actionHost, new HostedActionFactory(serializer, messageTypeMapper)),
                new ActionProxyFactory(serializer, messageTypeMapper),
                new ActionTypeMapper(messageTypeMapper));
            using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(20)))
            {
                await client.Initialize(new MessagingConnectionFactory(host), timeout.Token);
            }
            return client;
        }
    }

    /// <summary>
    /// The messaging server's host side of in-memory pipes: each client transport that connects
    /// hands the server its end of the pipe, as the named pipe server does for each connection.
    /// </summary>
    internal sealed class ClientTestServerHost : IServerHost, ITransportChannelFactory
    {
        private Action<IConnection> _handler;

        public long Id => 2;
        public string EndPoint => "client-test-endpoint";
        public CommunicationState State { get; private set; } = CommunicationState.Created;

        public void SetClientConnectionHandler(Action<IConnection> clientConnectionHandler) => _handler = clientConnectionHandler;
        public void Open() => State = CommunicationState.Opened;
        public void Close() => State = CommunicationState.Closed;
        public void Dispose() => State = CommunicationState.Closed;

        /// <summary>The client side: what the client's MessagingConnectionFactory connects through.</summary>
        public Task<ITransportChannel> Create(CancellationToken cancellationToken)
        {
            var pipe = new ClientTestPipe();
            _handler(pipe.ServerEnd);
            return Task.FromResult<ITransportChannel>(pipe);
        }
    }

    /// <summary>
    /// One in-memory connection, framed per message like the pipe transport: the server's end first
    /// writes "Synapse" and drops the client's echo of it (as ConnectionContext does), then each
    /// message written on one end is read whole on the other.
    /// </summary>
    internal sealed class ClientTestPipe : ITransportChannel
    {
        private readonly BlockingCollection<byte[]> _toClient = new BlockingCollection<byte[]>();
        private readonly ManualResetEventSlim _started = new ManualResetEventSlim();
        private readonly Subject<ITransportChannel> _disconnected = new Subject<ITransportChannel>();
        private IObserver<byte[]> _serverReader;
        private int _written;
        private int _closed;

        public ClientTestPipe()
        {
            ServerEnd = new End(this);
            _toClient.Add(Encoding.ASCII.GetBytes("Synapse"));
        }

        public IConnection ServerEnd { get; }

        public IObservable<ITransportChannel> Disconnected => _disconnected;

        public Task<byte[]> ReadMessage(CancellationToken cancellationToken)
        {
            return Task.Run(() => _toClient.Take(cancellationToken), cancellationToken);
        }

        public Task WriteMessage(byte[] message, CancellationToken cancellationToken)
        {
            if (Interlocked.Increment(ref _written) > 1)
            {
                _started.Wait(TimeSpan.FromSeconds(10));
                _serverReader.OnNext(message);
            }

            return Task.FromResult(0);
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref _closed, 1) == 0)
            {
                _serverReader?.OnCompleted();
            }
        }

        public Task DisposeAsync()
        {
            Dispose();
            return Task.FromResult(0);
        }

        private sealed class End : IConnection
        {
            private static long _lastId;
            private readonly ClientTestPipe _pipe;

            public End(ClientTestPipe pipe)
            {
                _pipe = pipe;
            }

            public long Id { get; } = Interlocked.Increment(ref _lastId);
            public bool IsConnected => !_pipe._toClient.IsAddingCompleted;
            public bool IsHeartbeatRequired => false;
            public int QueuedMessagesCount => 0;

            public void Start(IObserver<byte[]> readObserver)
            {
                _pipe._serverReader = readObserver;
                _pipe._started.Set();
            }

            public void QueueWriteMessage(byte[] message) => Write(message);

            public void QueueWriteMessage(byte[] message, IObserver<byte[]> observer)
            {
                Write(message);
                observer.OnCompleted();
            }

            private void Write(byte[] message)
            {
                try
                {
                    _pipe._toClient.Add(message);
                }
                catch (InvalidOperationException)
                {
                    // Written after the server dropped the connection: lost, as on a closed pipe.
                }
            }

            /// <summary>The server drops the connection: the client's pending read ends.</summary>
            public void Dispose()
            {
                _pipe._toClient.CompleteAdding();
                _pipe._disconnected.OnNext(_pipe);
            }
        }
    }
}
