// Stand-in for the Plexus interop client library: IClient, ClientBase and the call invoker.
// ConnectAsync registers the client and its provided services with the in-process broker.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plexus.Channels;

namespace Plexus.Interop
{
    public interface IClientCallInvoker
    {
        IUnaryMethodCall<TResponse> Call<TRequest, TResponse>(UnaryMethod<TRequest, TResponse> method, TRequest request);
        IServerStreamingMethodCall<TResponse> Call<TRequest, TResponse>(ServerStreamingMethod<TRequest, TResponse> method, TRequest request);
        IUnaryMethodCall<TResponse> CallUnary<TRequest, TResponse>(MethodCallDescriptor descriptor, TRequest request, object contextLinkageOptions = null);
        IServerStreamingMethodCall<TResponse> CallServerStreaming<TRequest, TResponse>(MethodCallDescriptor descriptor, TRequest request, object contextLinkageOptions = null);
        IClientStreamingMethodCall<TRequest, TResponse> CallClientStreaming<TRequest, TResponse>(MethodCallDescriptor descriptor, object contextLinkageOptions = null);
        IDuplexStreamingMethodCall<TRequest, TResponse> CallDuplexStreaming<TRequest, TResponse>(MethodCallDescriptor descriptor, object contextLinkageOptions = null);
    }

    public interface IClient : IDisposable
    {
        string ApplicationId { get; }
        UniqueId ApplicationInstanceId { get; }
        UniqueId ConnectionId { get; }
        IClientCallInvoker CallInvoker { get; }
        IClientDiscoveryInvoker DiscoveryInvoker { get; }
        Task Completion { get; }
        Task ConnectAsync();
        void Disconnect();
        Task DisconnectAsync();
    }

    public partial class ClientBase : IClient
    {
        private readonly TaskCompletionSource<bool> _completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly CancellationTokenSource _disconnected = new CancellationTokenSource();
        private InProcessBroker.Connection _connection;

        public ClientBase(ClientOptions options)
        {
            Options = options;
            CallInvoker = new CallInvokerImpl(this);
            DiscoveryInvoker = new DiscoveryInvokerImpl(this);
        }

        internal ClientOptions Options { get; }
        public string ApplicationId => Options.ApplicationId;
        public UniqueId ApplicationInstanceId => Options.ApplicationInstanceId;
        public UniqueId ConnectionId => _connection?.Id ?? UniqueId.Empty;
        public IClientCallInvoker CallInvoker { get; }
        public IClientDiscoveryInvoker DiscoveryInvoker { get; }
        public Task Completion => _completion.Task;
        internal CancellationToken DisconnectedToken => _disconnected.Token;

        public Task ConnectAsync()
        {
            if (_completion.Task.IsCompleted)
            {
                throw new InvalidOperationException("A disconnected client cannot connect again");
            }
            if (_connection == null)
            {
                _connection = InProcessBroker.For(Options.BrokerWorkingDir).Connect(this);
            }
            return Task.FromResult(true);
        }

        public void Disconnect()
        {
            _connection?.Close();
            _disconnected.Cancel();
            _completion.TrySetResult(true);
        }

        public Task DisconnectAsync()
        {
            Disconnect();
            return Completion;
        }

        public void Dispose() => Disconnect();

        private InProcessBroker.Connection RequireConnection()
        {
            var connection = _connection;
            if (connection == null || _completion.Task.IsCompleted)
            {
                throw new InvalidOperationException($"Client {ApplicationId} is not connected");
            }
            return connection;
        }

        private sealed class CallInvokerImpl : IClientCallInvoker
        {
            private readonly ClientBase _client;

            public CallInvokerImpl(ClientBase client)
            {
                _client = client;
            }

            public IUnaryMethodCall<TResponse> Call<TRequest, TResponse>(UnaryMethod<TRequest, TResponse> method, TRequest request)
                => CallUnary<TRequest, TResponse>(method.CallDescriptor, request);

            public IServerStreamingMethodCall<TResponse> Call<TRequest, TResponse>(ServerStreamingMethod<TRequest, TResponse> method, TRequest request)
                => CallServerStreaming<TRequest, TResponse>(method.CallDescriptor, request);

            public IUnaryMethodCall<TResponse> CallUnary<TRequest, TResponse>(MethodCallDescriptor descriptor, TRequest request, object contextLinkageOptions = null)
            {
                var cancellation = CancellationTokenSource.CreateLinkedTokenSource(_client.DisconnectedToken);
                return new UnaryMethodCall<TResponse>(CallUnaryAsync<TRequest, TResponse>(descriptor, request, cancellation.Token), cancellation);
            }

            private async Task<TResponse> CallUnaryAsync<TRequest, TResponse>(MethodCallDescriptor reference, TRequest request, CancellationToken cancellationToken)
            {
                await Task.Yield();
                var marshallers = _client.Options.Marshaller;
                var (method, context) = _client.RequireConnection().Resolve(reference, MethodType.Unary, cancellationToken);
                var response = await method.InvokeUnary(marshallers.GetMarshaller<TRequest>().EncodeToBytes(request), context).ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();
                return marshallers.GetMarshaller<TResponse>().DecodeFromBytes(response);
            }

            public IServerStreamingMethodCall<TResponse> CallServerStreaming<TRequest, TResponse>(MethodCallDescriptor descriptor, TRequest request, object contextLinkageOptions = null)
            {
                var cancellation = CancellationTokenSource.CreateLinkedTokenSource(_client.DisconnectedToken);
                var responses = new BufferedChannel<TResponse>();
                RunServerStreaming(descriptor, request, responses, cancellation.Token);
                return new ServerStreamingMethodCall<TResponse>(responses, cancellation);
            }

            public IClientStreamingMethodCall<TRequest, TResponse> CallClientStreaming<TRequest, TResponse>(MethodCallDescriptor descriptor, object contextLinkageOptions = null)
                => StartStreaming<TRequest, TResponse>(descriptor, MethodType.ClientStreaming);

            public IDuplexStreamingMethodCall<TRequest, TResponse> CallDuplexStreaming<TRequest, TResponse>(MethodCallDescriptor descriptor, object contextLinkageOptions = null)
                => StartStreaming<TRequest, TResponse>(descriptor, MethodType.DuplexStreaming);

            private StreamingMethodCall<TRequest, TResponse> StartStreaming<TRequest, TResponse>(MethodCallDescriptor descriptor, MethodType type)
            {
                var cancellation = CancellationTokenSource.CreateLinkedTokenSource(_client.DisconnectedToken);
                var requests = new BufferedChannel<TRequest>();
                var responses = new BufferedChannel<TResponse>();
                var response = CallStreamingAsync(descriptor, type, requests, responses, cancellation.Token);
                return new StreamingMethodCall<TRequest, TResponse>(requests, responses, response, cancellation);
            }

            private async Task<TResponse> CallStreamingAsync<TRequest, TResponse>(MethodCallDescriptor reference, MethodType type,
                BufferedChannel<TRequest> requests, BufferedChannel<TResponse> responses, CancellationToken cancellationToken)
            {
                try
                {
                    await Task.Yield();
                    var marshallers = _client.Options.Marshaller;
                    var responseMarshaller = marshallers.GetMarshaller<TResponse>();
                    var (method, context) = _client.RequireConnection().Resolve(reference, type, cancellationToken);
                    var encoded = new BufferedChannel<byte[]>();
                    requests.Forward(encoded, marshallers.GetMarshaller<TRequest>().EncodeToBytes, cancellationToken);
                    var response = await method.InvokeStreaming(
                        encoded,
                        bytes => responses.Out.WriteAsync(responseMarshaller.DecodeFromBytes(bytes), cancellationToken),
                        context).ConfigureAwait(false);
                    cancellationToken.ThrowIfCancellationRequested();
                    responses.TryComplete();
                    return type == MethodType.ClientStreaming ? responseMarshaller.DecodeFromBytes(response) : default(TResponse);
                }
                catch (Exception e)
                {
                    requests.TryTerminate(e);
                    responses.TryTerminate(e);
                    throw;
                }
            }

            private async void RunServerStreaming<TRequest, TResponse>(MethodCallDescriptor reference, TRequest request, BufferedChannel<TResponse> responses, CancellationToken cancellationToken)
            {
                try
                {
                    await Task.Yield();
                    var marshallers = _client.Options.Marshaller;
                    var responseMarshaller = marshallers.GetMarshaller<TResponse>();
                    var (method, context) = _client.RequireConnection().Resolve(reference, MethodType.ServerStreaming, cancellationToken);
                    await method.InvokeServerStreaming(
                        marshallers.GetMarshaller<TRequest>().EncodeToBytes(request),
                        bytes => responses.Out.WriteAsync(responseMarshaller.DecodeFromBytes(bytes), cancellationToken),
                        context).ConfigureAwait(false);
                    cancellationToken.ThrowIfCancellationRequested();
                    responses.TryComplete();
                }
                catch (Exception e)
                {
                    responses.TryTerminate(e);
                }
            }
        }
    }
}

namespace Plexus.Interop
{
    public interface IClientFactory
    {
        IClient Create(ClientOptions options);
    }

    public sealed class ClientFactory : IClientFactory
    {
        public static readonly ClientFactory Instance = new ClientFactory();

        public IClient Create(ClientOptions options) => new ClientBase(options);
    }
}
