/*
 * Forwards a typed streaming proxy. The properties, CanInvoke and all three Invoke overloads
 * return the inner proxy's results unchanged, so default timeouts, cancellation and error mapping
 * are whatever the inner proxy does.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Synapse.Client.Protocol;

namespace BrariVan.Synapse.Client.Internal
{
    internal class StreamingActionProxyWrapper<TInput, TOutput> : IStreamingActionProxy<TInput, TOutput>
    {
        #region Constructors

        public StreamingActionProxyWrapper(IStreamingActionProxy<TInput, TOutput> inner)
        {
            _inner = inner;
        }

        #endregion

        #region Properties

        public ActionMetadata Action => _inner.Action;

        public ApplicationInstanceReference Host => _inner.Host;

        public TimeSpan? DefaultTimeout => _inner.DefaultTimeout;

        #endregion

        #region IStreamingActionProxy<TInput, TOutput> members

        /// <summary>
        /// The inner task is returned directly rather than awaited, so its result and any fault
        /// come straight from the inner proxy.
        /// </summary>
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

        #endregion

        #region Fields

        private readonly IStreamingActionProxy<TInput, TOutput> _inner;

        #endregion
    }
}
