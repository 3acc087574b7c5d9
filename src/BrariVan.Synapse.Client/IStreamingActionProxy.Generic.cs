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
    ///     Disposing the returned IObserbable will release the underlying correlation-id used to track responses
    /// </remarks>
    public interface IStreamingActionProxy<in TInputMessage, out TOutputMessage> : IActionProxyBase<TInputMessage,
        TOutputMessage>, IActionProxyBase, IStrongTypedActionProxy
    {
        /// <summary>
        ///     Calls the action using the default Call Context and waits for a strongly typed response synchronously
        /// </summary>
        /// <param name="inputMessage">Action REQUEST message</param>
        /// <returns>>Action response message</returns>
        IObservable<TOutputMessage> Invoke(TInputMessage inputMessage);

        /// <summary>
        ///     Calls the action using the provided cancellationToken and waits for a strongly typed response synchronously
        /// </summary>
        /// <param name="inputMessage">Action REQUEST message</param>
        /// <param name="cancellationToken">Cancellation Token. This cancellation token triggers a "cancel" message </param>
        /// <returns>>Action response message</returns>
        IObservable<TOutputMessage> Invoke(TInputMessage inputMessage, CancellationToken cancellationToken);

        /// <summary>
        ///     Calls the action using the provided cancellationToken and waits for a strongly typed response synchronously
        /// </summary>
        /// <param name="inputMessage">Action REQUEST message</param>
        /// <param name="timeout">Request timeout. After this timeout the action will be cancelled</param>
        /// <returns>>Action response message</returns>
        IObservable<TOutputMessage> Invoke(TInputMessage inputMessage, TimeSpan timeout);
    }
}
