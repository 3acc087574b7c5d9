using System;
using System.Threading;

namespace BrariVan.Synapse.Client
{
    /// <summary>
    ///     Streaming action proxy. Handle the action calls and receive receive responses asynchronously, using
    ///     <see cref="IObservable{T}" />
    /// </summary>
    /// <remarks>
    ///     Every call to input message's onNext() will trigger one action and create a new response and correlation-id.
    ///     Disposing the returned IObservable will release the underlying correlation-id used to track responses
    /// </remarks>
    public interface IStreamingActionProxy : IActionProxyBase
    {
        /// <summary>
        /// Calls the action with the default call context; the caller chooses both message types
        /// per call, since this proxy is not bound to them.
        /// </summary>
        IObservable<TOutputMessage> Invoke<TInputMessage, TOutputMessage>(TInputMessage inputMessage);

        /// <summary>
        /// Cancelling the token ends the call for this invocation only.
        /// </summary>
        IObservable<TOutputMessage> Invoke<TInputMessage, TOutputMessage>(TInputMessage inputMessage,
            CancellationToken cancellationToken);

        /// <summary>
        /// The timeout applies to this invocation alone.
        /// </summary>
        IObservable<TOutputMessage> Invoke<TInputMessage, TOutputMessage>(TInputMessage inputMessage, TimeSpan timeout);
    }
}
