/*
 * Adapts an untyped streaming proxy to fixed input and output types. Every property, CanInvoke,
 * ToString and each Invoke overload forward to the wrapped proxy. The Invoke calls supply
 * TInputMessage and TOutputMessage as type arguments, so type checks, timeouts and error mapping
 * all happen in the wrapped proxy.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client.Internal
{
    internal class StreamingActionProxy<TInputMessage, TOutputMessage> : IStreamingActionProxy<TInputMessage, TOutputMessage>
    {
        #region Constructors

        public StreamingActionProxy(IStreamingActionProxy wrappedActionProxy)
        {
            _wrappedActionProxy = wrappedActionProxy;
        }

        #endregion

        #region Properties

        public ActionMetadata Action => _wrappedActionProxy.Action;

        public ApplicationInstanceReference Host => _wrappedActionProxy.Host;

        public TimeSpan? DefaultTimeout => _wrappedActionProxy.DefaultTimeout;

        #endregion

        #region Synapse API

        public async Task<bool> CanInvoke()
        {
            var canInvoke = await _wrappedActionProxy.CanInvoke();
            return canInvoke;
        }

        /// <summary>
        /// The type arguments given here are what the wrapped proxy checks against the action's
        /// message references, so a mismatch fails when the stream is invoked, not when this
        /// adapter is built.
        /// </summary>
        public IObservable<TOutputMessage> Invoke(TInputMessage inputMessage)
        {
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

        #endregion

        #region Overrides

        public override string ToString()
        {
            return _wrappedActionProxy.ToString();
        }

        #endregion

        #region Fields

        private readonly IStreamingActionProxy _wrappedActionProxy;

        #endregion
    }
}
