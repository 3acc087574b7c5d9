/*
 * Presents an untyped action proxy through a typed interface whose input and output message types
 * are fixed by the generic arguments. Every member forwards to the wrapped proxy: the properties
 * and CanInvoke are passed through unchanged, and each Invoke overload calls the matching generic
 * Invoke with this class's two type arguments.
 */
namespace BrariVan.Synapse.Client.Internal
{
using System;
using System.Threading;
using System.Threading.Tasks;

internal sealed class ActionProxy<TInputMessage, TOutputMessage> : IActionProxy<TInputMessage, TOutputMessage>
{
    /// <summary>
    /// The untyped proxy that does the work. Every member of this class delegates to it.
    /// </summary>
    private readonly IActionProxy _wrappedActionProxy;

    public ActionProxy(IActionProxy wrappedActionProxy)
    {
        this._wrappedActionProxy = wrappedActionProxy;
    }

    public ActionMetadata Action
    {
        get
        {
            return this._wrappedActionProxy.Action;
        }
    }

    public ApplicationInstanceReference Host
    {
        get
        {
            return this._wrappedActionProxy.Host;
        }
    }

    public TimeSpan? DefaultTimeout
    {
        get
        {
            return this._wrappedActionProxy.DefaultTimeout;
        }
    }

    public Task<bool> CanInvoke()
    {
        return this._wrappedActionProxy.CanInvoke();
    }

    /// <summary>
    /// Supplying the type arguments here saves callers from repeating them. Any type checks happen
    /// in the wrapped proxy.
    /// </summary>
    public Task<TOutputMessage> Invoke(TInputMessage inputMessage)
    {
        return this._wrappedActionProxy.Invoke<TInputMessage, TOutputMessage>(inputMessage);
    }

    public Task<TOutputMessage> Invoke(TInputMessage inputMessage, CancellationToken cancellationToken)
    {
        return this._wrappedActionProxy.Invoke<TInputMessage, TOutputMessage>(inputMessage, cancellationToken);
    }

    public Task<TOutputMessage> Invoke(TInputMessage inputMessage, TimeSpan timeout)
    {
        return this._wrappedActionProxy.Invoke<TInputMessage, TOutputMessage>(inputMessage, timeout);
    }

    /// <summary>
    /// Delegates so that log output shows the wrapped proxy's target description.
    /// </summary>
    public override string ToString()
    {
        return this._wrappedActionProxy.ToString();
    }
}
}
