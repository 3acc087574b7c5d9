// Stand-in for the Plexus interop client library: the call objects a consumer gets back
// (IUnaryMethodCall is awaitable; IServerStreamingMethodCall exposes the response stream).
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Plexus.Channels;

namespace Plexus.Interop
{
    public interface IMethodCall
    {
        Task Completion { get; }
        void Cancel();
    }

    public interface IUnaryMethodCall : IMethodCall
    {
    }

    public interface IUnaryMethodCall<TResponse> : IUnaryMethodCall
    {
        Task<TResponse> ResponseAsync { get; }
        Task<TResponse> AsTask();
        TaskAwaiter<TResponse> GetAwaiter();
    }

    public interface IServerStreamingMethodCall<TResponse> : IMethodCall
    {
        IReadableChannel<TResponse> ResponseStream { get; }
    }

    internal sealed class UnaryMethodCall<TResponse> : IUnaryMethodCall<TResponse>
    {
        private readonly CancellationTokenSource _cancellation;

        public UnaryMethodCall(Task<TResponse> response, CancellationTokenSource cancellation)
        {
            ResponseAsync = response;
            _cancellation = cancellation;
        }

        public Task<TResponse> ResponseAsync { get; }
        public Task Completion => ResponseAsync;
        public void Cancel() => _cancellation.Cancel();
        public Task<TResponse> AsTask() => ResponseAsync;
        public TaskAwaiter<TResponse> GetAwaiter() => ResponseAsync.GetAwaiter();
    }

    internal sealed class ServerStreamingMethodCall<TResponse> : IServerStreamingMethodCall<TResponse>
    {
        private readonly CancellationTokenSource _cancellation;

        public ServerStreamingMethodCall(BufferedChannel<TResponse> responseStream, CancellationTokenSource cancellation)
        {
            ResponseStream = responseStream;
            _cancellation = cancellation;
        }

        public IReadableChannel<TResponse> ResponseStream { get; }
        public Task Completion => ResponseStream.Completion;
        public void Cancel() => _cancellation.Cancel();
    }
}
