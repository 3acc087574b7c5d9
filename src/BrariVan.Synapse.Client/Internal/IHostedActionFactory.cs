/*
 * Wraps a handler delegate for an action reference as a hosted action. Request-response handlers
 * return a task, streaming handlers return an observable, and both receive the invocation context.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Synapse.Client.Protocol;

namespace BrariVan.Synapse.Client.Internal
{
    internal interface IHostedActionFactory
    {
        IHostedAction CreateHostedAction<TIn, TOut>(
            ActionReference actionReference,
            Func<TIn, IInvocationContext, Task<TOut>> actionMethod);

        IHostedStreamingAction CreateHostedStreamingAction<TIn, TOut>(
            ActionReference actionReference,
            Func<TIn, IInvocationContext, IObservable<TOut>> actionMethod);
    }
}
