using System;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client
{
    /// <summary>
    ///     Proxy of one remote action hosted by one application instance.
    /// </summary>
    public interface IActionProxyBase
    {
        ActionMetadata Action { get; }

        ApplicationInstanceReference Host { get; }

        TimeSpan? DefaultTimeout { get; }

        /// <summary>
        ///     Asks the broker whether the host currently offers the action.
        /// </summary>
        Task<bool> CanInvoke();
    }

    /// <summary>
    ///     Proxy of an action with the given input and output message types.
    /// </summary>
    public interface IActionProxyBase<in TInputMessage, out TOutputMessage> : IActionProxyBase
    {
    }
}
