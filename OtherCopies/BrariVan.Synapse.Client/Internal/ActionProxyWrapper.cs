/*
 * Decorates a typed action proxy, forwarding every interface member to the inner proxy without
 * changing arguments or results. ToString is not overridden, so it returns the wrapper's own type
 * name instead of the inner proxy's description.
 */
namespace BrariVan.Synapse.Client.Internal
{
using System;
using System.Threading;
using System.Threading.Tasks;

internal class ActionProxyWrapper<TInput, TOutput> : IActionProxy<TInput, TOutput>
{
    /// <summary>
    /// Receives all calls. The wrapper keeps no other state.
    /// </summary>
    private readonly IActionProxy<TInput, TOutput> _inner;

    public ActionProxyWrapper(IActionProxy<TInput, TOutput> inner)
    {
        this._inner = inner;
    }

    public ActionMetadata Action
    {
        get
        {
            return this._inner.Action;
        }
    }

    public ApplicationInstanceReference Host
    {
        get
        {
            return this._inner.Host;
        }
    }

    public TimeSpan? DefaultTimeout
    {
        get
        {
            return this._inner.DefaultTimeout;
        }
    }

    public Task<bool> CanInvoke()
    {
        return this._inner.CanInvoke();
    }

    public Task<TOutput> Invoke(TInput inputMessage)
    {
        return this._inner.Invoke(inputMessage);
    }

    public Task<TOutput> Invoke(TInput inputMessage, CancellationToken cancellationToken)
    {
        return this._inner.Invoke(inputMessage, cancellationToken);
    }

    public Task<TOutput> Invoke(TInput inputMessage, TimeSpan timeout)
    {
        return this._inner.Invoke(inputMessage, timeout);
    }
}
}
