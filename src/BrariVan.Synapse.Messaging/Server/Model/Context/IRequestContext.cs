/*
 * Tracks one disposable in-flight request with a Guid id, invocation metadata, source and target
 * connections, and elapsed time. Requests are processed through it, and observers can subscribe to
 * its terminal result or to its timeout.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Messaging.Server.Model.Request;

namespace BrariVan.Synapse.Messaging.Server.Model.Context
{

    internal interface IRequestContext : IDisposable
    {
        Guid Id { get; }
        IInvocationMetadata InvocationMetadata { get; }
        IApplicationConnection Source { get; }
        IApplicationConnection Target { get; }
        TimeSpan ElapsedTime { get; }

        Task<Request.Response> Process(Request.Request request);

        IDisposable SubscribeTerminal(IObserver<Tuple<IRequestContext, RequestExecutionResult>> observer);
        IDisposable SubscribeTimeout(IObserver<Request.Response> observer);

    }
}
