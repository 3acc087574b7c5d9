/*
 * Adapts streaming action proxies to the generic IStreamingActionProxy interface with fixed input
 * and output types. StreamingActionProxyWrapper forwards every member to another typed proxy
 * unchanged, while StreamingActionProxy<TInputMessage, TOutputMessage> wraps an untyped proxy and
 * supplies the class's type arguments to its generic Invoke methods, so callers of the typed
 * interface never name the types per call.
 */
using System;
using Nito.AsyncEx;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Synapse.Client.Protocol;

namespace BrariVan.Synapse.Client.Internal
{
    /// <summary>
    /// Adds no behaviour of its own: each property and method returns the inner proxy's value or
    /// result directly.
    /// </summary>
    internal class StreamingActionProxyWrapper<TInput, TOutput> : IStreamingActionProxy<TInput, TOutput>
    {
        private readonly IStreamingActionProxy<TInput, TOutput> _inner;

        public StreamingActionProxyWrapper(IStreamingActionProxy<TInput, TOutput> inner)
        {
            _inner = inner;
        }

        public ActionMetadata Action
        {
            get { return _inner.Action; }
        }

        public ApplicationInstanceReference Host
        {
            get { return _inner.Host; }
        }

        public TimeSpan? DefaultTimeout
        {
            get { return _inner.DefaultTimeout; }
        }

        public Task<bool> CanInvoke()
        {
            return _inner.CanInvoke();
        }

        public IObservable<TOutput> Invoke(TInput inputMessage)
        {
            return _inner.Invoke(inputMessage);
        }

        public IObservable<TOutput> Invoke(TInput inputMessage, CancellationToken cancellationToken)
        {
            return _inner.Invoke(inputMessage, cancellationToken);
        }

        public IObservable<TOutput> Invoke(TInput inputMessage, TimeSpan timeout)
        {
            return _inner.Invoke(inputMessage, timeout);
        }
    }

    /// <summary>
    /// Holds no state beyond the untyped proxy; Action, Host, DefaultTimeout and ToString all come
    /// from it.
    /// </summary>
    internal class StreamingActionProxy<TInputMessage, TOutputMessage> : IStreamingActionProxy<TInputMessage, TOutputMessage>
    {
        private readonly IStreamingActionProxy _wrappedActionProxy;

        public StreamingActionProxy(IStreamingActionProxy wrappedActionProxy)
        {
            _wrappedActionProxy = wrappedActionProxy;
        }

        public ActionMetadata Action
        {
            get { return _wrappedActionProxy.Action; }
        }

        public ApplicationInstanceReference Host
        {
            get { return _wrappedActionProxy.Host; }
        }

        public TimeSpan? DefaultTimeout
        {
            get { return _wrappedActionProxy.DefaultTimeout; }
        }

        public async Task<bool> CanInvoke()
        {
            return await _wrappedActionProxy.CanInvoke();
        }

        public IObservable<TOutputMessage> Invoke(TInputMessage inputMessage)
        {
            // The type arguments come from the class, so every call through this object uses the
            // same pair; any check of them against the action's declared types is up to the
            // wrapped proxy.
            return _wrappedActionProxy.Invoke<TInputMessage, TOutputMessage>(inputMessage);
        }

        public IObservable<TOutputMessage> Invoke(TInputMessage inputMessage, CancellationToken cancellationToken)
        {
            return _wrappedActionProxy.Invoke<TInputMessage, TOutputMessage>(inputMessage, cancellationToken);
        }

        public IObservable<TOutputMessage> Invoke(TInputMessage inputMessage, TimeSpan timeout)
        {
            return _wrappedActionProxy.Invoke<TInputMessage, TOutputMessage>(inputMessage, timeout);
        }

        public override string ToString()
        {
            return _wrappedActionProxy.ToString();
        }
    }
}
