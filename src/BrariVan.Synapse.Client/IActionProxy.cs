using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client
{
    /// <summary>
    ///     Untyped proxy of a request/response action; the message types are given per call.
    /// </summary>
    public interface IActionProxy : IActionProxyBase
    {
        Task<TOutputMessage> Invoke<TInputMessage, TOutputMessage>(TInputMessage inputMessage);

        Task<TOutputMessage> Invoke<TInputMessage, TOutputMessage>(TInputMessage inputMessage, CancellationToken cancellationToken);

        Task<TOutputMessage> Invoke<TInputMessage, TOutputMessage>(TInputMessage inputMessage, TimeSpan timeout);
    }

    /// <summary>
    ///     Typed proxy of a request/response action.
    /// </summary>
    public interface IActionProxy<in TInputMessage, TOutputMessage> : IActionProxyBase<TInputMessage, TOutputMessage>,
        IActionProxyBase, IStrongTypedActionProxy
    {
        Task<TOutputMessage> Invoke(TInputMessage inputMessage);

        Task<TOutputMessage> Invoke(TInputMessage inputMessage, CancellationToken cancellationToken);

        Task<TOutputMessage> Invoke(TInputMessage inputMessage, TimeSpan timeout);
    }
}
