// Stand-in for the Plexus interop client library: the call objects a consumer gets back
// (IUnaryMethodCall is awaitable; IServerStreamingMethodCall exposes the response stream).
using System;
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
        Task CancelAsync();
    }

    public interface IUnaryMethodCall : IMethodCall
    {
    }

    public interface IUnaryMethodCall<TResponse> : IUnaryMethodCall
    {
        Task<TResponse> ResponseAsync { get; }
        Task<TResponse> AsTask();
        TaskAwaiter<TResponse> GetAwaiter();
        ConfiguredTaskAwaitable<TResponse> ConfigureAwait(bool continueOnCapturedContext);
    }

    public interface IServerStreamingMethodCall<TResponse> : IMethodCall
    {
        IReadableChannel<TResponse> ResponseStream { get; }
    }

    public interface IClientStreamingMethodCall<TRequest, TResponse> : IMethodCall
    {
        IWritableChannel<TRequest> RequestStream { get; }
        Task<TResponse> ResponseAsync { get; }
    }

    public interface IDuplexStreamingMethodCall<TRequest, TResponse> : IMethodCall
    {
        IWritableChannel<TRequest> RequestStream { get; }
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
        public Task CancelAsync() => Stop(_cancellation, Completion);
        public Task<TResponse> AsTask() => ResponseAsync;
        public TaskAwaiter<TResponse> GetAwaiter() => ResponseAsync.GetAwaiter();
        public ConfiguredTaskAwaitable<TResponse> ConfigureAwait(bool continueOnCapturedContext) => ResponseAsync.ConfigureAwait(continueOnCapturedContext);

        /// <summary>Cancels and waits for the call to end, whatever way it ends.</summary>
        internal static async Task Stop(CancellationTokenSource cancellation, Task completion)
        {
            cancellation?.Cancel();
            try
            {
                await completion.ConfigureAwait(false);
            }
            catch
            {
            }
        }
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
        public Task CancelAsync() => UnaryMethodCall<TResponse>.Stop(_cancellation, Completion);
    }

    /// <summary>Client and duplex streaming calls: requests written to the request stream reach the
    /// provider; its responses come on the response stream (duplex) or as the one response (client
    /// streaming), which also ends the call.</summary>
    internal sealed class StreamingMethodCall<TRequest, TResponse> : IClientStreamingMethodCall<TRequest, TResponse>, IDuplexStreamingMethodCall<TRequest, TResponse>
    {
        private readonly CancellationTokenSource _cancellation;

        public StreamingMethodCall(BufferedChannel<TRequest> requestStream, BufferedChannel<TResponse> responseStream, Task<TResponse> response, CancellationTokenSource cancellation)
        {
            RequestStream = requestStream;
            ResponseStream = responseStream;
            ResponseAsync = response;
            _cancellation = cancellation;
        }

        public IWritableChannel<TRequest> RequestStream { get; }
        public IReadableChannel<TResponse> ResponseStream { get; }
        public Task<TResponse> ResponseAsync { get; }
        public Task Completion => ResponseAsync;
        public void Cancel() => _cancellation.Cancel();
        public Task CancelAsync() => UnaryMethodCall<TResponse>.Stop(_cancellation, Completion);
    }
}
